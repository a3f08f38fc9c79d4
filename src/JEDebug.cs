// JE TEMPORARY DEBUG FILE - to be deleted
using System;
using System.Linq;
using System.Text;
namespace JaldaVel
{
	public static class JEDebug
	{
		public static bool On = Environment.GetEnvironmentVariable("JEDBG") != null;
		public static void Dump(FloorManager f)
		{
			if (!On) return;
			var m = f.Map;
			var sb = new StringBuilder();
			sb.AppendLine("JEDBG map floor " + f.FloorNumber + " seed " + GameMain.I.GameData.Dungeon.RandomSeed + " " + m.Width + "x" + m.Height);
			for (int y = 0; y < m.Height; y++)
			{
				for (int x = 0; x < m.Width; x++)
				{
					var p = new TilePos(x, y);
					char c = m.IsWall(p) ? 'P' : !m.IsFlyArea(p) ? '#' : m.IsWater(p) ? '~' : m.GetRoomNo(p) >= 0 ? '.' : ',';
					var o = f.MapObjectManager.GetObjectAtPos(p);
					if (o != null) c = o.Type == ObjectType.Trap ? 't' : o.Type == ObjectType.Event ? 'S' : 'i';
					var ch = f.CharaManager.GetObjectAtPos(p);
					if (ch != null) c = ch.Team == Team.Player ? '@' : ch.Team == Team.Neutral ? 'N' : 'E';
					sb.Append(c);
				}
				sb.AppendLine();
			}
			Console.Error.Write(sb.ToString());
		}
		public static void Turn(FloorManager f)
		{
			if (!On) return;
			var sb = new StringBuilder("JEDBG turn f" + Alvanix.rLib.rSceneManager.JEDBG);
			foreach (CharacterBase c in f.CharaManager.GetEnumerable())
				sb.Append(" [" + c.Team + " " + c.Pos.x + "," + c.Pos.y + " d" + c.Dir + " hp" + c.Status.Hp + " lv" + c.Status.Level + " xp" + c.Status.Exp + (c.Status.IsSleep ? " z" : "") + "]");
			sb.Append(" objs" + f.MapObjectManager.Count);
			Console.Error.WriteLine(sb.ToString());
		}
	}
}
