/*
 * Builds the confirmation screen shown before a saved game is loaded: a yes/no branch menu, a
 * fixed question text, and a panel saying where the save stands. Create loads the dungeon database
 * synchronously, then reads the user's game data. It lists either the dungeon name and floor
 * number, or the town place and sub-place names. Create must run before Open, Close or the state
 * properties, because those read _branch without a null check, while Update and Render skip any
 * part that is null. Dispose releases all four members and is also called from the finalizer.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using rLib = Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// ロード画面
	/// </summary>
	public class LoadWindow
	{
		/// <summary>
		/// The yes/no choice, which IsOpen, IsSelected and SelectNo forward to.
		/// </summary>
		private BranchMenu							_branch		= null;
		private SimpleTextMenu						_question	= null;
		private SimpleTextMenu						_menu		= null;
		/// <summary>
		/// Used only to look up the saved dungeon's name text; it is unloaded in Dispose.
		/// </summary>
		private rLib.rDatabase<Data.DungeonData>	_dungeonDB	= null;
		
		/// <summary>
		/// 開閉状態
		/// </summary>
		public bool IsOpen
		{
			get{ return _branch.IsOpen; }
		}
		
		/// <summary>
		/// 選択状態
		/// </summary>
		public bool IsSelected
		{
			get{ return _branch.IsSelected; }
		}
		
		/// <summary>
		/// 選択番号
		/// </summary>
		public int SelectNo
		{
			get{ return _branch.SelectNo; }
		}
		
		/// <summary>
		/// 表示状態
		/// </summary>
		public bool IsVisible
		{
			get{ return _menu.IsVisible; }
			set{ _menu.IsVisible = value; }
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LoadWindow()
		{
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~LoadWindow()
		{
			this.Dispose();
		}
		
		/// <summary>
		/// 解放
		/// </summary>
		public void Dispose()
		{
			// Each member is set to null after release, so a second call, such as the finalizer
			// after an explicit Dispose, skips it.
			if( _menu != null )
			{
				_menu.Dispose();
				_menu = null;
			}
			if( _question != null )
			{
				_question.Dispose();
				_question = null;
			}
			if( _branch != null )
			{
				_branch.Dispose();
				_branch = null;
			}
			if( _dungeonDB != null )
			{
				_dungeonDB.UnloadData();
				_dungeonDB = null;
			}
		}
		
		/// <summary>
		/// 作成
		/// </summary>
		/// <returns>成否</returns>
		public bool Create()
		{
			_dungeonDB = new rLib.rDatabase<Data.DungeonData>( Data.DungeonData.CreateDB );
			// LoadDataSync finishes before returning, so GetData below can read the database at
			// once.
			_dungeonDB.LoadDataSync( rLib.rResourceManager.I.Get<rLib.rResourceFile>( "database/Dungeon.dat", "Dungeon" ) );
		// 表示
			_branch = new BranchMenu( GameMain.I.TextManager.GetText( Data.TextC.System_YesNo ),
				new rLib.rVector2( 300.0f, 100.0f ), rLib.rAnchor.At.TOP );
			_question = new SimpleTextMenu();
			_question.Initialize( 1, 1, new rLib.rRect( 180.0f, 40.0f ), rLib.rAnchor.At.MIDDLE,
				new Data.TextC[]{ Data.TextC.Title_LoadQuestion } );
			_question.Create();
			_question.IsSelectVisible = false;
			_question.IsFocus = false;
			List<string> msg = new List<string>();
			if( GameMain.I.GameData.User.IsDungeonPlaying )
			{// ダンジョン表示
				msg.Add( GameMain.I.TextManager.GetText( _dungeonDB.GetData(
					(int)GameMain.I.GameData.Dungeon.DungeonID ).Name ) );
				// One is added to the stored floor number before formatting, so a stored 0 is
				// shown as 1.
				msg.Add( " " + string.Format( GameMain.I.TextManager.GetText( Data.TextC.UI_FloorNumber ),
					GameMain.I.GameData.Dungeon.FloorNumber + 1 ) );
			}else
			{// 街中表示
				Data.PlaceID p = GameMain.I.GameData.User.Place;
				// The place's position among the values returned by Enum.GetValues is used as the
				// index into PlaceData.sData, so the two must be in the same order.
				int idx = Array.FindIndex( Enum.GetValues( typeof( Data.PlaceID ) ) as Data.PlaceID[], v => { return v == p; } );
				// A Place that is not a defined PlaceID gives -1, and no lines are added.
				if( 0 <= idx )
				{
					msg.Add( GameMain.I.TextManager.GetText( Data.PlaceData.sData[idx].PlaceName ) );
					msg.Add( GameMain.I.TextManager.GetText( Data.PlaceData.sData[idx].SubPlaceName ) );
				}
			}
			// With no lines, _menu stays null, and the null checks in Open, Close, Update and
			// Render skip it.
			if( 0 < msg.Count )
			{
				_menu = new SimpleTextMenu();
				_menu.Initialize( 1, msg.Count, new rLib.rRect( 236.0f, 320.0f ), rLib.rAnchor.At.MIDDLE, msg.ToArray() );
				_menu.Create();
				_menu.IsSelectVisible = false;
				_menu.IsFocus = false;
			}
			return true;
		}
		
		/// <summary>
		/// 開く
		/// </summary>
		/// <returns></returns>
		public bool Open()
		{
			bool isSuccess = true;
			// The branch opens at choice 0, and its outcome is not counted in isSuccess.
			_branch.Open( 0, false, true );
			if( _menu != null ) isSuccess &= _menu.Open();
			if( _question != null ) isSuccess &= _question.Open();
			return isSuccess;
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		/// <returns></returns>
		public bool Close()
		{
			bool isSuccess = true;
			_branch.Close();
			if( _menu != null ) isSuccess &= _menu.Close();
			if( _question != null ) isSuccess &= _question.Close();
			return isSuccess;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update( float dlt )
		{
			if( _menu != null ) _menu.Update( dlt );
			if( _question != null ) _question.Update( dlt );
			if( _branch != null ) _branch.Update( dlt );
		}
	
		/// <summary>
		/// 描画
		/// </summary>
		public void Render()
		{
			if( _menu != null ) _menu.Render();
			if( _question != null ) _question.Render();
			if( _branch != null ) _branch.Render();
		}
	}
}
