/*
 * Numbers non-player characters from NPC_Kamerina at 0; with seven soldiers and no Player entry,
 * values differ from CharacterID, e.g. Rokaul is 16 here and 11 there.
 */
namespace JaldaVel.Data
{
	/// <summary>
	/// NPCキャラクターID
	/// </summary>
	public enum NPCharacterID
	{
		NPC_Kamerina,
		NPC_Alter,
		NPC_Alfine,
		NPC_Elias,
		NPC_Fred,
		NPC_Siela,
		NPC_Wolgan,
		NPC_Peddler,
		NPC_Adventurer,
		NPC_Soldier1,
		NPC_Soldier2,
		NPC_Soldier3,
		NPC_Soldier4,
		NPC_Soldier5,
		NPC_Soldier6,
		NPC_Soldier7,
		NPC_Rokaul,
		NPC_Man,
		NPC_YoungMan,
		NPC_Boy,
		NPC_Woman,
		NPC_YoungWoman,
		NPC_Girl,
		NPC_King,
		NPC_Queen,
		NPC_Moku,
		NPC_IKEMEN,
		NPC_Dancer,
        NPC_Ｆarmer,
        NPC_EX01,
        NPC_EX02,
        NPC_EX03,
        /// <summary>
        /// Values follow position, not the digits in the name: NPC_EX05 is 32.
        /// </summary>
        NPC_EX05,
        NPC_EX06,
        NPC_EX07,
        NPC_EX08,
        NPC_EX09,
		NPC_EX10,
		TRN_Alter,
		TRN_Alfine,
		TRN_Wolgan,
		TRN_Soldier1,
		TRN_Soldier2,
		TRN_Soldier3,
		TRN_Soldier4,
		TRN_Adventurer,

		Max,
	}
}
