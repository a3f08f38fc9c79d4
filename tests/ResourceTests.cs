/*
 * Starts the game in process and checks that every resource it ships can be opened by the loader
 * the game would use for it. The walk first goes through the records of Resource.dat, then through
 * the remaining files under the Resources folder, then through the bind containers. Open picks a
 * loader from the name's prefix or extension and returns a kind label, which is tallied and
 * printed. Every resource is loaded into one group, and the map chip is shared across map files;
 * both are released in the finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Alvanix.rLib;
using Xunit;
using Xunit.Abstractions;

namespace JaldaVel.Tests
{
	/// <summary>
	/// xUnit runs tests in the same collection one after another, so this test never overlaps
	/// others that share the running game.
	/// </summary>
	[Collection("game")]
	public class ResourceTests
	{
		/// <summary>
		/// Every Get in this class uses this group, so the single FreeGroup call in the finally
		/// block releases everything the walk loaded.
		/// </summary>
		const string Group = "ResourceTests";
		readonly ITestOutputHelper _out;
		/// <summary>
		/// Created on the first Map/mef/ file, reused by every later one, and disposed only if it
		/// was ever created.
		/// </summary>
		MapChip _chip;

		public ResourceTests(ITestOutputHelper output)
		{
			_out = output;
		}

		/// <summary>
		/// Builds a reader that loads the file into a fresh database of T and returns its row
		/// count, or -1 if loading failed; zero rows still passes the &gt;= 0 check in Open.
		/// </summary>
		static Func<rIFile, int> Rows<T>(Func<rDataBuffer, T[]> create)
		{
			return file => { var db = new rDatabase<T>(create); db.LoadDataSync(file); return db.IsLoaded ? db.Length : -1; };
		}

		// Each table and the row type whose CreateDB the game reads it with (Database.Load, CostumeManager,
		// AddonMenuWindow, DungeonScene, TownManager, CookMenu, DungeonManager, DungeonDBSet for every
		// dungeon/NNN/, TextManager for DB/{E,J}text*.dat). A table missing here fails the walk.
		static readonly Dictionary<string, Func<rIFile, int>> Tables = new Dictionary<string, Func<rIFile, int>>
		{
			["database/Player.dat"] = Rows<Data.HeroLevel>(Data.HeroLevel.CreateDB), ["database/Enemy.dat"] = Rows<Data.Enemy>(Data.Enemy.CreateDB),
			["database/Weapon.dat"] = Rows<Data.Weapon>(Data.Weapon.CreateDB), ["database/Shield.dat"] = Rows<Data.Shield>(Data.Shield.CreateDB),
			["database/Ring.dat"] = Rows<Data.Ring>(Data.Ring.CreateDB), ["database/Wand.dat"] = Rows<Data.Wand>(Data.Wand.CreateDB),
			["database/Scroll.dat"] = Rows<Data.Scroll>(Data.Scroll.CreateDB), ["database/Drug.dat"] = Rows<Data.Drug>(Data.Drug.CreateDB),
			["database/FoodStuff.dat"] = Rows<Data.FoodStuff>(Data.FoodStuff.CreateDB), ["database/Map.dat"] = Rows<Data.MapData>(Data.MapData.CreateDB),
			["database/Character.dat"] = Rows<Data.Character>(Data.Character.CreateDB), ["database/Function.dat"] = Rows<Data.FunctionData>(Data.FunctionData.CreateDB),
			["database/Dungeon.dat"] = Rows<Data.DungeonData>(Data.DungeonData.CreateDB), ["database/JewelShop.dat"] = Rows<Data.JewelShopData>(Data.JewelShopData.CreateDB),
			["database/Costume.dat"] = Rows<Data.CostumeData>(Data.CostumeData.CreateDB), ["database/Bustup.dat"] = Rows<Data.BustupData>(Data.BustupData.CreateDB),
			["database/NPCharacter.dat"] = Rows<Data.NPCharacter>(Data.NPCharacter.CreateDB), ["database/MapObject.dat"] = Rows<Data.MapObjectData>(Data.MapObjectData.CreateDB),
			["database/MapEvent.dat"] = Rows<Data.MapEventData>(Data.MapEventData.CreateDB), ["database/Recipe.dat"] = Rows<Data.RecipeData>(Data.RecipeData.CreateDB),
			["database/RecipeSpecial.dat"] = Rows<Data.SpecialRecipeData>(Data.SpecialRecipeData.CreateDB),
			["database/BattleCharaAnime.dat"] = Rows<Data.BattleCharaAnime>(Data.BattleCharaAnime.CreateDB),
			["database/Condition.dat"] = Rows<Data.ConditionData>(Data.ConditionData.CreateDB), ["database/EnemySkill.dat"] = Rows<Data.SkillData>(Data.SkillData.CreateDB),
			["database/Trap.dat"] = Rows<Data.TrapData>(Data.TrapData.CreateDB), ["database/Chapman.dat"] = Rows<Data.ChapmanData>(Data.ChapmanData.CreateDB),
			["dungeon/Floor.dat"] = Rows<Data.FloorData>(Data.FloorData.CreateDB), ["dungeon/Encounter.dat"] = Rows<Data.EncounterData>(Data.EncounterData.CreateDB),
			["dungeon/SpreadWeapon.dat"] = Rows<Data.SpreadDataParam>(Data.SpreadDataParam.CreateDB),
			["dungeon/SpreadShield.dat"] = Rows<Data.SpreadDataParam>(Data.SpreadDataParam.CreateDB),
			["dungeon/SpreadWand.dat"] = Rows<Data.SpreadDataParam>(Data.SpreadDataParam.CreateDB),
			["dungeon/SpreadRing.dat"] = Rows<Data.SpreadDataCurse>(Data.SpreadDataCurse.CreateDB),
			["dungeon/SpreadScroll.dat"] = Rows<Data.SpreadData>(Data.SpreadData.CreateDB), ["dungeon/SpreadDrug.dat"] = Rows<Data.SpreadData>(Data.SpreadData.CreateDB),
			["dungeon/SpreadFoodStuff.dat"] = Rows<Data.SpreadData>(Data.SpreadData.CreateDB),
			["dungeon/Event.dat"] = Rows<Data.DungeonEventData>(Data.DungeonEventData.CreateDB),
			["DB/text.dat"] = Rows<Data.TextData>(Data.TextData.CreateDB),
		};

		// Every record of Resource.dat (as Database.Load reads it and the game looks names up), then every other
		// file of the resource folder but the containers, each opened through the loader of its kind.
		[Fact]
		public void EveryResourceOpensThroughItsLoader()
		{
			GameMain game = InProcessGame.Start();
			var table = new rDatabase<Data.Resource>(Data.Resource.CreateDB);
			table.LoadDataSync(new rFile("Resources/DB/Resource.dat"));
			Data.Resource[] records = table.DB;
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			// Container names are collected in a set, so a container shared by several records is
			// read and counted once.
			var binds = records.Where(r => r.BindType == Data.BindType.Bind).Select(r => r.BindName).ToHashSet();
			// Paths get forward slashes and ordinal order, so names match the record names and the
			// walk order does not depend on the platform. Containers, Resource.dat and files
			// already named by a record are dropped.
			var loose = Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories)
				.Select(f => Path.GetRelativePath(root, f).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal)
				.Where(f => f != "DB/Resource.dat" && !binds.Contains(f) && !records.Any(r => r.Name == f)).ToList();
			var opened = new SortedDictionary<string, int>();
			try
			{
				// One index covers records and then loose files; with 500 records, i = 502 is
				// loose[2]. Below records.Length, i is also the resource id used by GetName and by
				// the effect id offset.
				for (int i = 0; i < records.Length + loose.Count; i++)
				{
					string name = i < records.Length ? records[i].Name : loose[i - records.Length];
					// Empty names are skipped but still use up their index, so later ids stay
					// aligned with the records.
					if (name == "") continue;
					// The resource manager must map this index to the same name as the record.
					if (i < records.Length) Assert.Equal(name, rResourceFileManager.I.GetName(i, "Common"));
					string kind = Open(game, name, i);
					opened[kind] = opened.GetValueOrDefault(kind) + 1;
				}
				foreach (string bind in binds)
				{
					rBindFile file = rResourceManager.I.Get<rBindFile>(bind, Group);
					// The compression flag comes from the first record bound to this container;
					// decompression has to happen before ReadAll.
					if (records.First(r => r.BindName == bind).Compress) file.Decompress();
					Assert.True(file.ReadAll(), bind);
				}
				// Containers are counted here rather than in the walk, so the printed summary
				// lists them separately.
				opened["container"] = binds.Count;
				_out.WriteLine(string.Join(", ", opened.Select(kv => kv.Key + " " + kv.Value)));
			}
			finally
			{
				_chip?.Dispose();
				rResourceManager.I.FreeGroup(Group);
			}
		}

		/// <summary>
		/// The first matching branch wins, so order matters: Script/ is tested before extensions,
		/// and Effect/cut.dat before the general Effect/ prefix. Any name that matches no branch is
		/// treated as a table and must have a reader in Tables.
		/// </summary>
		string Open(GameMain game, string name, int id)
		{
			string ext = Path.GetExtension(name);
			if (name.StartsWith("Script/"))
			{
				Script.ScriptData script = new Script.Manager().Load(Read(name).Buffer);
				Assert.True(script != null && script.LineNum > 0, name);
				return "script";
			}
			if (ext == ".png" || ext == ".jpg")
			{
				rTexture tex = rResourceManager.I.Get<rTexture>(name, Group);
				Assert.True(tex.width > 0 && tex.height > 0, name);
				return "image";
			}
			if (ext == ".bab")
			{
				Assert.NotNull(rResourceManager.I.Get<BaeData>(name, Group));
				return "anime";
			}
			if (ext == ".cut")
			{
				var cut = new CutSprite(name);
				// The sprite's texture is the PNG with the same base name, for example Foo/a.cut
				// uses Foo/a.png.
				cut.Initialize(rResourceManager.I.Get<rTexture>(Path.ChangeExtension(name, ".png"), Group), Read(name).Buffer, false);
				Assert.True(cut.GetData(0).Width > 0, name);
				return "cut";
			}
			if (name == "Effect/cut.dat")
			{
				Assert.True(new Effect2DSystem().SystemInit(null, null, 1, 1, new rTexture[0], Read(name).Buffer), name);
				return "effect";
			}
			if (name.StartsWith("Effect/"))
			{
				EffectData effect = game.EffectManager.Create();
				// The effect id is the offset from e001_skill_dat, so the resource three records
				// after it loads effect id 3. The frame count, however, is looked up by resource
				// id.
				effect.Load((Data.EffectID)(id - (int)Data.ResourceID.e001_skill_dat));
				Assert.True(game.EffectManager.GetFrameNum(id) > 0, name);
				effect.Dispose();
				return "effect";
			}
			if (name.StartsWith("Map/mef/"))
			{
				// WaitIdle between LoadResource and Init makes Init run only after the tasks
				// queued by loading have finished.
				if (_chip == null)
				{
					_chip = new MapChip();
					_chip.LoadResource();
					rSimpleTask.WaitIdle();
					_chip.Init();
				}
				Assert.True(_chip.IsReady, name);
				// Package numbers are 1-based, so _map_12.mpk reads Map.dat row 11. Other mef
				// files only need a ready chip.
				Match mpk = Regex.Match(name, @"_map_(\d+)\.mpk$");
				if (mpk.Success)
				{
					// Every place of the package's Map.dat row, as TownManager.LoadMap/CreateMap builds it.
					foreach (byte place in game.Database.MapDB.GetData(int.Parse(mpk.Groups[1].Value) - 1).MapFiles)
					{
						MapchipDataInfo map = _chip.LoadMap(place);
						Assert.True(_chip.CreateMap(map, 0, 0), name + " " + place);
						Assert.True(_chip.MapSize.x > 0 && _chip.MapSize.y > 0 && _chip.EntranceList.Count > 0, name + " " + place);
						// Each place is unloaded before the next one is built on the same chip.
						map.Unload();
					}
				}
				return "map";
			}
			if (ext == ".wav" || ext == ".mp3")
			{
				Assert.True(rResourceManager.I.Get<rFile>(name, Group).bytes.Length > 0, name);
				return "sound";
			}
			if (ext == ".txt")
			{
				Assert.True(Read(name).text.Length > 0, name);
				return "glyphs";
			}
			// Folds per-dungeon and per-language names onto one key: dungeon/005/Floor.dat becomes
			// dungeon/Floor.dat, and DB/Etext2.dat becomes DB/text.dat.
			string key = Regex.Replace(Regex.Replace(name, @"^dungeon/\d+/", "dungeon/"), @"^DB/[EJ]text\w*", "DB/text");
			Assert.True(Tables.ContainsKey(key), name + ": no reader");
			Assert.True(Tables[key](Read(name)) >= 0, name);	// dungeon/NNN/Event.dat may be empty
			return "table";
		}

		/// <summary>
		/// Blocks until the whole file is read and fails on an empty file, so every loader that
		/// takes raw bytes gets complete, non-empty data.
		/// </summary>
		static rResourceFile Read(string name)
		{
			rResourceFile file = rResourceManager.I.Get<rResourceFile>(name, Group);
			Assert.True(file.ReadAllWait() && file.bytes.Length > 0, name);
			return file;
		}
	}
}
