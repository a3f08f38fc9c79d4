/*
 * Runs the title scene as a state machine advanced by Update. The scene fades the logos, shows the
 * title with a pulsing touch prompt, then on input fades out, sets up the game and loads save slot
 * 0. With no save it jumps straight to the town pub. With a save it shows StatusWindow and
 * LoadWindow, first showing a notice if the save's Version is below 1. Confirming jumps to the
 * saved dungeon or town. If a dungeon run is in progress and not marked as broken, the scene warns
 * and asks whether to pay jewels to restart or give up the run, opening a purchase menu when
 * jewels are short. Render draws from the same state, and Load builds sprites and easings from the
 * packed resource file, skipping the logos when InitData.isReturn is set.
 */
using System;
using System.Collections.Generic;
using rLib = Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// タイトルシーン
	/// </summary>
	public class TitleScene: rLib.rIScene
	{
		/// <summary>
		/// Set by Load to Init or Title, advanced only by Update, and read by Render to choose what
		/// to draw.
		/// </summary>
		private State			_state			= State.Init;
	// リソース
		private	rLib.rResourceTag	_resTag		= new rLib.rResourceTag("Title");
		private rLib.rSprite		_logo1		= new rLib.rSprite(true);
		private rLib.rSprite		_logo2		= new rLib.rSprite(true);
		private rLib.rSprite		_title		= new rLib.rSprite(true);
		private rLib.rSprite		_copyright	= new rLib.rSprite(false);
		private rLib.rSprite		_touch		= new rLib.rSprite(true);
		private rLib.rSprite		_loadBG		= new rLib.rSprite(true);
	// イージング
		private rLib.rEasing		_logoEase	= new rLib.rEasing( rLib.EasingType.Cubic_InOut );
		/// <summary>
		/// 0 while the first logo sprite is shown, 1 for the second; it is reset in Load and
		/// selects the sprite in both Update and Render.
		/// </summary>
		private int					_logoSeq	= 0;
		private rLib.rEasing		_touchEase	= new rLib.rEasing( rLib.EasingType.Sin_InOut );
		private rLib.rEasing		_titleEase	= new rLib.rEasing( rLib.EasingType.Cubic_InOut );
	// サブシーン
		private bool				_isReturn	= false;
		private PlayerCharacter		_player		= null;
		private StatusWindow		_statusWindow;
		private LoadWindow			_loadWindow;
		private BranchMenu			_yesnoBranch;
		private AddonMenuWindow		_addonMenu;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TitleScene()
		{
		}
		
		/// <summary>
		/// デストラクタ
		/// </summary>
		~TitleScene()
		{
		}
		
		/// <summary>
		/// 更新
		/// </summary>
		/// <returns>成否</returns>
		public bool Update( float delta )
		{
			switch( _state )
			{
			case State.Init:
				// Restarts the logo easing from its beginning; with isReturn set, Load puts the
				// scene in Title, so this case is skipped.
				_logoEase.Start();
				_state = State.Logo;
				break;
			case State.Logo:
				_logoEase.Add( delta );
				if( _logoSeq == 0 )
				{
					// Load gave the logo easing segments of 1.5, 0.5 and 0.5, so it rises from 0
					// to 1, holds, then falls back to 0.
					_logo1.SetColor( new rLib.rVector4( 1.0f, 1.0f, 1.0f, _logoEase.Current ) );	// フェイドイン
					if( _logoEase.IsExecuting == false )										// フェイドイン終了
					{
						_logoSeq = 1;
						_logoEase.Start();
					}else if( (GameMain.I.VirtualPad.Trig.Or( VButton.Decide, VButton.Start )
						|| GameMain.I.Touch.IsTouchNow)
						&& _logoEase.Time < 2.0f )
					{
						// On input, the easing jumps to Time 2.0, the sum of the first two segment
						// lengths, so only the last segment, the fall to 0, remains.
						_logoEase.Time = 2.0f;
					}
				}else
				{
					_logo2.SetColor( new rLib.rVector4( 1.0f, 1.0f, 1.0f, _logoEase.Current ) );	// フェイドアウト
					if( _logoEase.IsExecuting == false )										// フェイドアウト終了
					{
						// Once the second logo finishes, the looping BGM and both title easings
						// start before the state changes to Title.
						GameMain.I.SoundManager.LoadAndPlay( Sound.BgmID.bgm_main, true );
						_titleEase.Start();
						_touchEase.Start();
						_state = State.Title;
					}else if( GameMain.I.VirtualPad.Trig.Or( VButton.Decide, VButton.Start )
						|| GameMain.I.Touch.IsTouchNow )
					{
						if( _logoEase.Time < 2.0f )
						{
							_logoEase.Time = 2.0f;
						}
					}
				}
				break;
			case State.Title:
				_titleEase.Add( delta );
				_title.SetColor( new rLib.rVector4( 1.0f, 1.0f, 1.0f, _titleEase.Current ) );
				_touchEase.Add( delta );
				_touch.SetColor( new rLib.rVector4( 1.0f, 1.0f, 1.0f, _touchEase.Current ) );
				// Any decide, start or touch input begins the fade out; WaitUntilReady then waits
				// for that fade.
				if( GameMain.I.VirtualPad.Trig.Or( VButton.Decide, VButton.Start )
					|| GameMain.I.Touch.IsTouchNow )
				{
					_state = State.WaitUntilReady;
					GameMain.I.DefaultFade.FadeOut( 0.5f );
					GameMain.I.SoundManager.LoadAndPlay( Sound.SeID.se20, false );
				}
				break;
			case State.WaitUntilReady:
				// Waits for both the loading started by LoadForGame in Load and the fade out to
				// finish.
				if( GameMain.I.IsLoading == false && GameMain.I.DefaultFade.IsBusy == false )
				{
					GameMain.I.SetupForGame();									// ゲーム用素材読み込み
					// A false result from slot 0 is treated as no save data.
					if( GameMain.I.LoadGameSaveData( 0 ) == false )
					{															// セーブデータがない
					// 酒場初期化
						TownScene.InitData init = new TownScene.InitData();
						init.isMap = true;
						init.place = Data.PlaceID.TownPub;
						GameMain.I.GameData.User.Place = init.place;
						GameMain.I.SceneManager.JumpScene( (int)SceneID.Town, init );
						// BackTitle has no case in Update or Render, so the scene stays idle until
						// the town scene takes over.
						_state = State.BackTitle;
					}else
					{															// セーブデータがある
						_player = new PlayerCharacter( GameMain.I.GameData.Player, null );
						GameMain.I.UIPannel.IsVisible = true;
						// Saves with Version below 1 get a one-time notice before the load screen.
						if( GameMain.I.GameData.Version < 1 )
						{// バージョンアップ時の告知
							GameMain.I.MessageWindow.Open( true );
							GameMain.I.MessageWindow.AddMessage( GameMain.I.TextManager.GetText( Data.TextC.System_Twitter_Info ),
								MessageWindow.SetType.PostPageWait );
							_state = State.Message;
						}else
						{
							_state = State.SelectDataPrev;
						}
						// Both save-data paths fade back in; Message and SelectData wait for this
						// fade to end.
						GameMain.I.DefaultFade.FadeIn( 0.5f );
					}
				}
				break;
			case State.Message:
				if( GameMain.I.DefaultFade.IsBusy == false &&
					GameMain.I.MessageWindow.IsBusy == false )
				{
					GameMain.I.MessageWindow.Close();
					_state = State.SelectDataPrev;
				}
				break;
			case State.SelectDataPrev:
				// Runs once: it builds both windows, then moves straight on to SelectData.
				_statusWindow = new StatusWindow( _player );
				_statusWindow.Create();
				_statusWindow.Open();
				_loadWindow = new LoadWindow();
				_loadWindow.Create();
				_loadWindow.Open();
				_state = State.SelectData;
				break;
			case State.SelectData:
				// Input is ignored while the fade is still running.
				if( GameMain.I.DefaultFade.IsBusy == false )
				{
					_statusWindow.Update( delta );
					_loadWindow.Update( delta );
					// Choice 0 continues the loaded game.
					if( _loadWindow.IsSelected && _loadWindow.SelectNo == 0 )
					{
						_state = State.Jump;
						GameMain.I.SoundManager.LoadAndPlay( Sound.Def.Decide, false );
					}
					// Choice 1, or the window being closed another way, returns to the title and
					// releases the windows and player. Pressing again rebuilds them through
					// WaitUntilReady.
					if( _loadWindow.IsOpen == false || (_loadWindow.IsSelected && _loadWindow.SelectNo == 1) )
					{
						if( _statusWindow != null ) _statusWindow.Dispose();
						_statusWindow = null;
						if( _loadWindow != null ) _loadWindow.Dispose();
						_loadWindow = null;
						if( _player != null ) _player.Dispose();
						_player = null;
						GameMain.I.UIPannel.IsVisible = false;
						_state = State.Title;
						GameMain.I.SoundManager.LoadAndPlay( Sound.Def.Cancel, false );
						GameMain.I.SoundManager.LoadAndPlay( Sound.BgmID.bgm_main, true );
					}
				}
				break;
			case State.Jump:
				if( _statusWindow != null ) _statusWindow.Dispose();
				if( _loadWindow != null ) _loadWindow.Dispose();
				// A dungeon run in progress that is not marked as broken cannot be resumed
				// directly; the player is warned and asked about a restart.
				if( GameMain.I.GameData.User.IsDungeonPlaying && !GameMain.I.GameData.User.IsDungeonBreak )
				{// ダンジョン中断仕掛かり時
					_state = State.Warning;
					GameMain.I.MessageWindow.Open( true );
					GameMain.I.MessageWindow.AddMessage( GameMain.I.TextManager.GetText( Data.TextC.System_ResetWarning ),
						MessageWindow.SetType.PostPageWait );
				}else
				{
					if( GameMain.I.GameData.User.IsDungeonPlaying )
					{// ダンジョン中
						DungeonScene.InitData init = new DungeonScene.InitData();
						init.dungeon = GameMain.I.GameData.Dungeon.DungeonID;
						init.isLoad = true;
						init.isReplay = false;
						GameMain.I.SceneManager.JumpScene( (int)SceneID.Dungeon, init );
					}else
					{// 街中
						TownScene.InitData init = new TownScene.InitData();
						init.isMap = true;
						init.place = GameMain.I.GameData.User.Place;
						// A stored place that is not a defined PlaceID falls back to TownMain.
						if( Array.Exists<Data.PlaceID>( Enum.GetValues( typeof( Data.PlaceID ) ) as Data.PlaceID[], v => { return v == init.place; } ) == false )
						{
							init.place = Data.PlaceID.TownMain;
						}
						GameMain.I.SceneManager.JumpScene( (int)SceneID.Town, init );
					}
					GameMain.I.DefaultFade.FadeOut( 0.5f );
				}
				break;
			case State.Warning:
				// After the warning is dismissed, the jewel count is shown so the player can weigh
				// the restart cost.
				if( GameMain.I.MessageWindow.IsBusy == false )
				{
				// ジュエル
					GameMain.I.UIPannel.IsStatusVisible = true;
					GameMain.I.UIPannel.SetJewel();
					GameMain.I.UIPannel.Jewel = GameMain.I.GameData.User.Jewel;
					AskRestart();
				}
				break;
			case State.RepairData:
				if( _yesnoBranch.IsSelected )
				{
					GameMain.I.MessageWindow.Close();
					GameMain.I.UIPannel.SetGold();
					GameMain.I.UIPannel.IsStatusVisible = false;
					if( _yesnoBranch.SelectNo == 0 )
					{// やり直す
						// The restart cost is taken from the user's jewels only when they hold at
						// least that many, so the count never drops below zero here.
						if( Data.DungeonData.ResetRestartNeedJewel <= GameMain.I.GameData.User.Jewel )
						{// 足りる
							GameMain.I.GameData.User.Jewel -= Data.DungeonData.ResetRestartNeedJewel;
							DungeonScene.InitData init = new DungeonScene.InitData();
							init.dungeon = GameMain.I.GameData.Dungeon.DungeonID;
							init.isLoad = true;
							init.isReplay = false;
							GameMain.I.SceneManager.JumpScene( (int)SceneID.Dungeon, init );
							GameMain.I.DefaultFade.FadeOut( 0.5f );
						}else
						{// 足りない
							// The purchase menu is registered with the actor manager and root
							// layer, because this scene's Render does not draw it.
							_addonMenu = new AddonMenuWindow( _player );
							_addonMenu.Create();
							_addonMenu.Open();
							GameMain.I.ActorManager.Regist( _addonMenu, 1 );
							GameMain.I.RootLayer.Regist( _addonMenu, 5, "Addon" );
							_state = State.PurchaseJewel;
						}
					}else
					{// ダンジョン中断
						// Giving up the run calls DeathReset(false) and returns to the user's
						// stored place in town.
						GameMain.I.GameData.DeathReset( false );
						TownScene.InitData init = new TownScene.InitData();
						init.isMap = true;
						init.place = GameMain.I.GameData.User.Place;
						GameMain.I.SceneManager.JumpScene( (int)SceneID.Town, init );
						GameMain.I.DefaultFade.FadeOut( 0.5f );
					}
					// The branch is released after either choice; AskRestart creates a new one
					// each time.
					_yesnoBranch.Close();
					_yesnoBranch.Dispose();
					_yesnoBranch = null;
				}
				break;
			case State.PurchaseJewel:
				// When the purchase menu closes, it is unregistered and released, and the question
				// is asked again; the jewel check repeats on the next choice.
				if( _addonMenu.IsOpen == false )
				{
					GameMain.I.ActorManager.Remove( _addonMenu );
					GameMain.I.RootLayer.Remove( _addonMenu );
					_addonMenu.Dispose();
					_addonMenu = null;
					AskRestart();
				}
				break;
			default:
				break;
			}
			return true;
		}
		
		/// <summary>
		/// 描画
		/// </summary>
		/// <returns>成否</returns>
		public bool Render()
		{
			rLib.rGraphics.I.Camera = GameMain.I.UICamera;
			// Pushed here and popped before returning, so the blend and depth settings below do
			// not leak into later rendering.
			rLib.rGraphics.I.PushRenderState();
			switch( _state )
			{
			case State.Logo:
				rLib.rGraphics.I.AlphaBlend = true;
				if( _logoSeq == 0 )
				{
					_logo1.Render();
				}else
				{
					_logo2.Render();
				}
				break;
			case State.Title:
			// The title stays on screen during the fade out in WaitUntilReady.
			case State.WaitUntilReady:
				rLib.rGraphics.I.AlphaBlend = true;
				rLib.rGraphics.I.DepthTest = false;
				_title.Render();
				_touch.Render();
				_copyright.Render();
				break;
			case State.SelectDataPrev:
			// Before the windows exist, or while the notice is open, only the background is drawn.
			case State.Message:
				rLib.rGraphics.I.AlphaBlend = true;
				_loadBG.Render();
				break;
			case State.SelectData:
			case State.Jump:
			case State.Warning:
			case State.RepairData:
			case State.PurchaseJewel:
				rLib.rGraphics.I.AlphaBlend = true;
				_loadBG.Render();
				_statusWindow.Render();
				_loadWindow.Render();
				break;
			default:
				break;
			}
			rLib.rGraphics.I.PopRenderState();
			return true;
		}
		
		/// <summary>
		/// ロード
		/// </summary>
		/// <returns>成否</returns>
		public bool Load( object data )
		{
			rLib.rGraphics.I.SetClearColor( 1.0f, 1.0f, 1.0f, 0.0f );
			// Null or any other object counts as a first start.
			InitData init = data as InitData;
			if( init != null )
			{
				_isReturn = init.isReturn;
			}else
			{
				_isReturn = false;
			}
		// リソース読み込み
			rLib.rBindFile bind	= _resTag.Get<rLib.rBindFile>( "Title.res" );
			// Waits until every file in the bind file is read, so GetFile below can use its bytes.
			bind.ReadAllWait();
			int cnt	= 0;
			rLib.rTexture tex;
		// 著作権サプライト
			tex = new rLib.rTexture( bind.GetFile( cnt++ ).bytes, false );
			_copyright.SetRectVertex( rLib.rAnchor.At.TOP, false );
			_copyright.SetTexture( tex, true );
			_copyright.Shader = rLib.rGraphics.I.SpriteShader;
			_copyright.Matrix.M41 = 480.0f;
			_copyright.Matrix.M42 = 500.0f;
		// タッチサプライト
			tex = new rLib.rTexture( bind.GetFile( cnt++ ).bytes, false );
			_touch.SetRectVertex( rLib.rAnchor.At.TOP, false );
			_touch.SetTexture( tex, true );
			_touch.Shader = rLib.rGraphics.I.SpriteColorShader;
			_touch.Matrix.M41 = 480.0f;
			_touch.Matrix.M42 = 400.0f;
		// タイトル
			cnt++;
			tex = new rLib.rTexture( bind.GetFile( cnt++ ).bytes, false );
			_title.SetRectVertex( rLib.rAnchor.At.TOP, false );
			_title.SetTexture( tex, true );
			_title.Shader = rLib.rGraphics.I.SpriteColorShader;
			_title.Matrix.M41 = 480.0f;
			_title.Matrix.M42 = 0.0f;
			_title.SetColor( rLib.rColors.Transparent );
		// ロード画面
			cnt = 4;
			tex = new rLib.rTexture( bind.GetFile( cnt++ ).bytes, false );
			_loadBG.SetRectVertex( rLib.rAnchor.At.TOP, false );
			_loadBG.SetTexture( tex, true );
			_loadBG.Shader = rLib.rGraphics.I.SpriteShader;
			_loadBG.Matrix.M41 = 480.0f;
			_loadBG.Matrix.M43 = -120.0f;
		// ロゴ
			if( _isReturn == false )
			{
				tex = new rLib.rTexture( bind.GetFile( cnt++ ).bytes, false );
				_logo1.SetRectVertex( rLib.rAnchor.At.TOP, false );
				_logo1.SetTexture( tex, true );
				_logo1.Shader = rLib.rGraphics.I.SpriteColorShader;
				_logo1.Matrix.M41 = 480.0f;
				_logo1.Matrix.M42 = 0.0f;
				_logo1.SetColor( new rLib.rVector4( 1.0f, 1.0f, 1.0f, 0.0f ) );
				tex = new rLib.rTexture( bind.GetFile( cnt++ ).bytes, false );
				_logo2.SetRectVertex( rLib.rAnchor.At.TOP, false );
				_logo2.SetTexture( tex, true );
				_logo2.Shader = rLib.rGraphics.I.SpriteColorShader;
				_logo2.Matrix.M41 = 480.0f;
				_logo2.Matrix.M42 = 0.0f;
				_logo2.SetColor( new rLib.rVector4( 1.0f, 1.0f, 1.0f, 0.0f ) );
			}
		// イージング
			rLib.rEasing ease;
			if( _isReturn == false )
			{
				_logoEase.Set( 1.5f, 0.0f, 1.0f );
				ease = new rLib.rEasing( rLib.EasingType.Quad_In );
				ease.Set( 0.5f, 1.0f, 1.0f );
				_logoEase.AddEasing( ease );
				ease = new rLib.rEasing( rLib.EasingType.Quad_In );
				ease.Set( 0.5f, 1.0f, 0.0f );
				_logoEase.AddEasing( ease );
				_logoEase.Start();
			}
			_titleEase.Set( 1.0f, 0.0f, 1.0f );
			// The touch prompt goes from 1 to 0, then a second segment goes back from 0 to 1.
			_touchEase.Set( 1.0f, 1.0f, 0.0f, -1 );
			ease = new rLib.rEasing( _touchEase.Type );
			ease.Set( 1.0f, 0.0f, 1.0f );
			_touchEase.AddEasing( ease );
		// その他
			_logoSeq = 0;
			// The textures have already been created from the file bytes, so the resource tag is
			// released here.
			_resTag.Free();
			if( _isReturn == true )
			{// 戻ってきたとき
				_state = State.Title;
				GameMain.I.SoundManager.LoadAndPlay( Sound.BgmID.bgm_main, true );
			}else
			{// ゲーム最初
				_state = State.Init;
			}
			// Starts the game loading that WaitUntilReady checks through IsLoading.
			GameMain.I.LoadForGame();
			// A zero duration makes the scene visible at once.
			GameMain.I.DefaultFade.FadeIn( 0.0f );
			return true;
		}
		
		/// <summary>
		/// アンロード
		/// </summary>
		/// <returns>成否</returns>
		public bool Unload()
		{
			_copyright.Dispose();
			_touch.Dispose();
			_title.Dispose();
			_loadBG.Dispose();
			// The logo sprites are released even on a return visit, when Load never gave them
			// textures.
			_logo1.Dispose();
			_logo2.Dispose();
			if( _statusWindow != null ) _statusWindow.Dispose();
			if( _loadWindow != null ) _loadWindow.Dispose();
			if( _addonMenu != null ) _addonMenu.Dispose();
		// その他
			rLib.rGraphics.I.SetClearColor( 0.0f, 0.0f, 0.0f, 0.0f );
			return true;
		}
		
		/// <summary>
		/// 一時停止通達
		/// </summary>
		/// <returns>成否</returns>
		public bool Puase()
		{
			// Pausing and resuming need no handling in this scene.
			return true;
		}
		
		/// <summary>
		/// 再起動通達
		/// </summary>
		/// <returns>成否</returns>
		public bool Restart()
		{
			return true;
		}
		
		/// <summary>
		/// バックアップ作成
		/// </summary>
		/// <returns>バックアップデータ(nullで無し)</returns>
		public object Backup()
		{
			// Returns null, so no backup data is kept for this scene.
			return null;
		}
		
		/// <summary>
		/// ダンジョンリスタート
		/// </summary>
		private void AskRestart()
		{
			// The window is cleared so the prompt replaces any earlier text when the question is
			// asked again after a purchase.
			GameMain.I.MessageWindow.Open( true );
			GameMain.I.MessageWindow.Clear();
			GameMain.I.MessageWindow.AddMessage( GameMain.I.TextManager.GetText( Data.TextC.System_ResetRestart ),
				MessageWindow.SetType.AsIs );
			_yesnoBranch = new BranchMenu( GameMain.I.TextManager.GetText( Data.TextC.System_YesNo ) );
			_yesnoBranch.OpenNoCursor( true, false );
			_state = State.RepairData;
		}
		
		/// <summary>
		/// 初期化データ
		/// </summary>
		public class InitData
		{
			/// <summary>
			/// Set by the caller when coming back from another scene; it skips the logos and starts
			/// at the title.
			/// </summary>
			public bool isReturn;
		}
		
		/// <summary>
		/// シーンの流れ
		/// </summary>
		private enum State
		{
			Init,
			Logo,
			Title,
			WaitUntilReady,
			SelectDataPrev,
			SelectData,
			Jump,
			Warning,
			RepairData,
			PurchaseJewel,
			/// <summary>
			/// No Update or Render case handles this state; the scene waits there for the scene
			/// jump.
			/// </summary>
			BackTitle,
			Message,
		}
	}
}
