using System;
using Alvanix.rLib;
using JaldaVel.Data;
using JaldaVel.Script;

namespace JaldaVel
{
	/// <summary>
	/// Runs the game's event scripts: loads a compiled script by ResourceID (table "Common",
	/// group "Script"), runs one frame of it per Update through Script.Manager and
	/// LogueScriptFunctor, and holds what the script commands act on (set by the town or the
	/// floor). One script runs at a time; starting another replaces it.
	/// </summary>
	public class LogueScriptManager
	{
		const string Group = "Script";

		/// <summary>
		/// Scenario flags and message texts for the scripts. A text token is a String (the
		/// script's own string) or a Number (a TextE1 key); a Name token is a TextEtcID.
		/// </summary>
		public class ScriptLoader : ILoader
		{
			public int GetFlag(int no) { return GameMain.I.GameData.Scenario.Flags[no]; }
			public void SetFlag(int no, int value) { GameMain.I.GameData.Scenario.Flags[no] = value; }

			/// <summary>
			/// The text of the token at pos, which moves past it.
			/// </summary>
			public string GetResourceString(ScriptData script, Sentence line, ref int pos)
			{
				Semantics type = line.GetType(pos);
				int value = script.GetParamWithFlagConvert(line, pos++);
				if (type == Semantics.String) return script.Strings[value];
				return GameMain.I.TextManager.GetText((TextE1)value);
			}

			/// <summary>
			/// Like GetResourceString; a Name token gives its value (HeroName: the player's name).
			/// </summary>
			public string GetConvertString(ScriptData script, Sentence line, ref int pos)
			{
				if (line.GetType(pos) != Semantics.Name) return GetResourceString(script, line, ref pos);
				TextEtcID id = (TextEtcID)script.GetParam(line, pos++);
				return id == TextEtcID.HeroName ? GameMain.I.GameData.Player.Name : "";
			}
		}

		Script.Manager _vm = new Script.Manager();
		LogueScriptFunctor _functor;
		ScriptData _script;
		bool _isRunning;
		rResourceFile _file;
		ResourceID _fileID;
		bool _startOnLoad;

		public LogueScriptManager()
		{
			_functor = new LogueScriptFunctor(this);
			Loader = new ScriptLoader();
			BustupManager = new BustupManager();
		}

		public ScriptLoader Loader { get; private set; }
		public BustupManager BustupManager { get; private set; }
		public MessageWindow MessageWindow { get { return GameMain.I.MessageWindow; } }

		// What the commands act on.
		public TownManager TownManager { get; set; }
		public rCamera Camera { get; set; }
		public CharacterManager<CharacterBase> CharaManager { get; set; }
		public MapObjectManager MapObjectManager { get; set; }
		public MapData Map { get; set; }
		public rDatabase<Data.NPCharacter> NpcDB { get; set; }
		public rDatabase<MapObjectData> MapObjectDB { get; set; }
		public FloorManager Floor { get; set; }
		public CharacterBase Target { get; set; }
		public CharacterBase Attacker { get; set; }
		public bool IsSwordAttack { get; set; }
		public bool Success { get; set; }
		/// <summary>Commands finish at once (replaying a suspended dungeon).</summary>
		public bool IsSkip { get; set; }
		/// <summary>Waits marked fast run five times faster (battle view "Fast").</summary>
		public bool IsFast { get { return GameMain.I.GameData.Option.BattleViewMode == OptionData.BattleView.Fast; } }

		public bool IsLoading { get { return _file != null; } }
		/// <summary>True from LoadAndStart (or Start) until the script has ended.</summary>
		public bool IsBusy { get { return _isRunning || (_startOnLoad && _file != null); } }

		/// <summary>
		/// After the owner has set the context above: forgets the previous context's branch and
		/// effects.
		/// </summary>
		public void Set()
		{
			_functor.Clean();
		}

		/// <summary>
		/// Starts reading a script; it is ready once IsLoading is false. Drops any other script.
		/// </summary>
		public void Load(ResourceID id)
		{
			Unload();
			_file = rResourceManager.I.Get<rResourceFile>((int)id, "Common", Group);
			if (_file == null) return;
			_fileID = id;
			_file.ReadAll();
		}

		/// <summary>
		/// Runs the loaded script, or the one being loaded as soon as it is read.
		/// </summary>
		public void Start()
		{
			if (_file != null) _startOnLoad = true;
			else _isRunning = _script != null;
		}

		/// <summary>
		/// Replaces the running script with id. clean also drops the branch state and the effects
		/// the scripts before it loaded.
		/// </summary>
		public void LoadAndStart(ResourceID id, bool clean = false)
		{
			if (clean) _functor.Clean();
			Load(id);
			Start();
		}

		/// <summary>
		/// Stops and drops the script (a file still being read is released).
		/// </summary>
		public void Unload()
		{
			if (_file != null)
			{
				rResourceManager.I.Free<rResourceFile>((int)_fileID, "Common", Group);
				_file = null;
			}
			_script = null;
			_isRunning = _startOnLoad = false;
		}

		/// <summary>
		/// Stops the script and forgets the branch state and the loaded effects.
		/// </summary>
		public void Reset()
		{
			Unload();
			_functor.Clean();
		}

		public void Update(float delta)
		{
			BustupManager.Update(delta);

			if (_file != null && _file.isReady)
			{
				_script = _vm.Load(_file.Buffer);
				rResourceManager.I.Free<rResourceFile>((int)_fileID, "Common", Group);
				_file = null;
				if (_script != null)
				{
					_script.Functor = _functor;
					_script.Loader = Loader;
				}
				_isRunning = _startOnLoad && _script != null;
				_startOnLoad = false;
			}

			if (!_isRunning) return;
			ScriptData script = _script;
			Script.Manager.State state = _vm.FuncActive(script, delta);
			// A command may have replaced or dropped the script meanwhile (jmp Set, a scene change).
			if (script != _script)
			{
				_vm.Unload(script);
			}
			else if (state != Script.Manager.State.Busy)
			{
				_vm.Unload(script);
				_script = null;
				_isRunning = false;
			}
		}

		public void Render()
		{
			BustupManager.Render();
		}
	}
}
