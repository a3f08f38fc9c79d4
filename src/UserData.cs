/*
 * Holds account-level data that sits at the front of the main save image: dungeon session flags,
 * jewels, unlocks, the current place, per-dungeon records and Twitter authorization data.
 * Serialize always writes the current layout, while Deserialize branches on Version to read older
 * layouts, where the file date was 32-bit and neither Twitter data nor dungeon rankings were
 * stored. DungeonPlayInfo holds one dungeon's deepest floor, clear flag and ranking, and the three
 * instances of it back DeepestFloor.
 */
using System;
using System.IO;
using System.Linq;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	public class UserData : Alvanix.rLib.rISerializable
	{
		public bool IsDungeonPlaying { get; set; }
		public bool IsDungeonBreak { get; set; }
		public long DungeonFileDate { get; set; }

		public int Jewel { get; set; }
		public bool UnlockIllustTouch { get; set; }
		public bool[] UnlockCostume { get; set; }

		public PlaceID Place { get; set; }

		public int ChallengeTime { get; set; }

		#region プロパティ

		public DungeonPlayInfo[] DungeonPlayInfoList { get; protected set; }
		public int DeepestFloor
		{
			get
			{
				var deep = from d in DungeonPlayInfoList
						   select d.DeepestFloor;
				// Takes the maximum over the list, which the constructor fills with three entries,
				// so the sequence is not empty.
				return deep.Max();
			}
		}

		#region TwitterOAuthデータ
		public TwitterUserData TwitterUserData { get; set; }
		#endregion

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UserData()
		{
			DungeonPlayInfoList = new DungeonPlayInfo[3];
			for (int i = 0; i < DungeonPlayInfoList.Length; i++)
			{
				DungeonPlayInfoList[i] = new DungeonPlayInfo();
			}

			// New accounts start with 50 jewels and only the first costume unlocked.
			Jewel = 50;
			UnlockCostume = new bool[3];
			UnlockCostume[0] = true;

			TwitterUserData = new TwitterUserData();
		}

		#region Serialize関連

		#region rISerializable メンバ

		public short Version { get; set; }

		public void Serialize(Stream dest)
		{
			Version = GameData.CurrentVersion;

			Alvanix.rLib.rSerializer.Serialize(dest, this);

			Alvanix.rLib.rSerializer.Serialize(dest, IsDungeonPlaying);
			Alvanix.rLib.rSerializer.Serialize(dest, IsDungeonBreak);
			Alvanix.rLib.rSerializer.Serialize(dest, DungeonFileDate);

			Alvanix.rLib.rSerializer.Serialize(dest, Jewel);
			Alvanix.rLib.rSerializer.Serialize(dest, UnlockIllustTouch);
			Alvanix.rLib.rSerializer.Serialize(dest, UnlockCostume);

			Alvanix.rLib.rSerializer.Serialize(dest, (short)Place);

			Alvanix.rLib.rSerializer.Serialize(dest, ChallengeTime);

			Alvanix.rLib.rSerializer.Serialize(dest, DungeonPlayInfoList);

			TwitterUserData.Serialize(dest);
		}

		public void Deserialize(Stream src)
		{
			Alvanix.rLib.rSerializer.Deserialize(src, this);

			IsDungeonPlaying = Alvanix.rLib.rSerializer.DeserializeBool(src);
			IsDungeonBreak = Alvanix.rLib.rSerializer.DeserializeBool(src);
			if (Version < 1)
			{
				// Files below version 1 stored the date as a 32-bit value, which is widened on
				// read; Serialize always writes 64 bits.
				DungeonFileDate = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			}
			else
			{
				DungeonFileDate = Alvanix.rLib.rSerializer.DeserializeInt64(src);
			}

			Jewel = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			UnlockIllustTouch = Alvanix.rLib.rSerializer.DeserializeBool(src);
			UnlockCostume = Alvanix.rLib.rSerializer.Deserialize(src, UnlockCostume);

			Place = (PlaceID)Alvanix.rLib.rSerializer.DeserializeInt16(src);

			ChallengeTime = Alvanix.rLib.rSerializer.DeserializeInt32(src);

			int i = 0;
			// Null entries are skipped and the rest are packed from index 0; if fewer than three
			// arrive, the remaining constructor entries stay, and more than three non-null entries
			// would throw on the array index.
			foreach (var item in Alvanix.rLib.rSerializer.Deserialize<DungeonPlayInfo>(src))
			{
				if (item != null)
				{
					DungeonPlayInfoList[i++] = item;
				}
			}

			// Older files carry no Twitter block, so the default TwitterUserData from the
			// constructor is kept.
			if (Version >= 1)
			{
				TwitterUserData.Deserialize(src);
			}
		}

		#endregion

		#endregion
	}

	public class DungeonPlayInfo : Alvanix.rLib.rISerializable
	{
		public int DeepestFloor { get; set; }
		public bool IsClear { get; set; }

		public RankingData Ranking { get; set; }

		public DungeonPlayInfo()
		{
			this.Ranking = new RankingData();
		}

		#region rISerializable メンバ

		public short Version { get; set; }

		public void Serialize(Stream dest)
		{
			Version = GameData.CurrentVersion;

			Alvanix.rLib.rSerializer.Serialize(dest, this);

			// The deepest floor is stored as a short, so floors above 32767 do not survive a round
			// trip.
			Alvanix.rLib.rSerializer.Serialize(dest, (short)DeepestFloor);
			Alvanix.rLib.rSerializer.Serialize(dest, IsClear);
			Ranking.Serialize(dest);
		}

		public void Deserialize(Stream src)
		{
			Alvanix.rLib.rSerializer.Deserialize(src, this);

			DeepestFloor = Alvanix.rLib.rSerializer.DeserializeInt16(src);
			IsClear = Alvanix.rLib.rSerializer.DeserializeBool(src);
			// Ranking data exists only from version 1 on; older entries keep the empty RankingData
			// made in the constructor.
			if (this.Version >= 1)
			{
				this.Ranking.Deserialize(src);
			}
		}

		#endregion
	}

}
