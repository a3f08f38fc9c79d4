/*
 * Gives each character an ID counted up from Player at 0.
 */
namespace JaldaVel.Data
{
	/// <summary>
	/// キャラクターID
	/// </summary>
	public enum CharacterID
	{
		Player,
		CHA_Kamerina,
		CHA_Alter,
		CHA_Alfine,
		CHA_Elias,
		CHA_Fred,
		CHA_Siela,
		CHA_Wolgan,
		CHA_Peddler,
		CHA_Adventurer,
		CHA_Soldier,
		CHA_Rokaul,
		CHA_Man,
		CHA_YoungMan,
		CHA_Boy,
		CHA_Woman,
		CHA_YoungWoman,
		CHA_Girl,
		CHA_King,
		CHA_Queen,
		CHA_Moku,
		CHA_IKEMEN,
		CHA_Dancer,
		CHA_Ｆarmer,

		/// <summary>
		/// Equals 24, the number of IDs above it.
		/// </summary>
		Max,
	}
}
