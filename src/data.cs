/*
 * Loads and holds the game's data tables, and defines the layout constants and record types they
 * are built from. Database owns one rDatabase per table, and each is bound to a record type's
 * CreateDB parser. Load registers a task that does the work in order: it reads the resource index,
 * registers that index under the "Common" group, fills each table from a file looked up in that
 * group, waits until no table reports IsLoading, and then raises isReady. Unload lowers the flag
 * and empties everything. Most record structs parse a buffer the same way: skip four bytes, read a
 * 32-bit record count and any shared 16-bit array lengths, then read fields in declaration order.
 */
using System;
using Alvanix.rLib;
using JaldaVel.Sound;

namespace JaldaVel
{
	public class Database
	{
		/// <summary>
		/// The table properties have private setters and are assigned only in the constructor, so
		/// callers keep the same container objects across Load and Unload cycles.
		/// </summary>
		public rDatabase<Data.HeroLevel> HeroDB{
			get;
			private set;
		}

		public rDatabase<Data.Enemy> EnemyDB{
			get;
			private set;
		}

		public rDatabase<Data.Weapon> WeaponDB{
			get;
			private set;
		}

		public rDatabase<Data.Shield> ShieldDB{
			get;
			private set;
		}

		public rDatabase<Data.Ring> RingDB{
			get;
			private set;
		}

		public rDatabase<Data.Wand> WandDB{
			get;
			private set;
		}

		public rDatabase<Data.Scroll> ScrollDB{
			get;
			private set;
		}

		public rDatabase<Data.Drug> DrugDB{
			get;
			private set;
		}

		public rDatabase<Data.FoodStuff> FoodStuffDB{
			get;
			private set;
		}

		public rDatabase<Data.MapData> MapDB{
			get;
			private set;
		}

		public rDatabase<Data.Character> CharacterDB{
			get;
			private set;
		}

		public rDatabase<Data.FunctionData> FunctionDB{
			get;
			private set;
		}

		/// <summary>
		/// Starts false, is set true only at the end of Load's task, and is lowered again by
		/// Unload. Callers should test it before reading any table, because Load itself returns
		/// without waiting for the data.
		/// </summary>
		public bool isReady{
			get{ return _isReady; }
		}

		private bool _isReady = false;
		/// <summary>
		/// Holds the resource index that Load reads first. Its DB is handed to rResourceFileManager
		/// so that the table files below can be resolved by name.
		/// </summary>
		rDatabase<Data.Resource> _resourceDB = new rDatabase<Data.Resource>(Data.Resource.CreateDB);



		/// <summary>
		/// Only creates empty containers and binds each one to its parser. No file is read until
		/// Load runs.
		/// </summary>
		public Database()
		{
			_resourceDB = new rDatabase<Data.Resource>(Data.Resource.CreateDB);
			HeroDB = new rDatabase<Data.HeroLevel>(Data.HeroLevel.CreateDB);
			EnemyDB = new rDatabase<Data.Enemy>(Data.Enemy.CreateDB);
			WeaponDB = new rDatabase<Data.Weapon>(Data.Weapon.CreateDB);
			ShieldDB = new rDatabase<Data.Shield>(Data.Shield.CreateDB);
			RingDB = new rDatabase<Data.Ring>(Data.Ring.CreateDB);
			WandDB = new rDatabase<Data.Wand>(Data.Wand.CreateDB);
			ScrollDB = new rDatabase<Data.Scroll>(Data.Scroll.CreateDB);
			DrugDB = new rDatabase<Data.Drug>(Data.Drug.CreateDB);
			FoodStuffDB = new rDatabase<Data.FoodStuff>(Data.FoodStuff.CreateDB);
			MapDB = new rDatabase<Data.MapData>(Data.MapData.CreateDB);
			CharacterDB = new rDatabase<Data.Character>(Data.Character.CreateDB);
			FunctionDB = new rDatabase<Data.FunctionData>(Data.FunctionData.CreateDB);
		}


		public void Load()
		{
			// Load only registers this lambda. When it runs is up to rSimpleTask, so code after
			// Load must not assume the tables are filled.
			rSimpleTask.I.Regist(
				1,
				() => {

					// Must come before the table loads, because each of them asks rResourceManager
					// for a file in the "Common" group that this Add fills from the index just
					// read.
					_resourceDB.LoadDataSync(new rFile("Resources/DB/Resource.dat"));
					rResourceFileManager.I.Add(_resourceDB.DB, "Common");

					HeroDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Player.dat", "Common"));
					EnemyDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Enemy.dat", "Common"));
					WeaponDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Weapon.dat", "Common"));
					ShieldDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Shield.dat", "Common"));
					RingDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Ring.dat", "Common"));
					WandDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Wand.dat", "Common"));
					ScrollDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Scroll.dat", "Common"));
					DrugDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Drug.dat", "Common"));
					FoodStuffDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/FoodStuff.dat", "Common"));
					MapDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Map.dat", "Common"));
					CharacterDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Character.dat", "Common"));
					FunctionDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Function.dat", "Common"));


					// Spins until every table has stopped reporting IsLoading. Thread.Yield hands
					// the rest of the time slice to other threads on each pass, so the loop does
					// not keep a core busy while the loading finishes.
					while (HeroDB.IsLoading ||
					EnemyDB.IsLoading ||
					WeaponDB.IsLoading ||
					ShieldDB.IsLoading ||
					RingDB.IsLoading ||
					WandDB.IsLoading ||
					ScrollDB.IsLoading ||
					DrugDB.IsLoading ||
					FoodStuffDB.IsLoading ||
					MapDB.IsLoading ||
					CharacterDB.IsLoading ||
					FunctionDB.IsLoading){
						System.Threading.Thread.Yield();
					}
					// This is the only place that sets the flag. Unload clears it
					// again.
					_isReady=true;
				}
			);


		}//##// Load //##//


		/// <summary>
		/// The flag is lowered before any table is emptied, so a reader polling isReady stops using
		/// the tables before their data goes away.
		/// </summary>
		public void Unload()
		{
			_isReady=false;
			_resourceDB.UnloadData();
			HeroDB.UnloadData();
			EnemyDB.UnloadData();
			WeaponDB.UnloadData();
			ShieldDB.UnloadData();
			RingDB.UnloadData();
			WandDB.UnloadData();
			ScrollDB.UnloadData();
			DrugDB.UnloadData();
			FoodStuffDB.UnloadData();
			MapDB.UnloadData();
			CharacterDB.UnloadData();
			FunctionDB.UnloadData();
		}

	}


}

namespace JaldaVel.Data
{
	/// <summary>
	/// Layout, timing and colour constants for the screens. The target resolution is exactly
	/// PSPImageConvertRate times the PSP size: 480*2 = 960 and 272*2 = 544.
	/// </summary>
	public struct Def
	{
		public const int TargetScreenWidth=960;
		public const int TargetScreenHeight=544;
		public const int PSPScreenWidth=480;
		public const int PSPScreenHeight=272;
		public const int PSPImageConvertRate=2;


		public const int CommonFontSize=32;
		public const float DefaultFadeTime=1.0f;

		public const int CharacterRenderDifY=-24;
		public const int CharacterRenderDifX=0;

		public const int TitlePlacePosX=236;
		public const int TitlePlacePosY=320;
		public const int TitleBranchPosX=300;
		public const int TitleBranchPosY=100;
		public const int TitleQuestionPosX=180;
		public const int TitleQuestionPosY=40;


		public const int MenuWindowFrameWidth=4;
		public const int MenuWindowPadding=5;
		public const int MenuWindowColumnHeight=30;

		public const int MenuPosX=236;
		public const int MenuPosY=100;
		public const int MenuTopRowWidth=150;
		public const int MenuTopColumnHeight=30;
		public const int MenuTopNumRow=1;
		public const int MenuTopNumColumn=6;
		public const int MenuItemRowWidth=400;
		public const int MenuItemNum=7;
		public const int MenuItemPage=3;
		public const int MenuItemNamePaddingX=0;
		public const int MenuItemLetterNumber=10;
		/// <summary>
		/// These colours are static readonly rather than const because a cast to rVector4 is not a
		/// compile-time constant, and C# allows const only for built-in types.
		/// </summary>
		public static readonly rVector4 MenuWindowColor=(rVector4)0x8888;
		public static readonly rVector4 MenuWindowFrameColor=(rVector4)0xffffffff;
		public static readonly rVector4 MenuTextColor=(rVector4)0xFFFFFFFF;
		public static readonly rVector4 MenuDisableTextColor=(rVector4)0x888888FF;
		public static readonly rVector4 MenuItemUnknownColor=(rVector4)0x66FF66FF;
		public static readonly rVector4 MenuItemCoatingColor=(rVector4)0xffe100ff;
		public const int MenuItemUsePosX=656;
		public const int MenuItemUsePosY=100;
		public const int MenuItemUseRowWidth=100;
		public const int MenuExplainPosX=200;
		public const int MenuExplainPosY=300;
		public const int MenuExplainWidth=600;
		public const int MenuExplainHeight=90;
		public const int MenuHelpPosY=50;
		public const int MenuHelpHeight=450;


		public const int StatusWindowPosX=178;
		public const int StatusWindowPosY=404;
		public const int StatusWindowWidth=296;
		public const int StatusWindowHeight=-1;
		public const int StatusWindowRow=2;
		public const int StatusWindowColumn=3;
		public const int ShopPricePosX=736;
		public const int PurchaseShopPricePosX=686;


		public const int MsgWndSpanX=20;
		public const int MsgWndSpanY=8;
		public const int MsgWndWidth=602;
		public const int MsgWndHeight=124;
		public const int MsgWndSmallWidth=602;
		public const int MsgWndSmallHeight=124;
		public const int MsgWndLeftBottomX=178;
		public const int MsgWndLeftBottomY=530;
		public const int MsgNameWndWidth=200;
		public const int MsgNameWndHeight=48;
		public const int MsgNameWndX=198;
		public const int MsgNameWndSpaceY=8;
		public const uint MsgWndFontColor=0xffffffcc;
		public const int MsgWndTextSpacingX=1;
		public const int MsgWndTextSpacingY=4;
		public const float MsgWndLineScrollTime=0.25f;
		public const float MsgWndAutoCloseTime=2.5f;


		public const int WarehousePosX=230;
		public const int WarehousePosY=100;
		public const int WarehouseItemRowWidth=400;
		public const int WarehouseWindowColumnHeight=30;
		public const int WarehouseCapacityPosX=580;
		public const int WarehouseCapacityPosY=50;
		public const int WarehouseExplainPosX=180;
		public const int WarehouseExplainPosY=410;
		public const int WarehouseExplainWidth=600;
		public const int WarehouseExplainHeight=120;
		public static readonly rVector4 WarehouseMultiSelectColor=(rVector4)0xff00ff66;


		public const int CookPosX=230;
		public const int CookPosY=100;
		public const int CookItemRowWidth=400;
		public const int CookWindowColumnHeight=30;
		public const int CookCategoryPosX=220;
		public const int CookCategoryPosY=270;
		public const int CookCategoryWidth=250;
		public const int CookFoodListPosX=490;
		public const int CookFoodListPosY=270;
		public const int CookExplainPosX=180;
		public const int CookExplainPosY=410;
		public const int CookExplainWidth=600;
		public const int CookExplainHeight=40;
		public const int CookOneExplainPosX=180;
		public const int CookOneExplainPosY=500;
		public const int CookOneExplainWidth=600;
		public const int CookOneExplainHeight=30;


		public const float BgmStopFadeTime=1.5f;

		
		public const int BustupOutX=1380;
		public const int BustupInX=800;
		public const float BustupInTime=0.0f;
		public const float BustupOutTime=0.6f;
		public const float ShortReleaseButtonTime=0.2f;
		public const int BaeFramePerSecond=25;

		public const int RankingWindowPosX=236;
		public const int RankingWindowPosY=100;
		public const int RankingWindowWidth=550;
		public const int RankingDataNum=10;
		public const int RankingLineNum=5;
		public const int ArchiveLineNum=5;

	}


	/// <summary>
	/// One dungeon record, as parsed by CreateDB, together with the map colours, tile sizes,
	/// generation limits and movement constants used for dungeons.
	/// </summary>
	public struct DungeonData
	{

		public TextC Name { get; set; }
		public short FloorMax{ get; set; }
		public ItemType[] UnknownTypes { get; set; }
		public string DataFile{ get; set; }
		public ResourceID Trophy{ get; set; }
		public PlaceID Return { get; set; }
		public ChapmanID[] Chapman { get; set; }
		public string ScoreboardToken { get; set; }


		static public readonly rVector4 MapLandColor=(rVector4)(uint)0x66aa88;
		static public readonly rVector4 MapWaterColor=(rVector4)(uint)0x000000;
		static public readonly rVector4 MapNotClearLandColor=(rVector4)(uint)0x88ff44;
		static public readonly rVector4 MapPlayerColor=(rVector4)(uint)0xffff00ff;
		static public readonly rVector4 MapEnemyColor=(rVector4)(uint)0xff0000ff;
		static public readonly rVector4 MapItemColor=(rVector4)(uint)0x0000ffff;
		static public readonly rVector4 MapTrapColor=(rVector4)(uint)0x00ffffff;
		static public readonly rVector4 MapStairColor=(rVector4)(uint)0xffffffff;
		static public readonly rVector4 MapNPCColor=(rVector4)(uint)0xff00ff;


		public const int TileWidth=48;
		public const int TileHeight=48;
		public const int ChipSize=48;
		public const int MapTileWidth=6;
		public const int MapTileHeight=6;
		public const int MapCenterX=550;
		public const int MapCenterY=174;


		public const float BattlePanelCenterX=480.0f;
		public const float BattlePanelCenterY=220.0f;
		public const float BattlePanelVisibleTime=0.1f;
		public const int BattlePanelAttackerX=100;
		public const int BattlePanelAttackerY=50;
		public const int BattlePanelLongAttackerX=120;
		public const int BattlePanelLongAttackerY=70;

		public const float GetTrophyWindowTime=1.5f;

		public const int GenerateRoomMin=2;
		public const int GenerateRoomRate=70;
		public const int GenerateExitRate=70;
		public const int GenerateWaterBlockNeedSize=5;
		public const int GenerateWaterTileNeedSize=4;
		public const int GeneratePoleNeedSize=4;
		public const int GenerateMaxWaterPerRoom=4;
		public const int GenerateMaxPolePerRoom=4;
		public const int RoomMinSize=4;

		public const int FloorEnemyMax=19;
		public const int MonsterhouseEnemyMin=9;
		public const int MonsterhouseEnemyMax=12;
		public const int FloorItemMax=99;
		public const int FloorItemInitMin=5;
		public const int FloorItemInitMax=7;
		public const int MonsterhouseItemMin=10;
		public const int MonsterhouseItemMax=15;
		public const int MonsterhouseTrapMin=3;
		public const int MonsterhouseTrapMax=5;
		public const int ChapmanAppearFloor=5;

		public const int RevivalNeedJewel=30;
		public const int ResetRestartNeedJewel=30;

		public const float PlayerSpeed=0.2f;
		public const float EnemySpeed=0.2f;
		public const float DashSpeed=20.0f;
		public const float RestSpeed=5.0f;
		public const float SearchAnimationTime=0.3f;

		public const int AttackProbability=8750;
		public const int MonsterInitialSleepProbability=3000;
		public const int MonsterWakeupSameRoomProbability=3000;
		public const int MonsterWakeupNeighborProbability=7000;

		public const float ItemThrowSpeed=0.025f;
		public const int SightRadiusOnRoad=75;



		/// <summary>
		/// Layout: four skipped bytes, Int32 record count, Int16 unknown-type count, Int16 chapman
		/// count, then the records. Each record is Int32 name, Int16 floor max, one Int32 per
		/// unknown type, a UTF-8 data file name, Int32 trophy, Int32 return place, one Int32 per
		/// chapman, and a UTF-8 scoreboard token. For example, with two unknown types and one
		/// chapman, a record is 4+2+8+4+4+4 = 26 bytes plus the two strings.
		/// </summary>
		public static DungeonData[] CreateDB(rDataBuffer data)
		{
				
			rBytesConverter bcnv=new rBytesConverter(data);
			// The first four bytes are passed over; the record count follows them.
			bcnv.Seek(4);
			int num=bcnv.ToInt32();

			// A count of zero gives an empty array. The two shared lengths are still read after
			// it, so the cursor stays in the same place.
			DungeonData[] lst=new DungeonData[num];

				

			// These counts are read once for the whole file, so every record gets arrays of
			// exactly these lengths.
			int utype=bcnv.ToInt16();
			int retChapnum=bcnv.ToInt16();

			for(int i=0; i<num; i++)
			{
				// Setting properties on lst[i] changes the element in place, because an array
				// element of struct type is a variable. The same code on a List<DungeonData> would
				// only change a copy and would not compile.
				lst[i].Name=(TextC)(bcnv.ToInt32());
				lst[i].FloorMax=bcnv.ToInt16();
				lst[i].UnknownTypes=new ItemType[utype];
				for(int j=0; j<utype; j++)
				{
					lst[i].UnknownTypes[j]=(ItemType)(bcnv.ToInt32());
				}
				lst[i].DataFile=(bcnv.ToUTF8());
				lst[i].Trophy=(ResourceID)(bcnv.ToInt32());
				lst[i].Return=(PlaceID)(bcnv.ToInt32());
				lst[i].Chapman=new ChapmanID[retChapnum];
				for(int j=0; j<retChapnum; j++)
				{
					lst[i].Chapman[j]=(ChapmanID)(bcnv.ToInt32());
				}
				lst[i].ScoreboardToken=(bcnv.ToUTF8());
			}
			return lst;

		}
	}
	public struct FloorTrapData
	{
		/// <summary>
		/// Trap count ranges keyed by floor, in ascending Floor order. Every value fits the sbyte
		/// range, whose largest value is 127.
		/// </summary>
		public static readonly FloorTrapData[] sNumberAtFloorList={
			new FloorTrapData(){Floor=2, Min=0, Max=0},
			new FloorTrapData(){Floor=10, Min=1, Max=3},
			new FloorTrapData(){Floor=20, Min=3, Max=5},
			new FloorTrapData(){Floor=30, Min=5, Max=7},
			new FloorTrapData(){Floor=99, Min=7, Max=9}
		};

		public sbyte Floor{get;set;}
		public sbyte Min{get;set;}
		public sbyte Max{get;set;}
	}
	public struct TrapData
	{

		public TextD Name { get; set; }
		public IconSymbolCut Icon { get; set; }
		public Function[] Func { get; set; }
		public ResourceID Script{ get; set; }
		public sbyte Times{ get; set; }
		public sbyte Probability{ get; set; }

		/// <summary>
		/// Layout after the skipped header: Int32 count, then one Int16 function count shared by
		/// all records. Each record is Int32 name, Int32 icon, and per function an Int32 type plus
		/// an Int16 parameter, followed by Int32 script, Int8 times and Int8 probability. With
		/// three functions a record is 8 + 3*6 + 4 + 1 + 1 = 32 bytes.
		/// </summary>
		public static TrapData[] CreateDB(rDataBuffer data)
		{
			rBytesConverter bcnv=new rBytesConverter(data);
			bcnv.Seek(4);
			int dbLen=bcnv.ToInt32();

			TrapData[] db=new TrapData[dbLen];



			int itemLen=bcnv.ToInt16();

			for(int dbI=0; dbI<dbLen; dbI++)
			{
				db[dbI].Name=(TextD)(bcnv.ToInt32());
				db[dbI].Icon=(IconSymbolCut)(bcnv.ToInt32());
				db[dbI].Func=new Function[itemLen];
				for(int itemI=0; itemI<itemLen; itemI++)
				{
					// Func[itemI] is an array element, so its properties can be set in place
					// without first building a local Function.
					db[dbI].Func[itemI].Type=(FunctionType)(bcnv.ToInt32());
					db[dbI].Func[itemI].Param=bcnv.ToInt16();
				}
				db[dbI].Script=(ResourceID)(bcnv.ToInt32());
				db[dbI].Times=bcnv.ToInt8();
				db[dbI].Probability=bcnv.ToInt8();
			}

			return db;


		}

		/// <summary>
		/// One typed effect with a short parameter, exposed through IFunction.
		/// </summary>
		public struct Function : IFunction
		{
			public FunctionType Type { get; set; }
			public short Param { get; set; }
		}
	}
	public struct ChapmanData
	{


		public CatalogData[] Catalog { get; set; }

		/// <summary>
		/// Each record is a fixed-length catalog: one shared Int16 entry count, and per entry an
		/// Int32 item type plus an Int16 ID. With five entries a record takes 5*6 = 30 bytes.
		/// </summary>
		public static ChapmanData[] CreateDB(rDataBuffer data)
		{

				
			rBytesConverter bcnv=new rBytesConverter(data);
			bcnv.Seek(4);
			int dbLen=bcnv.ToInt32();

			ChapmanData[] db=new ChapmanData[dbLen];



			int itemLen=bcnv.ToInt16();

			for(int dbI=0; dbI<dbLen; dbI++)
			{
				db[dbI].Catalog=new CatalogData[itemLen];
				for(int itemI=0; itemI<itemLen; itemI++)
				{
					db[dbI].Catalog[itemI].Type=(ItemType)(bcnv.ToInt32());
					db[dbI].Catalog[itemI].ID=bcnv.ToInt16();
				}
			}


			return db;


		}

		public struct CatalogData
		{
			public ItemType Type { get; set; }
			public short ID { get; set; }
		}
	}
	public struct HungryEvent
	{
		/// <summary>
		/// Four hunger thresholds in descending Timing order (25, 10, 5, 0), each paired with the
		/// script resource for that step.
		/// </summary>
		public static readonly HungryEvent[] sData={
			new HungryEvent(){Timing=25, Script=ResourceID.hungry_001_dat},
			new HungryEvent(){Timing=10, Script=ResourceID.hungry_002_dat},
			new HungryEvent(){Timing=5, Script=ResourceID.hungry_003_dat},
			new HungryEvent(){Timing=0, Script=ResourceID.hungry_004_dat}
		};
				
		public sbyte Timing { get; set; }
		public ResourceID Script { get; set; }
	}
	public struct FloorData
	{

		public byte FloorMax { get; set; }
		public byte WidthMin { get; set; }
		public byte WidthMax { get; set; }
		public byte HeightMin { get; set; }
		public byte HeightMax { get; set; }
		public byte DivRowMin { get; set; }
		public byte DivRowMax { get; set; }
		public byte DivColumnMin { get; set; }
		public byte DivColumnMax { get; set; }
		public ushort MiddleRoom { get; set; }
		public ushort LargeRoom { get; set; }
		public ushort MonsterHouse { get; set; }
		public sbyte WaterBlockRate { get; set; }
		public sbyte WaterTileRate { get; set; }
		public sbyte PoleRate { get; set; }
		public byte EnemyInitMin { get; set; }
		public byte EnemyInitMax { get; set; }
		public byte EnemyAddTurn { get; set; }
		public byte[] SpreadItemType { get; set; }
		public sbyte SpreadIndex { get; set; }
		public ushort MoneyMin { get; set; }
		public ushort MoneyMax { get; set; }
		public ResourceID MapchipTexture { get; set; }
		public ResourceID BattlePanelTexture { get; set; }
		public BgmID Bgm{ get; set; }

		/// <summary>
		/// Each record is 38 bytes plus one byte per spread item type. That is nine UInt8 size and
		/// division bounds, three UInt16 room values, three Int8 rates, three UInt8 enemy values,
		/// the spread bytes, an Int8 spread index, two UInt16 money bounds and three Int32 IDs.
		/// With a shared length of 4, a record is 42 bytes.
		/// </summary>
		public static FloorData[] CreateDB(rDataBuffer data)
		{
			rBytesConverter bcnv=new rBytesConverter(data);
			bcnv.Seek(4);
			int dbLen=bcnv.ToInt32();

			FloorData[] db=new FloorData[dbLen];


			// The only shared length in this file, and it sizes SpreadItemType in every record.
			int itemLen=bcnv.ToInt16();

			for(int dbI=0; dbI<dbLen; dbI++)
			{
				db[dbI].FloorMax=bcnv.ToUInt8();
				db[dbI].WidthMin=bcnv.ToUInt8();
				db[dbI].WidthMax=bcnv.ToUInt8();
				db[dbI].HeightMin=bcnv.ToUInt8();
				db[dbI].HeightMax=bcnv.ToUInt8();
				db[dbI].DivRowMin=bcnv.ToUInt8();
				db[dbI].DivRowMax=bcnv.ToUInt8();
				db[dbI].DivColumnMin=bcnv.ToUInt8();
				db[dbI].DivColumnMax=bcnv.ToUInt8();
				db[dbI].MiddleRoom=bcnv.ToUInt16();
				db[dbI].LargeRoom=bcnv.ToUInt16();
				db[dbI].MonsterHouse=bcnv.ToUInt16();
				db[dbI].WaterBlockRate=bcnv.ToInt8();
				db[dbI].WaterTileRate=bcnv.ToInt8();
				db[dbI].PoleRate=bcnv.ToInt8();
				db[dbI].EnemyInitMin=bcnv.ToUInt8();
				db[dbI].EnemyInitMax=bcnv.ToUInt8();
				db[dbI].EnemyAddTurn=bcnv.ToUInt8();
				db[dbI].SpreadItemType=new byte[itemLen];
				for(int itemI=0; itemI<itemLen; itemI++)
				{
					db[dbI].SpreadItemType[itemI]=bcnv.ToUInt8();
				}
				db[dbI].SpreadIndex=bcnv.ToInt8();
				db[dbI].MoneyMin=bcnv.ToUInt16();
				db[dbI].MoneyMax=bcnv.ToUInt16();
				db[dbI].MapchipTexture=(ResourceID)(bcnv.ToInt32());
				db[dbI].BattlePanelTexture=(ResourceID)(bcnv.ToInt32());
				db[dbI].Bgm=(BgmID)(bcnv.ToInt32());
			}
			return db;
		}
	}
	public struct SpreadDataParam : ISpreadData
	{
		public byte Item { get; set; }
		public Detail[] Spread { get; set; }

		/// <summary>
		/// Two shared lengths follow the count, spread entries first and then parameters per entry,
		/// so swapping the reads would misparse the file. Each record is a UInt8 item followed by
		/// spreadLen entries, each a UInt8 odds plus itemLen UInt8 parameters. With 3 and 2 a
		/// record is 1 + 3*(1+2) = 10 bytes.
		/// </summary>
		public static SpreadDataParam[] CreateDB(rDataBuffer data)
		{
			rBytesConverter bcnv=new rBytesConverter(data);
			bcnv.Seek(4);
			int dbLen=bcnv.ToInt32();

			SpreadDataParam[] db=new SpreadDataParam[dbLen];


			int spreadLen=bcnv.ToInt16();
			int itemLen=bcnv.ToInt16();

			for(int dbI=0; dbI<dbLen; dbI++)
			{
				db[dbI].Item=bcnv.ToUInt8();
				db[dbI].Spread=new Detail[spreadLen];
				for(int spreadI=0; spreadI<spreadLen; spreadI++)
				{
					db[dbI].Spread[spreadI].Odds=bcnv.ToUInt8();
					db[dbI].Spread[spreadI].Parameters=new byte[itemLen];
					for(int itemI=0; itemI<itemLen; itemI++)
					{
						db[dbI].Spread[spreadI].Parameters[itemI]=bcnv.ToUInt8();
					}
				}
			}


			return db;

		}
		/// <summary>
		/// One spread entry: its odds byte and a parameter array whose length is shared across the
		/// whole file.
		/// </summary>
		public struct Detail
		{
			public byte Odds { get; set; }
			public byte[] Parameters { get; set; }
		}

		
	}
	public struct BattleCharaAnime
	{
		public ResourceID Texture { get; set; }
		public ResourceID WaitAnime { get; set; }
		public ResourceID AttackAnime { get; set; }
		public ResourceID ShootAnime { get; set; }
		public ResourceID DamageAnime{ get; set; }
		
		/// <summary>
		/// There is no shared length here; each record is five Int32 resource IDs, which is 20
		/// bytes.
		/// </summary>
		public static BattleCharaAnime[] CreateDB(rDataBuffer data)
		{
			rBytesConverter bcnv=new rBytesConverter(data);
			bcnv.Seek(4);
			int dbLen=bcnv.ToInt32();

            BattleCharaAnime[] db = new BattleCharaAnime[dbLen];

			for(int dbI=0; dbI<dbLen; dbI++)
			{
                db[dbI].Texture = (ResourceID)(bcnv.ToInt32());
                db[dbI].WaitAnime = (ResourceID)(bcnv.ToInt32());
                db[dbI].AttackAnime = (ResourceID)(bcnv.ToInt32());
                db[dbI].ShootAnime = (ResourceID)(bcnv.ToInt32());
                db[dbI].DamageAnime = (ResourceID)(bcnv.ToInt32());
			}
			return db;
		}
	}

    public struct NPCharacter
    {
        public struct ConditionData
        {
            public ScenarioFlagID Flag { get; set; }
            public FlagCheckType Compare { get; set; }
            public short Value { get; set; }
        }

        public CharacterID Character { get; set; }
        public ConditionData Condition { get; set; }
        public ResourceID Script { get; set; }
        public Direction Dir { get; set; }
        public AnimationID DefaultAnime { get; set; }


        /// <summary>
        /// Each record is 26 bytes: Int32 character, a 10-byte condition (Int32 flag, Int32
        /// comparison, Int16 value), then Int32 script, Int32 direction and Int32 default
        /// animation.
        /// </summary>
        public static NPCharacter[] CreateDB(rDataBuffer data)
        {
			rBytesConverter bcnv=new rBytesConverter(data);
			bcnv.Seek(4);
			int num=bcnv.ToInt32();

            NPCharacter[] db = new NPCharacter[num];

			for(int i=0; i<num; i++)
			{
                db[i].Character = (CharacterID)(bcnv.ToInt32());
                { //Condition
                    // The condition is built in a local and assigned as a whole. Condition is a
                    // property, so db[i].Condition returns a copy, and setting
                    // db[i].Condition.Flag directly would not compile.
                    ConditionData cond = new ConditionData();
                    cond.Flag = (ScenarioFlagID)(bcnv.ToInt32());
                    cond.Compare = (FlagCheckType)(bcnv.ToInt32());
                    cond.Value = bcnv.ToInt16();
                    db[i].Condition = cond;
                }
                db[i].Script = (ResourceID)(bcnv.ToInt32());
                db[i].Dir = (Direction)(bcnv.ToInt32());
                db[i].DefaultAnime = (AnimationID)(bcnv.ToInt32());
			}

			return db;

        }
    }

    public struct MapObjectData
    {
        public struct ConditionData
        {
            public ScenarioFlagID Flag { get; set; }
            public FlagCheckType Compare { get; set; }
            public short Value { get; set; }
        }

        public IconSymbolCut UI { get; set; }
        public ConditionData Condition { get; set; }
        public ResourceID Script { get; set; }


        /// <summary>
        /// Each record is an Int32 icon, the same 10-byte condition layout as NPCharacter, and an
        /// Int32 script: 18 bytes in all.
        /// </summary>
        public static MapObjectData[] CreateDB(rDataBuffer data)
        {
			rBytesConverter bcnv=new rBytesConverter(data);
			bcnv.Seek(4);
			int num=bcnv.ToInt32();

            MapObjectData[] db = new MapObjectData[num];

			for(int i=0; i<num; i++)
			{
                db[i].UI = (IconSymbolCut)(bcnv.ToInt32());
                { //Condition
                    // Filled in a local and assigned once, for the same reason as in NPCharacter:
                    // the Condition property returns a copy.
                    ConditionData cond = new ConditionData();
                    cond.Flag = (ScenarioFlagID)(bcnv.ToInt32());
                    cond.Compare = (FlagCheckType)(bcnv.ToInt32());
                    cond.Value = bcnv.ToInt16();
                    db[i].Condition = cond;
                }
                db[i].Script = (ResourceID)(bcnv.ToInt32());
			}


			return db;

        }
    }

    public struct BustupData
    {
        public ResourceID[] Texture { get; set; }

        /// <summary>
        /// One shared Int16 length gives the number of textures per record, so each record is spLen
        /// Int32 IDs. With a length of 4 that is 16 bytes.
        /// </summary>
        public static BustupData[] CreateDB(rDataBuffer data)
        {
			rBytesConverter bcnv=new rBytesConverter(data);
			bcnv.Seek(4);
			int num=bcnv.ToInt32();

            BustupData[] db = new BustupData[num];

            int spLen = bcnv.ToInt16();

			for(int i=0; i<num; i++)
			{
                db[i].Texture = new ResourceID[spLen];
                for (int sp = 0; sp < spLen; sp++)
                {
                    db[i].Texture[sp] = (ResourceID)bcnv.ToInt32();
                }
			}


			return db;

        }
    }

    public struct CostumeData
    {
        public ResourceID Bustup { get; set; }
        public ResourceID FieldTexture { get; set; }
        public ResourceID BattleTexture { get; set; }

        /// <summary>
        /// There is no shared length; each record is three Int32 resource IDs, which is 12 bytes.
        /// </summary>
        public static CostumeData[] CreateDB(rDataBuffer data)
        {
            rBytesConverter bcnv = new rBytesConverter(data);
            bcnv.Seek(4);
            int num = bcnv.ToInt32();

            CostumeData[] db = new CostumeData[num];

            for (int i = 0; i < num; i++)
            {
                db[i].Bustup = (ResourceID)bcnv.ToInt32();
                db[i].FieldTexture = (ResourceID)bcnv.ToInt32();
                db[i].BattleTexture = (ResourceID)bcnv.ToInt32();
            }

            return db;

        }
    }


}
