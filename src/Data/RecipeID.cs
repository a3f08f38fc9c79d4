namespace JaldaVel.Data
{
	/// <summary>
	/// A recipe's row in database/Recipe.dat, from 0; TownData keeps one level for each of 107.
	/// </summary>
	public enum RecipeID
	{
	}
}
