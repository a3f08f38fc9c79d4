/*
 * Keeps dungeon tallies: kills for each of 36 families, a trade count and a streak of consecutive
 * misses, all updated through Record by event type. The shorter Record overload and Check forward
 * to it with -1 for the missing parameters. Serialize writes the version header, the kill array
 * and the miss streak as a signed byte, and Deserialize reads them back in that order.
 */
using System;
using System.IO;

namespace JaldaVel
{
	public class DungeonRecord : Alvanix.rLib.rISerializable
	{
		public int[] KillFamilyCnt { get; protected set; }
		public int MissInARowCnt { get; protected set; }
		public int TradeTime { get; protected set; }

		public DungeonRecord()
		{
			KillFamilyCnt = new int[36];
		}

		#region rISerializable メンバ

		public short Version { get; set; }

		public void Serialize(Stream dest)
		{
			Version = 0;

			Alvanix.rLib.rSerializer.Serialize(dest, this);
			Alvanix.rLib.rSerializer.Serialize(dest, KillFamilyCnt);
			Alvanix.rLib.rSerializer.Serialize(dest, (sbyte)MissInARowCnt);
		}

		public void Deserialize(Stream src)
		{
			Alvanix.rLib.rSerializer.Deserialize(src, this);
			KillFamilyCnt = Alvanix.rLib.rSerializer.Deserialize(src, KillFamilyCnt);
			MissInARowCnt = Alvanix.rLib.rSerializer.DeserializeInt8(src);
		}

		#endregion

		public void Record(Data.RecordType type, int param1, int param2)
		{
			switch (type)
			{
				case Data.RecordType.KillFamily:
					// param1 is the family index and must be 0 to 35, or the array indexer throws.
					KillFamilyCnt[param1]++;
					break;
				case Data.RecordType.Trade:
					TradeTime++;
					break;
				case Data.RecordType.MissInARow:
					// Any nonzero param1 extends the streak and 0 resets it; Check passes -1, so
					// Check(MissInARow) counts one more miss.
					if (param1 != 0)
					{
						MissInARowCnt++;
					}
					else
					{
						MissInARowCnt = 0;
					}
					break;
			}
		}
		public void Record(Data.RecordType type, int param)
		{
			this.Record(type, param, -1);
		}

		public void Check(Data.RecordType type)
		{
			this.Record(type, -1, -1);
		}
	}
}
