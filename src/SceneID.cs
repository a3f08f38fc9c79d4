namespace JaldaVel
{
	/// <summary>
	/// シーン番号(SceneFactory.Createに渡す)
	/// </summary>
	public enum SceneID
	{
		Title,
		Town,
		Dungeon,
		DungeonStatus,
	}
}
