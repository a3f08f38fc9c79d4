/*
 * Builds the small action menu that pops up for one item on the warehouse screen and turns the
 * player's pick into an Action value. The abstract base owns a one-column SimpleTextMenu built by
 * Create(string[]), passes Open, Close, Update and Render on to it, and calls SelectOperate with
 * the picked row in any Update where the menu reports a selection. The derived class fills three
 * rows from text codes, with a first row that depends on which side the item comes from, and maps
 * the picked row back through the same code array. Create must run before Open or SetUsable touch
 * the menu.
 */
using System;

using JaldaVel.Data;
using Alvanix.rLib;

namespace JaldaVel
{	
	/// <summary>
	/// アイテム選択画面の基底
	/// </summary>
	public abstract class ItemOperateMenuWindowBase : IMenuWindow
	{
		protected static readonly rRect USE_MENU_ITEM_RECT 	= new rRect(656, 100, -1, -1);
		protected static readonly rRect ITEM_MENU_ITEM_RECT 	= new rRect(256, 120, 400, 30);
		
		#region 必要な変数
		
		// アイテムリストメニュー
		protected SimpleTextMenu 	_menu;						
		
		// アイテムアイコンを表示するウィンドウ
		public IVisibleMenuWindow 	ItemMenu { get; set; }

		
		public IItem			 	Item { get; set; }				// 扱うアイテムを指定します
		public CharacterBase 		Character { get; protected set; }	// 扱うキャラクタを指定します
		
		public bool IsOpen { get { return _menu.IsOpen; } }	// 開いているかどうかの判定を外部から取る用
		public bool IsVisible {
			get {
				return _menu.IsVisible;
			}
			set {
				_menu.IsVisible = value;
			}
		}	// 表示されているかどうか
		public bool IsSelected { get; protected set; }	// 選択されたかどうか
		/// <summary>
		/// A cancel is read only as the menu no longer being open, so a menu shut by Close also
		/// counts as canceled.
		/// </summary>
		public bool IsCanceled { get { return !_menu.IsOpen; } }			// キャンセルされたかどうか
		
		#endregion
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ItemOperateMenuWindowBase(CharacterBase chara)
		{
			Character = chara;
		}
		
		/// <summary>
		/// デストラクタ
		/// </summary>
		~ItemOperateMenuWindowBase()
		{
			// The finalizer reuses Dispose; the null check there keeps a second call from
			// disposing the menu twice.
			Dispose();
		}
		
		/// <summary>
		/// 開放
		/// </summary>
		public virtual void Dispose()
		{
			if(_menu != null) {
				_menu.Dispose();
				_menu = null;
			}
			
			Item = null;
			Character = null;
		}
		
		/// <summary>
		/// 生成
		/// </summary>
		public abstract bool Create();
		
		/// <summary>
		/// 開く
		/// </summary>
		public bool Open()			
		{
			// Clears the previous pick before reopening so the owner does not act on it again.
			IsSelected = false;
			return _menu.Open();
		}
		
		/// <summary>
		/// 閉じる
		/// </summary>
		public bool Close() { 
			if(ItemMenu != null) {
				// Makes the item icon window visible again before this menu closes.
				ItemMenu.IsVisible 	= true;
			}
			return _menu.Close();
		}

		/// <summary>
		/// 使用可能不可能を設定します
		/// </summary>
		public void SetUsable(int no, bool flag) { 
			_menu.SetUsable(no, flag); 
		}
		
		/// <summary>
		/// 使用可能不可能取得
		/// </summary>
		public bool GetUsable(int idx) { return _menu.GetUsable(idx); }
		
		/// <summary>
		/// 更新
		/// </summary>
		public virtual void Update(float dlt)
		{
			if(_menu == null) {
				return;
			}
						
			_menu.Update(dlt);
			
			// SelectOperate runs only in frames where the menu reports a selection, and gets the
			// picked row from SelectNo.
			if(_menu.IsSelected) {
				SelectOperate(_menu.SelectNo);
			}
		}
		
		/// <summary>
		/// 操作メニューの選択時
		/// </summary>
		protected abstract void SelectOperate(int no);
		
		/// <summary>
		/// 表示
		/// </summary>
		public virtual void Render()
		{
			if(_menu == null) {
				return;	
			}
			_menu.Render();
		}
		
		/// <summary>
		/// 操作パネルのセット
		/// </summary>
		protected bool Create(string[] texts)
		{
			_menu = new SimpleTextMenu();
			// One column with one row per text, anchored at its left-top corner to
			// USE_MENU_ITEM_RECT.
			_menu.Initialize(1, texts.Length, USE_MENU_ITEM_RECT, rAnchor.At.LeftTop, texts);
			_menu.Create();
			
			return true;
		}
		
	}
	
	
	// アイテム操作パネル ( 倉庫 )
	public class ItemWarehouseOperateMenuWindow : ItemOperateMenuWindowBase
	{
		/// <summary>
		/// These values are not row positions: SelectOperate maps rows to actions through _texts,
		/// and the owning window disables rows by position (0 for the move row, 2 for exchange).
		/// </summary>
		public enum Action : int
		{
			TakeOut = 0,
			TakeIn,
			Discard,
			Exchange,
		}
		
		public Action SelectedAction { get; protected set; }		// 選択したアクション
		
		
		// テキストコード
		private TextEC[] 	_texts;
		
		// 倉庫かどうか
		private bool		_isWarehouse;
		
		public int			_pluralNum { get; set; }
				
		/// <summary>
		/// Turning focus off also resets the menu and clears IsSelected, so when focus returns the
		/// owner waits for a new pick instead of seeing the old one.
		/// </summary>
		public bool IsFocus { set
			{
				_menu.IsFocus = value;
				if(value == false) {
					_menu.Reset();
					IsSelected = false;
				}
			}
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ItemWarehouseOperateMenuWindow(CharacterBase chara, bool fromWarehouse) : base(chara)
		{
			_isWarehouse		= fromWarehouse;
		}
		
		/// <summary>
		/// デストラクタ
		/// </summary>
		~ItemWarehouseOperateMenuWindow()
		{
			Dispose();
		}
		
		/// <summary>
		/// 開放
		/// </summary>
		public override void Dispose()
		{			
			base.Dispose();
			Item = null;
			_texts = null;
			if(_menu != null) {
				_menu.Dispose();
				_menu = null;	
			}
		}
		
		/// <summary>
		/// 生成
		/// </summary>
		public override bool Create()
		{	
			//テキスト代入
			_menu = new SimpleTextMenu();
			// In both layouts row 0 moves the item (take out from the warehouse, or take in from
			// the character), row 1 discards and row 2 exchanges.
			if(_isWarehouse) {
				_texts = new TextEC[] {
					TextEC.WarehouseOperate_TakeOut, 
					TextEC.WarehouseOperate_Discard,
					TextEC.WarehouseOperate_Exchange
				};	
			}
			else {
				_texts = new TextEC[] {
					TextEC.WarehouseOperate_TakeIn, 
					TextEC.WarehouseOperate_Discard,
					TextEC.WarehouseOperate_Exchange
				};	
				
			}
			string[] textStr = new string[_texts.Length];
			for(int i = 0; i < textStr.Length; i++) {
				// Display strings come from the TextManager in the same order as _texts, which
				// SelectOperate relies on to map rows back to codes.
				textStr[i] = GameMain.I.TextManager.GetText(_texts[i]);
			}
			
			Create(textStr);
			
			textStr = null;
			
			return true;
		}
		
		/// <summary>
		/// 更新
		/// </summary>
		public override void Update(float dlt)
		{
			base.Update(dlt);
			
			//選ばれたら移動
			if(_menu.IsSelected) {
				return;
			}
			
			//キャンセル
			if (_menu.IsOpen == false) {		//閉められたから終了
				return;
			}
		}
		
		/// <summary>
		/// 表示
		/// </summary>
		public override void Render()
		{
			if(_menu == null) {
				return;	
			}
			_menu.Render();
		}
		
		protected override void SelectOperate(int no)
		{
			if(_menu.IsSelected) {		  //選ばれた
				// Looking up the code by row keeps the mapping right for either row layout; a code
				// not handled below leaves IsSelected false.
				TextEC textCode = _texts[no];
				
				switch(textCode) {
					case TextEC.WarehouseOperate_TakeIn:
						SelectedAction = Action.TakeIn;
						IsSelected 				= true;
						break;
						
					case TextEC.WarehouseOperate_TakeOut:
						SelectedAction = Action.TakeOut;
						IsSelected 				= true;
						break;
					
					case TextEC.WarehouseOperate_Exchange:
						SelectedAction = Action.Exchange;
						IsSelected 				= true;
						break;
						
					case TextEC.WarehouseOperate_Discard:
						SelectedAction = Action.Discard;
						IsSelected 				= true;
						break;
						
					default:
						break;
				}
			}
		}
		
	}
}
