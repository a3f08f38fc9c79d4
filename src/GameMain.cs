/*
 * Runs the game as a single framework-driven instance. Initialize sets up graphics, cameras,
 * resources and core managers; LoadForGame and SetupForGame add the database, windows, sprites and
 * effects once each; Update and Render then drive every frame. Subsystems created late stay null
 * until then, so per-frame and shutdown code checks them. Save slots are numbered files that begin
 * with a fixed marker followed by data encrypted with the key derived in Initialize, and the
 * loaders also accept files without that marker. A main save can chain to a separate dungeon save
 * for the same slot.
 */
using System;
using System.Linq;
using System.Text;
using Alvanix;
using Alvanix.rLib;
using JaldaVel;
using JaldaVel.Data;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

namespace JaldaVel
{
	public class GameMain : rGameFramework
	{
		/// <summary>
		/// The slot number fills {0}, so slot 2 becomes Main2.sav; the Sub file holds the
		/// in-dungeon state for the same slot.
		/// </summary>
		const string GameSaveDataFile = "Main{0}.sav";
		const string BreakSaveDataFile = "Sub{0}.sav";
		const SceneID StartScene = SceneID.Title;

		public GameData GameData { get; private set; }
		public Database Database { get; private set; }
		public VirtualPad VirtualPad { get; private set; }
		public LogueFontManager DefaultFont { get { return TextManager.Font; } }
		public TextManager TextManager { get; private set; }
		public LogueScriptManager ScriptManager { get; private set; }
		public MessageWindow MessageWindow { get; private set; }
		public MenuWindow MenuWindow { get; private set; }
		public UIPannel UIPannel { get; private set; }
		public CutSprite IconSymbolSprite { get; private set; }
		public CutSprite UISprite { get { return UIPannel.UISprite; } }
		public SoundManager SoundManager { get; private set; }
		public EffectManager EffectManager { get; private set; }
		public CostumeManager CostumeManager { get; private set; }

		/// <summary>
		/// Creates the single instance lazily on first access; the constructor is private, so this
		/// property is the only way to get one.
		/// </summary>
		public static GameMain I
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameMain();
				}
				return _instance;
			}
		}
		public rFade DefaultFade { get; private set; }
		public rCamera DefaultCamera { get; private set; }
		public rCamera UICamera { get; private set; }
		public rActorManager ActorManager { get; private set; }
		public rRandom Random { get; private set; }
		public rResolutionFit ResolutionFit { get; private set; }

		private bool _isLoaded;

		/// <summary>
		/// Key for save encryption, computed in Initialize; it is null until then.
		/// </summary>
		public string PSD { get; private set; }
		/// <summary>
		/// Written in front of every saved file; the loaders compare a file's first bytes with it
		/// to decide whether to decrypt.
		/// </summary>
		const string ENCRYPT_HEADER = "$SLogue$";

		public LoguePurchase PurchaseManager { get; private set; }
		public LogueTwitter Twitter { get; private set; }
		public UIManager UIManager { get; private set; }
		public Dispatcher Dispatcher { get; private set; }

		private static GameMain _instance;

		/// <summary>
		/// Loads only the header part of a main save, without touching dungeon data. Returns null
		/// when the file does not load completely.
		/// </summary>
		public UserData LoadGameSaveDataHeader(int no)
		{
			byte[] loadBuffer = null;
			string save = string.Format(GameSaveDataFile, no);
			UserData data = null;
			rSaveLoad.LoadState loadResult = rSaveLoad.Load(save, ref loadBuffer, true);
			if (loadResult == rSaveLoad.LoadState.Complete)
			{
				byte[] headerBuffer = Encoding.UTF8.GetBytes(ENCRYPT_HEADER);
				bool encrypt = true;

				// Every marker byte must match; the &= keeps encrypt false once any byte differs,
				// so a file without the marker is passed on unchanged as plain data.
				for (int i = 0; i < headerBuffer.Length; ++i)
				{
					encrypt &= (headerBuffer[i] == loadBuffer[i]);
				}
				byte[] buffer = loadBuffer;
				if (encrypt)
				{
					// Decryption starts after the marker, at an offset equal to the marker's byte
					// length.
					buffer = rEncryption.Decrypt(loadBuffer, headerBuffer.Length, PSD);
				}
				data = GameData.LoadHeader(buffer);
			}
			return data;
		}

		public bool LoadGameSaveData(int no)
		{
			byte[] loadBuffer = null;
			string save = string.Format(GameSaveDataFile, no);
			bool load = false;
			rSaveLoad.LoadState loadResult = rSaveLoad.Load(save, ref loadBuffer, true);
			if (loadResult == rSaveLoad.LoadState.Complete)
			{
				byte[] headerBuffer = Encoding.UTF8.GetBytes(ENCRYPT_HEADER);
				bool encrypt = true;

				for(int i = 0; i < headerBuffer.Length; ++i)
				{
					encrypt &= (headerBuffer[i] == loadBuffer[i]);
				}
				byte[] buffer = loadBuffer;
				if (encrypt)
				{
					buffer = rEncryption.Decrypt(loadBuffer, headerBuffer.Length, PSD);
				}
				load = GameData.Load(buffer);
				// If the main save says a dungeon was in progress, the result also depends on the
				// Sub file for the same slot; a failure there makes the whole load return false.
				if (load && GameData.User.IsDungeonPlaying)
				{
					load = LoadDungeonSaveData(no);
				}
			}
			return load;
		}

		/// <summary>
		/// Writes the marker and then the encrypted GameData into one buffer. A null result from
		/// Store returns false without writing any file.
		/// </summary>
		public bool SaveGameSaveData(int no)
		{
			string save = string.Format(GameSaveDataFile, no);
			bool store = false;
			byte[] data = GameData.Store();
			if(data != null)
			{
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				byte[] encryptHeader = Encoding.UTF8.GetBytes(ENCRYPT_HEADER);
				stream.Write(encryptHeader, 0, encryptHeader.Length);

				byte[] encrypted = rEncryption.Encrypt(data, PSD);
				stream.Write(encrypted, 0, encrypted.Length);
				store = rSaveLoad.Save(save, stream.ToArray());
			}
			else
			{
				store = false;
			}
			return store;
		}

		public bool LoadDungeonSaveData(int no)
		{
			byte[] loadBuffer = null;
			string save = string.Format(BreakSaveDataFile, no);
			bool load = false;
			rSaveLoad.LoadState loadResult = rSaveLoad.Load(save, ref loadBuffer, true);
			if (loadResult == rSaveLoad.LoadState.Complete)
			{
				byte[] headerBuffer = Encoding.UTF8.GetBytes(ENCRYPT_HEADER);
				bool encrypt = true;

				for(int i = 0; i < headerBuffer.Length; ++i)
				{
					encrypt &= (headerBuffer[i] == loadBuffer[i]);
				}
				byte[] buffer = loadBuffer;
				if (encrypt)
				{
					buffer = rEncryption.Decrypt(loadBuffer, headerBuffer.Length, PSD);
				}
				load = GameData.LoadBreakData(buffer);
			}
			return load;
		}

		/// <summary>
		/// Writes the dungeon file first, and only if that succeeds it also rewrites the main save,
		/// so both files are stored together. A failure at either step returns false.
		/// </summary>
		public bool SaveDungeonSaveData(int no)
		{
			string save = string.Format(BreakSaveDataFile, no);
			bool store = false;
			byte[] data = GameData.StoreBreakData();
			if(data != null)
			{
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				byte[] encryptHeader = Encoding.UTF8.GetBytes(ENCRYPT_HEADER);
				stream.Write(encryptHeader, 0, encryptHeader.Length);

				byte[] encrypted = rEncryption.Encrypt(data, PSD);
				stream.Write(encrypted, 0, encrypted.Length);
				store = rSaveLoad.Save(save, stream.ToArray());
			}
			else
			{
				store = false;
			}
			if(store)
			{
				store = SaveGameSaveData(no);
			}
			return store;
		}

		public Language Language { get { return TextManager.Language; } }
		/// <summary>
		/// TextManager receives the requested language, but the UI string table only takes Japanese
		/// or English, so every other language shows English UI text.
		/// </summary>
		public void SetLanguage(Language lang)
		{
			TextManager.SetLanguage(lang);
			if(lang == Language.Japanese)
			{
				UIStringTable.UILanguage = Language.Japanese;
			}
			else
			{
				UIStringTable.UILanguage = Language.English;
			}
		}

		GameMain() : base()
		{
		}

		/// <summary>
		/// Builds everything that needs no loaded game data: the save key, graphics, cameras,
		/// resource factories and core managers. GameData is created before LogueTwitter because
		/// the latter takes its user data from GameData.User.
		/// </summary>
		protected override void Initialize()
		{
			// Derives PSD by XORing each byte of the first string with the key bytes read from the
			// end backwards (first byte with last key byte), then Base64-encoding the result,
			// which keeps the first string's byte length.
			byte[] data = Encoding.UTF8.GetBytes("koadfdjaldaVelll");
			byte[] key = Encoding.UTF8.GetBytes("家かぁ気埜背;kf駄々阿ｋ陀李っ家f観@蛾");
			for (int i = 0; i < data.Length; ++i)
			{
				data[i] = (byte)(data[i] ^ key[key.Length - 1 - i]);
			}
			PSD = Convert.ToBase64String(data);


			rGraphics.I.TargetScreenSize = new rVector2(960f, 544f);
			base.Initialize();

			rSimpleTask.CreateInstance();

			rGraphicsUtil2D.Initialize();

			rGraphics.I.AlphaBlend = false;

			rGraphics.I.SetClearColor(0, 0, 0, 0);

			ResolutionFit = new rResolutionFit();
			// Maps the fixed 960 by 544 design size onto the real screen size; both cameras get
			// the matching viewport so drawing can use design coordinates.
			ResolutionFit.Initialize(new rVector2(960f, 544f), rGraphics.I.ScreenSize);
			rSoundManager.CreateInstance();

			// Full-screen black fade registered on the root layer under 11; other root entries
			// here use 5, 10 and 12.
			DefaultFade = new rFade(0, 0, rGraphics.I.TargetScreenSize.x, rGraphics.I.TargetScreenSize.y, rColors.Black);
			DefaultFade.Depth = -80;
			RootLayer.Regist(DefaultFade, 11, "Fade");

			VirtualPad = new VirtualPad(Pad);

			rFont.Initialize();

			DefaultCamera = new rCamera();
			DefaultCamera.SetOrthographic(0, 960f, 544f, 0, 0, 32768);
			rGraphics.I.Camera = DefaultCamera;

			// Same projection as DefaultCamera; the two differ only in which draw calls Render
			// issues through them.
			UICamera = new rCamera();
			UICamera.SetOrthographic(0, 960f, 544f, 0, 0, 32768);

			ResolutionFit.SetViewport(DefaultCamera);
			ResolutionFit.SetViewport(UICamera);

			rFileManager.CreateInstance();
			rResourceManager.I.Initialize("Resources");
			rResourceFileManager.I.Initialize("Resources");
			rResourceManager.I.AddFactory<rShader>(ShaderFactory.I);
			rResourceManager.I.AddFactory<rTexture>(TextureFactory.I);
			rResourceManager.I.AddFactory<BaeData>(BaeDataFactory.I);
			GameData = new GameData();
			SoundManager = new SoundManager();
			TextManager = new TextManager();

			PurchaseManager = new LoguePurchase();
			PurchaseManager.Initialize();

			Twitter = new LogueTwitter(GameData.User.TwitterUserData);

			SceneManager.sceneFactory = new SceneFactory();

			UIManager = new UIManager();
			UIManager.IsEnable = false;

			Dispatcher = new Dispatcher();

		}

		/// <summary>
		/// True while any of the three components reports not ready. Database and EffectManager
		/// exist only after LoadForGame, so this must not be read before that.
		/// </summary>
		public bool IsLoading { get { return !Database.isReady || !TextManager.IsReady || !EffectManager.IsReady; } }

		/// <summary>
		/// Runs once thanks to _isLoaded, which is set first so that a repeated call does nothing.
		/// Reads the common archive, loads the database and applies the saved language option, then
		/// starts loading effect resources.
		/// </summary>
		public void LoadForGame()
		{
			if (!_isLoaded)
			{
				_isLoaded = true;
				rBindFile file = rResourceManager.I.Get<rBindFile>("Common.res", "Common");
				file.Decompress();
				file.ReadAll();
				Database = new Database();
				Database.Load();
				SetLanguage(GameData.Option.Language);

				EffectManager = new EffectManager();
				EffectManager.LoadResource();
			}
		}

		public void SetupForGame()
		{
			// Random doubles as the done flag: once it exists, the method returns at once. It
			// expects LoadForGame to have run, since EffectManager is used below.
			if (Random != null) return;

			Random = new rRandom();
			ActorManager = new rActorManager();

			ScriptManager = new LogueScriptManager();
			TextManager.CreateFont();

			MenuWindow = new MenuWindow();
			// MenuWindow and UIPannel are created before MessageWindow because the message window
			// is built with UIPannel.UISprite.
			UIPannel = new UIPannel();
			MenuWindow.Create();
			UIPannel.Create();

			UIPannel.UISprite.AlphaBlend = true;

			MessageWindow = new MessageWindow();
			MessageWindow.Create(UIPannel.UISprite);
			RootLayer.Regist(MessageWindow, 12, "MessageWindow");

			IconSymbolSprite = new CutSprite("IconSymbol");
			// The cut data and the texture feed both the icon sprite and the font's icon sprite;
			// the cut file is freed only after both have been built.
			rResourceFile texData = rResourceManager.I.Get<rResourceFile>((int)ResourceID.IconSymbol_cut, "Common", "Common");
			texData.ReadAllWait();
			rTexture tex = rResourceManager.I.Get<rTexture>((int)ResourceID.IconSymbol_tex, "Common", "Common");
			tex.SetFilter(rTextureFilterMode.Linear, rTextureFilterMode.Linear, rTextureFilterMode.Linear);
			IconSymbolSprite.Initialize(tex, texData.Buffer, false);
			IconSymbolSprite.Sprite.Camera = DefaultCamera;
			IconSymbolSprite.AlphaBlend = true;
			RootLayer.Regist(IconSymbolSprite, 5, "IconSprite");

			DefaultFont.CreateIconSprite(tex, texData.Buffer);
			rResourceManager.I.Free<rResourceFile>((int)ResourceID.IconSymbol_cut, "Common", "Common");

			RootLayer.Regist(DefaultFont, 10, "Font");
			// Maps each UI icon type's character to its icon index, so the font draws that icon
			// for that character.
			foreach (UIIconType type in UIIconType.sData)
			{
				DefaultFont.SetIconCharacter(type.IconCharacter, (int)type.Icon);
			}

			EffectManager.Initialize(GameMain.I.DefaultCamera);
			RootLayer.Regist(EffectManager, 5, "Effect");

			CostumeManager = new CostumeManager();
			CostumeManager.LoadResource();
			CostumeManager.Initialize();

			GameData.Format();
		}

		/// <summary>
		/// Members created in LoadForGame or SetupForGame may still be null, hence the ?. calls;
		/// TextManager, SoundManager and PurchaseManager come from Initialize. Game objects are
		/// disposed before the framework font, graphics, file and task systems, and base.Terminate
		/// runs last.
		/// </summary>
		protected override void Terminate()
		{
			TextManager.Dispose();
			DefaultFont?.Dispose();
			MessageWindow?.Dispose();
			MenuWindow?.Dispose();
			UIPannel?.Dispose();
			EffectManager?.Dispose();
			CostumeManager?.Dispose();
			SoundManager.Dispose();
			PurchaseManager.Dispose();

			rFont.Destroy();

			rGraphicsUtil2D.Dispose();

			rFileManager.DestroyInstance();
			rSimpleTask.DestroyInstance();
			rResourceManager.I.FreeGroup("Common");

			base.Terminate();
		}

		protected override bool IsReady()
		{
			return true;
		}

		protected override void Start()
		{
			base.Start();
			// Enters the title scene once the framework has started.
			SceneManager.JumpScene((int)StartScene);
		}

		/// <summary>
		/// Input, the Twitter client, UIManager and the Dispatcher run every frame. While the
		/// Twitter client is busy, scripts, scenes, actors, windows, effects, fade, sound and
		/// purchases all stay frozen. The null checks cover managers that exist only after
		/// SetupForGame.
		/// </summary>
		protected override void Update()
		{
			base.Update();

			VirtualPad.Update(DeltaTime);

			rTouchController.I.Update();

			Twitter.Update(DeltaTime);
			UIManager.Update(DeltaTime);
			if (!Twitter.IsBusy)
			{
				if (ScriptManager != null) ScriptManager.Update(DeltaTime);
				SceneManager.Update(DeltaTime);
				if (ActorManager != null) ActorManager.Update(DeltaTime);
				if (UIPannel != null) UIPannel.Update(DeltaTime);
				if (MenuWindow != null) MenuWindow.Update(DeltaTime);
				if (MessageWindow != null) MessageWindow.Update(DeltaTime);
				if (EffectManager != null) EffectManager.Update(DeltaTime);
				if (DefaultFont != null) DefaultFont.Update(DeltaTime);

				DefaultFade.Update(DeltaTime);
				SoundManager.Update(DeltaTime);

				PurchaseManager.Update(DeltaTime);
			}
			// Queued dispatcher work runs last, after all updates, even while the game logic is
			// frozen.
			Dispatcher.DoEvents();
		}

		/// <summary>
		/// Scripts, scenes and the root layer draw with DefaultCamera; after the switch, the
		/// framework's own render and UIManager draw with UICamera.
		/// </summary>
		protected override void Render()
		{
			rGraphics.I.Graphics.Clear();

			rGraphics.I.Camera = DefaultCamera;

			if (ScriptManager != null) ScriptManager.Render();
			SceneManager.Render();

			RootLayer.Render();

			rGraphics.I.Camera = UICamera;

			base.Render();

			UIManager.Render();
		}

		protected override void PostSwap()
		{
			base.PostSwap();
		}
	}
}
