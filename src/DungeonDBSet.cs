/*
 * Holds the dungeon's lookup tables in separate databases: floors, encounters, item spreads by
 * category, and dungeon events. Create fills all ten from consecutive entries of one bind file, so
 * the order of loads in Create defines that file's layout, and Dispose releases each database.
 */
using System;

using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	public class DungeonDBSet : IDisposable
	{
		public rDatabase<FloorData> Floor = new rDatabase<FloorData>(FloorData.CreateDB);
		public rDatabase<EncounterData> Enemy = new rDatabase<EncounterData>(EncounterData.CreateDB);

		public rDatabase<SpreadData> SpreadScroll = new rDatabase<SpreadData>(SpreadData.CreateDB);
		public rDatabase<SpreadData> SpreadDrug = new rDatabase<SpreadData>(SpreadData.CreateDB);
		public rDatabase<SpreadData> SpreadFoodStuff = new rDatabase<SpreadData>(SpreadData.CreateDB);
		public rDatabase<SpreadDataParam> SpreadWeapon = new rDatabase<SpreadDataParam>(SpreadDataParam.CreateDB);
		public rDatabase<SpreadDataParam> SpreadShield = new rDatabase<SpreadDataParam>(SpreadDataParam.CreateDB);
		public rDatabase<SpreadDataParam> SpreadWand = new rDatabase<SpreadDataParam>(SpreadDataParam.CreateDB);
		public rDatabase<SpreadDataCurse> SpreadRing = new rDatabase<SpreadDataCurse>(SpreadDataCurse.CreateDB);

		public rDatabase<DungeonEventData> EventData = new rDatabase<DungeonEventData>(DungeonEventData.CreateDB);

		/// <summary>
		/// 作成
		/// </summary>
		public void Create(rBindFile bindfile)
		{
			// Each GetFile call uses the current index and then advances it, so Floor reads entry
			// 0, Enemy entry 1 and EventData entry 9; adding or moving a load shifts every later
			// entry.
			int fileIndex = 0;

			Floor.LoadDataSync(bindfile.GetFile(fileIndex++));
			Enemy.LoadDataSync(bindfile.GetFile(fileIndex++));

			// Spread tables load in this order, not field order: weapon 2, shield 3, ring 4, wand
			// 5, scroll 6, drug 7, food stuff 8.
			SpreadWeapon.LoadDataSync(bindfile.GetFile(fileIndex++));
			SpreadShield.LoadDataSync(bindfile.GetFile(fileIndex++));
			SpreadRing.LoadDataSync(bindfile.GetFile(fileIndex++));
			SpreadWand.LoadDataSync(bindfile.GetFile(fileIndex++));
			SpreadScroll.LoadDataSync(bindfile.GetFile(fileIndex++));
			SpreadDrug.LoadDataSync(bindfile.GetFile(fileIndex++));
			SpreadFoodStuff.LoadDataSync(bindfile.GetFile(fileIndex++));

			EventData.LoadDataSync(bindfile.GetFile(fileIndex++));
		}

		public void Dispose()
		{
			Floor.Dispose();
			Enemy.Dispose();

			SpreadDrug.Dispose();
			SpreadFoodStuff.Dispose();
			SpreadRing.Dispose();
			SpreadScroll.Dispose();
			SpreadShield.Dispose();
			SpreadWand.Dispose();
			SpreadWeapon.Dispose();

			EventData.Dispose();
		}
	}
}
