using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using JaldaVel;

namespace JaldaVel.Tests
{
	/// <summary>Runs the built game as the player starts it, on an input file, in a save folder of its own.</summary>
	public static class GameProcess
	{
		public static string NewDocuments()
		{
			string dir = Path.Combine(Path.GetTempPath(), "jv-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>Writes the input lines to a file, runs the game on it and returns its exit code.</summary>
		public static int Run(string documents, params string[] input)
		{
			string file = Path.Combine(documents, "input.txt");
			File.WriteAllLines(file, input);
			var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "JaldaVel.dll"))
			{
				WorkingDirectory = documents,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			info.Environment["PSM_INPUT"] = file;
			info.Environment["PSM_DOCUMENTS"] = documents;
			using (Process p = Process.Start(info))
			{
				var output = p.StandardOutput.ReadToEndAsync();
				var error = p.StandardError.ReadToEndAsync();
				bool ended = p.WaitForExit(120000);
				if (!ended) p.Kill(true);
				p.WaitForExit();
				File.WriteAllText(Path.Combine(documents, "output.txt"), output.Result + error.Result);
				if (!ended) throw new TimeoutException("the game did not end: " + documents);
				return p.ExitCode;
			}
		}
	}

	/// <summary>The game's own singleton, initialised once in this process over one save folder.</summary>
	public static class InProcessGame
	{
		static readonly object _lock = new object();
		static bool _started;
		public static string Documents { get; private set; }

		public static GameMain Start()
		{
			lock (_lock)
			{
				if (!_started)
				{
					Documents = GameProcess.NewDocuments();
					Environment.SetEnvironmentVariable("PSM_DOCUMENTS", Documents);
					GameMain game = GameMain.I;
					typeof(GameMain).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null);
					// As the title scene does: load the database, text and effects, then set up the game.
					game.LoadForGame();
					var wait = Stopwatch.StartNew();
					while (game.IsLoading && wait.ElapsedMilliseconds < 30000) System.Threading.Thread.Sleep(10);
					game.SetupForGame();
					_started = true;
				}
				return GameMain.I;
			}
		}

		/// <summary>
		/// Loads slot 0 of a run's save folder into this process's game, as Continue does, and
		/// returns whether it loaded; the game's GameData then holds it.
		/// </summary>
		public static bool LoadSave(string documents)
		{
			return In(documents, game => game.LoadGameSaveData(0));
		}

		/// <summary>Writes this process's GameData to slot 0 of a run's save folder (with the dungeon file when asked).</summary>
		public static bool WriteSave(string documents, bool dungeon)
		{
			return In(documents, game => dungeon ? game.SaveDungeonSaveData(0) : game.SaveGameSaveData(0));
		}

		static bool In(string documents, Func<GameMain, bool> action)
		{
			GameMain game = Start();
			lock (_lock)
			{
				Environment.SetEnvironmentVariable("PSM_DOCUMENTS", documents);
				try
				{
					return action(game);
				}
				finally
				{
					Environment.SetEnvironmentVariable("PSM_DOCUMENTS", Documents);
				}
			}
		}
	}

	/// <summary>Drives a window in this process as the pad does.</summary>
	public static class Pad
	{
		/// <summary>A frame of the window with one button pressed.</summary>
		public static void Press(IMenuWindow window, VButton button)
		{
			VirtualPad pad = GameMain.I.VirtualPad;
			pad.Trig.Set(button);
			pad.Repeat.Set(button);
			window.Update(1 / 60f);
			pad.Trig.Clear();
			pad.Repeat.Clear();
		}
	}
}
