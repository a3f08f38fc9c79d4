// JF TEMPORARY DEBUG FILE - to be deleted
using System;
using System.Linq;
namespace JaldaVel
{
	public static class JFDebug
	{
		static string _last;
		public static void Dump(FloorManager f)
		{
			if (Environment.GetEnvironmentVariable("JEDBG") == null) return;
			foreach (MapObjectBase o in f.MapObjectManager.GetEnumerable())
			{
				string s = o is ItemObject ? ((ItemObject)o).Item.Type + " " + ((ItemObject)o).Item.ID : o.Type + " " + o.ID;
				Console.Error.WriteLine("JFDBG obj " + o.Pos.x + "," + o.Pos.y + " " + s);
			}
			foreach (CharacterBase c in f.CharaManager.GetEnumerable())
				Console.Error.WriteLine("JFDBG chara " + c.Pos.x + "," + c.Pos.y + " " + c.Team + " " + c.ID + " sleep=" + c.Status.IsSleep);
		}
		public static void State(DungeonPlayerCharacter p)
		{
			if (p == null || Environment.GetEnvironmentVariable("JEDBG") == null) return;
			PlayerData d = p.PlayerData;
			string s = "JFDBG st pos=" + p.Pos.x + "," + p.Pos.y + " dir=" + p.Dir + " hp=" + d.HP + "/" + d.MaxHP + " str=" + d.Strength + " sat=" + d.Satiety + " exp=" + d.Exp + " gold=" + d.Gold
				+ " eq=" + d.Items.IndexOf(d.Sword) + "," + d.Items.IndexOf(d.Shield) + "," + d.Items.IndexOf(d.Arrow) + "," + d.Items.IndexOf(d.Ring)
				+ " bag=" + string.Join(" ", d.Items.Select(i => i.CatalogName + (i.IsCursed ? "!" : ""))) + " menu=" + GameMain.I.MenuWindow.IsOpen + " msg=" + GameMain.I.MessageWindow.IsOpen;
			if (s != _last) { _last = s; Console.Error.WriteLine("JFDBG f" + Alvanix.rLib.rSceneManager.JEDBG + " " + s.Substring(6)); }
		}
	}
}
