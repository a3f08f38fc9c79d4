using System.Collections.Generic;
using System.IO;
using System.Text;
using Alvanix.rLib;
using JaldaVel.Data;
using JaldaVel.Script;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class TownTests
	{
		// Town input is read once a turn (every third frame while idle), so taps sit on those frames.
		[Fact]
		public void WalkTalkAndBreakToTheTitleThenContinueWithTheFlagKept()
		{
			string docs = GameProcess.NewDocuments();
			// New game in the pub: its opening (name plate, bust-up, choice) sets Flag_Opening; down through
			// the exit to TownMain; Cross+Left turns in place to Wolgan (shown while Flag_GetLicense != 1);
			// talk: "Not yet" goes back to the question (a goto), "Take it" sets the flag; menu, Up to Break.
			Assert.Equal(0, GameProcess.Run(docs, "20 press Circle 2", "60 press Circle 2", "80 touch 480 272 2",
				"120 press Circle 2", "300 press Circle 2", "340 press Circle 2", "400 press Down 30",
				"540 press Cross,Left 3", "547 press Circle 2", "700 press Circle 2", "760 press Down 2",
				"800 press Circle 2", "950 press Circle 2", "1000 press Circle 2", "1150 press Circle 2",
				"1200 press Triangle 2", "1240 press Up 2", "1270 press Circle 2", "1400 press Circle 2", "1600 quit"));
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.Equal(PlaceID.TownMain, GameMain.I.GameData.User.Place);
			SenerioData flags = GameMain.I.GameData.Scenario;
			Assert.Equal(new[] { 1, 1, 1 }, new[] { flags.GetFlag(ScenarioFlagID.Flag_Opening),
				flags.GetFlag(ScenarioFlagID.Flag_GetLicense), flags.GetFlag(ScenarioFlagID.Temp2) });

			// Continue into TownMain: the Flag_GetLicense == 1 NPC stands above entrance 1, so Up only
			// turns to him; his talk sets Flag_Advice01; Break again.
			Assert.Equal(0, GameProcess.Run(docs, "20 press Circle 2", "60 press Circle 2", "120 press Circle 2",
				"200 press Circle 2", "280 press Up 2", "289 press Circle 2", "420 press Circle 2",
				"442 press Triangle 2", "470 press Up 2", "500 press Circle 2", "630 press Circle 2", "800 quit"));
			Assert.True(InProcessGame.LoadSave(docs));
			flags = GameMain.I.GameData.Scenario;
			Assert.Equal(new[] { 1, 1 }, new[] { flags.GetFlag(ScenarioFlagID.Flag_GetLicense), flags.GetFlag(ScenarioFlagID.Flag_Advice01) });
		}

		// Lines with no effect (unknown function, scp WarehouseItemAdd, Stack, a flag alone) finish, and a
		// goto from the second line of a frame jumps over the line after it; an If whose first comparison is false
		// runs its statement when the one after Or is true.
		[Fact]
		public void ScriptLinesFinishAndAGotoInAFrameJumps()
		{
			GameMain game = InProcessGame.Start();
			const int Sys = (int)Semantics.System, Fn = (int)Semantics.Func, Chk = (int)Semantics.Check, Con = (int)Semantics.Constant,
				Flg = (int)Semantics.Flag, Num = (int)Semantics.Number;
			var lines = new List<int[]> {
				new[] { -1, Fn, (int)Function.csl }, new[] { -1, Fn, (int)Function.rur },
				new[] { -1, Fn, (int)Function.scp, Con, (int)Constant.WarehouseItemAdd },
				new[] { -1, Sys, (int)Command.Stack }, new[] { -1, Flg, 51 },
				new[] { 2, Flg, 51, Chk, (int)Operator.Assign, Num, 1 },
				new[] { -1, Sys, (int)Command.If, Chk, (int)Operator.ParamStart, Flg, 51, Chk, (int)Operator.Equal, Num, 1,
					Chk, (int)Operator.ParamEnd, Sys, (int)Command.Goto, Num, 7 },
				new[] { -1, Flg, 52, Chk, (int)Operator.Assign, Num, 1 },
				new[] { -1, Sys, (int)Command.Label, Num, 7 },
				new[] { -1, Flg, 53, Chk, (int)Operator.Assign, Num, 1 },
				new[] { -1, Sys, (int)Command.If, Chk, (int)Operator.ParamStart, Flg, 51, Chk, (int)Operator.Equal, Num, 0,
					Chk, (int)Operator.Or, Flg, 51, Chk, (int)Operator.Equal, Num, 1, Chk, (int)Operator.ParamEnd, Flg, 54, Chk, (int)Operator.Assign, Num, 1 } };
			var vm = new Script.Manager();
			ScriptData script = vm.Load(new rDataBuffer(Assemble(lines)));
			script.Functor = new LogueScriptFunctor(game.ScriptManager);
			script.Loader = game.ScriptManager.Loader;
			int[] f = game.GameData.Scenario.Flags;
			f[51] = f[52] = f[53] = f[54] = 0;
			Script.Manager.State state = Script.Manager.State.Busy;
			for (int i = 0; i < 30 && state == Script.Manager.State.Busy; i++) state = vm.FuncActive(script, 1 / 60f);
			Assert.Equal(Script.Manager.State.Finish, state);
			Assert.Equal(new[] { 1, 0, 1, 1 }, new[] { f[51], f[52], f[53], f[54] });
		}

		// The compiled form Analyzer reads (tools/mkres.py): each line is its stack, then semantics/value pairs.
		static byte[] Assemble(List<int[]> lines)
		{
			var pool = new List<int>();
			var body = new MemoryStream();
			foreach (int[] l in lines)
			{
				body.WriteByte((byte)((l.Length - 1) / 2));
				body.WriteByte((byte)(sbyte)l[0]);
				for (int i = 1; i < l.Length; i += 2)
				{
					if (!pool.Contains(l[i + 1])) pool.Add(l[i + 1]);
					body.WriteByte((byte)l[i]);
					body.WriteByte((byte)pool.IndexOf(l[i + 1]));
				}
			}
			var w = new BinaryWriter(new MemoryStream());
			w.Write(Encoding.ASCII.GetBytes("JVSCRIPT"));
			w.Write((ushort)lines.Count); w.Write((byte)pool.Count); w.Write((byte)0);
			w.Write(20); w.Write(20 + 2 * pool.Count);
			foreach (int v in pool) w.Write((short)v);
			w.Write(body.ToArray());
			return ((MemoryStream)w.BaseStream).ToArray();
		}
	}
}
