using System;
using System.Collections.Generic;
using System.IO;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	/// <summary>
	/// One dungeon's best runs, highest score first, at most Def.RankingDataNum of them.
	/// </summary>
	public class RankingData : Alvanix.rLib.rISerializable
	{
		public class Entry
		{
			public bool IsClear;
			public int Score;
			public int MaxHP;
			public int MaxStrength;
		}

		public List<Entry> Entries { get; protected set; }

		public RankingData()
		{
			Entries = new List<Entry>(Def.RankingDataNum);
		}

		/// <summary>
		/// Ranks a finished run. At an equal score a clear goes above a failure, and an older
		/// entry above a newer one. A run below the last place of a full table is dropped.
		/// </summary>
		public void Regist(bool clear, int score, PlayerData player)
		{
			Entry entry = new Entry { IsClear = clear, Score = score, MaxHP = player.MaxHP, MaxStrength = player.MaxStrength };
			int i = 0;
			while (i < Entries.Count && (Entries[i].Score > score || (Entries[i].Score == score && (Entries[i].IsClear || !clear))))
			{
				i++;
			}
			Entries.Insert(i, entry);
			if (Entries.Count > Def.RankingDataNum)
			{
				Entries.RemoveAt(Def.RankingDataNum);
			}
		}

		#region rISerializable メンバ

		public short Version { get; set; }

		public void Serialize(Stream dest)
		{
			Version = 0;
			rSerializer.Serialize(dest, this);
			rSerializer.Serialize(dest, (byte)Entries.Count);
			foreach (Entry e in Entries)
			{
				rSerializer.Serialize(dest, e.IsClear);
				rSerializer.Serialize(dest, e.Score);
				rSerializer.Serialize(dest, e.MaxHP);
				rSerializer.Serialize(dest, e.MaxStrength);
			}
		}

		public void Deserialize(Stream src)
		{
			rSerializer.Deserialize(src, this);
			int num = rSerializer.DeserializeUInt8(src);
			Entries.Clear();
			for (int i = 0; i < num; i++)
			{
				Entry e = new Entry();
				e.IsClear = rSerializer.DeserializeBool(src);
				e.Score = rSerializer.DeserializeInt32(src);
				e.MaxHP = rSerializer.DeserializeInt32(src);
				e.MaxStrength = rSerializer.DeserializeInt32(src);
				Entries.Add(e);
			}
		}

		#endregion
	}
}
