// Stand-in for the PSM SDK: not an SDK type. It plays the user from the text file named by env PSM_INPUT.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
	/// <summary>
	/// One command a line, keyed by frame N (the Nth call of SystemEvents.CheckEvents, counted from 1);
	/// '#' starts a comment:
	///   N press Circle | N press Up 30 | N press Left,Square 5   buttons held from frame N, 1 frame by default
	///   N touch 480 272 2     one finger at screen pixel x y (960x544) for 2 frames (1 by default), lifted after
	///   N text Sword          the text the next on-screen keyboard returns (the rest of the line)
	///   N quit                the host closes the program
	/// Without PSM_INPUT nothing is pressed and nothing quits.
	/// </summary>
	internal static class InputScript
	{
		class Command
		{
			public int Frame, Length = 1;
			public string Kind, Text;
			public GamePadButtons Buttons;
			public float X, Y;
		}

		static readonly List<Command> _commands = new List<Command>();

		public static GamePadButtons Buttons, ButtonsPrev;
		public static readonly List<TouchData> Touches = new List<TouchData>();
		public static readonly Queue<string> Texts = new Queue<string>();
		public static bool Quit;

		static InputScript()
		{
			string path = System.Environment.GetEnvironmentVariable("PSM_INPUT");
			if (string.IsNullOrEmpty(path)) return;
			string[] lines = File.ReadAllLines(path);
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				int hash = line.IndexOf('#');
				if (hash >= 0) line = line.Substring(0, hash);
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0) continue;
				try
				{
					var c = new Command { Frame = int.Parse(w[0], CultureInfo.InvariantCulture), Kind = w[1] };
					switch (c.Kind)
					{
						case "press":
							foreach (string b in w[2].Split(',')) c.Buttons |= (GamePadButtons)Enum.Parse(typeof(GamePadButtons), b);
							if (w.Length > 3) c.Length = int.Parse(w[3], CultureInfo.InvariantCulture);
							break;
						case "touch":
							c.X = float.Parse(w[2], CultureInfo.InvariantCulture);
							c.Y = float.Parse(w[3], CultureInfo.InvariantCulture);
							if (w.Length > 4) c.Length = int.Parse(w[4], CultureInfo.InvariantCulture);
							break;
						case "text":
							string[] t = line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
							c.Text = t.Length > 2 ? t[2].Trim() : "";
							break;
						case "quit":
							break;
						default:
							throw new FormatException("unknown command " + c.Kind);
					}
					_commands.Add(c);
				}
				catch (Exception e)
				{
					throw new FormatException(path + ":" + (i + 1) + ": " + e.Message, e);
				}
			}
		}

		/// <summary>Sets the input of frame f.</summary>
		public static void Step(int f)
		{
			ButtonsPrev = Buttons;
			Buttons = 0;
			Touches.Clear();
			Command touch = null;
			foreach (Command c in _commands)
			{
				bool on = c.Frame <= f && f < c.Frame + c.Length;
				if (c.Kind == "press" && on) Buttons |= c.Buttons;
				else if (c.Kind == "touch" && c.Frame <= f && f <= c.Frame + c.Length) touch = c;
				else if (c.Kind == "text" && c.Frame == f) Texts.Enqueue(c.Text);
				else if (c.Kind == "quit" && c.Frame == f) Quit = true;
			}
			if (touch != null)
			{
				TouchStatus status = f == touch.Frame ? TouchStatus.Down : f < touch.Frame + touch.Length ? TouchStatus.Move : TouchStatus.Up;
				Touches.Add(new TouchData { ID = 0, Status = status, X = touch.X / 960f - 0.5f, Y = touch.Y / 544f - 0.5f });
			}
		}
	}
}
