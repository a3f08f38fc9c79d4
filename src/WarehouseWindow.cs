/*
 * Runs the screen that moves items between a character and the town storage, showing either the
 * character's items or the stored items depending on ItemSource. Update drives a three-state
 * machine: List browses and marks rows, Operate shows an ItemWarehouseOperateMenuWindow for take
 * out, take in, discard or exchange, and Exchange lists the other side's items to swap with. The
 * chosen row index, the mark array and its counters are shared across these states and rebuilt by
 * ReSetPuralSelect whenever list indices may have shifted. ItemSource should be set before Create,
 * which builds the list, and Create must run before Open.
 */
namespace JaldaVel
{
	using System;
	using System.Collections.Generic;
	using Alvanix.rLib;
	using JaldaVel.Data;
	using JaldaVel.Sound;
	
	/// <summary>
	/// 倉庫、幻影館ウィンドウ
	/// </summary>
	public class WarehouseWindow : IMenuWindow
	{
		/// <summary>
		/// Used for both the item list and the exchange list, each showing seven rows per page.
		/// </summary>
		protected static readonly rRect ITEM_MENU_ITEM_RECT = new rRect(230, 100, 400, 30);
		protected static readonly rRect EXPLAIN_RECT = new rRect(180, 410, 600.0f, 120);

		#region enum
		
		// 中身
		public enum Source : int
		{
			Player,		//プレイヤー
			Warehouse,	//倉庫、幻影館
		}
		
		// ステート
		private enum State : int
		{
			List,		//リスト選択中
			Operate,	//操作パネル選択中
			Exchange,	//交換選択中
		}
		
		#endregion
		
		#region 必要な変数類
		
		//Source型変数
		public Source ItemSource { get; set; }
		
		//どっち表示してるか
		public bool IsOpen { get; protected set; }
		/// <summary>
		/// Set true after a move or discard that leaves the list non-empty; within this class only
		/// Create clears it.
		/// </summary>
		public bool UpDateNum { get; set; }
		
		//入力一時バッファ
		private int		_itemNo;
		/// <summary>
		/// Cursor row whose explanation is currently shown; -1 forces the next Update to refresh
		/// the explanation.
		/// </summary>
		private int		_selBuf;
		
		//アイテムリストメニュー	
		private SimpleTextMenu		_itemListMenu;
		
		//解説ウィンドウメニュー
		private SimpleTextMenu		_explainWindow;
		
		//使用するか捨てるか
		private ItemWarehouseOperateMenuWindow		_operateMenu;
		
		//交換アイテムメニュー
		private SimpleTextMenu		_exchangeItemMenu;
		
		//複数数えの変数
		private bool[]				_pluralSelect;
		/// <summary>
		/// _pluralNum counts marked rows, _pluralSelMax caps it at the free room on the destination
		/// side, and _pluralCheckNum is the length of _pluralSelect, i.e. the row count at the last
		/// reset.
		/// </summary>
		private int					_pluralNum;
		private int					_pluralSelMax;
		private int					_pluralCheckNum;
		
		//現在の状態
		private State 				_state;
		
		//扱う対象
		private CharacterBase		_owner;
		
		#endregion
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WarehouseWindow(CharacterBase owner)
		{
			_owner				= owner;
		}
		
		/// <summary>
		/// デストラクタ
		/// </summary>
		~WarehouseWindow()
		{
			// The finalizer reuses Dispose; every member is nulled after disposal, so repeated
			// calls do nothing more.
			Dispose();
		}
		
		/// <summary>
		/// 開放
		/// </summary>
		public void Dispose()
		{
			if(_itemListMenu != null)	
			{
				_itemListMenu.Dispose();
				_itemListMenu = null;
			}
			if(_operateMenu != null)	
			{
				_operateMenu.Dispose();
				_operateMenu = null;
			}
			if(_explainWindow != null)	
			{
				_explainWindow.Dispose();
				_explainWindow = null;
			}
			
			if(_exchangeItemMenu != null)	
			{
				_exchangeItemMenu.Dispose();
				_exchangeItemMenu = null;
			}
			
			_pluralSelect	= null;
		}
		
		/// <summary>
		/// 生成
		/// </summary>
		public bool Create()			
		{
			// WarehouseMenu creates this window again on every pick: free the old lists first.
			Dispose();
			// Create may run again on the same object, so Dispose first releases the previous
			// menus before the list is rebuilt.
			SetList(false);
			// 解説ウィンドウの初期化
			_explainWindow = new SimpleTextMenu();
			_explainWindow.Initialize(1, 1, EXPLAIN_RECT, rAnchor.At.LeftTop, new string[]{" "});
			_explainWindow.Create();			

			// 説明ウィンドウ
			_explainWindow.IsFocus 			= false;
			_explainWindow.IsSelectVisible 	= false;

			UpDateNum 						= false;
			// -1 guarantees the first List-state Update refreshes the explanation for the cursor
			// row.
			_selBuf 						= -1;

			//複数選択の初期化
			ReSetPuralSelect();			
			
			return true;
		}
		
		/// <summary>
		/// 開く
		/// </summary>
		public bool Open()			
		{
			if(IsOpen) {
				return true;
			}
			IsOpen = true;
			_itemListMenu.Open(-1);
			_explainWindow.Open();
			// Fills the explanation window for the list's current cursor row right away.
			SetItemExplain(false);
			return true;
		}
		
		/// <summary>
		/// 閉じる
		/// </summary>
		public bool Close()			
		{
			if(!IsOpen) {
				return true;
			}
			IsOpen = false;
			_itemListMenu.Close();
			_explainWindow.Close();
			return true;
		}
		
		/// <summary>
		/// アップデート
		/// </summary>
		/// <param name="dlt"></param>
		public void Update(float dlt)
		{
			if(!IsOpen) {
				return;
			}
			// The list menu is updated in every state, not only in List.
			_itemListMenu.Update(dlt);
			switch(_state) {
				case State.List:		//選択中
					// 初回
					if(_selBuf != _itemListMenu.CursorNo) {
						_selBuf = _itemListMenu.CursorNo;
						SetItemExplain(false);
					}
	
					if(_itemListMenu.IsSelected) {
						SetItemOperate();
						return;
					}
					
					// The list closing on its own ends the whole window.
					if(!_itemListMenu.IsOpen) {
						Close();
						return;
					}
					
					//ソート
					if(this.ItemSource == Source.Player && GameMain.I.VirtualPad.Trig.Check(VButton.Sort)) {
						if(_owner is PlayerCharacter) {
							(_owner as PlayerCharacter).PlayerData.SortItem();
						}
						else if(_owner is DungeonPlayerCharacter) {
							(_owner as DungeonPlayerCharacter).PlayerData.SortItem();
						}
					
						for(int f = 0; f < _owner.Status.ItemNum; f++) {
							_itemListMenu.SetText(f, _owner.Status.GetItem(f).CatalogName);
							SetDisplayColor(f, false);
						}
						ReSetPuralSelect();
						GameMain.I.SoundManager.LoadAndPlay(JaldaVel.Sound.SeID.se28, false);
					}
					// Toggles the mark on the cursor row; a new mark is only added below the cap,
					// e.g. with a cap of 3 and three rows marked, only unmarking works.
					if(GameMain.I.VirtualPad.Trig.Check(VButton.Multi)) {
						if(_pluralSelect[_itemListMenu.CursorNo]) {
							_pluralSelect[_itemListMenu.CursorNo] = false;
							_pluralNum--;
						}
						else if (_pluralNum < _pluralSelMax) {
							_pluralSelect[_itemListMenu.CursorNo] = true;
							_pluralNum++;
						}
					}
					break;

				case State.Operate:		//操作メニュー選択中
					_operateMenu.Update(dlt);
					if(_operateMenu.IsSelected) {
						bool	operate		= false;
						bool	listEmptied 	= false;
						switch(_operateMenu.SelectedAction) {
							case ItemWarehouseOperateMenuWindow.Action.Discard:	//捨てる
								if(this.ItemSource == Source.Warehouse) {
									// With no marks the action applies to the single picked row in
									// _itemNo.
									if(_pluralNum == 0) {
										GameMain.I.GameData.Town.DeleteStorageItem(_itemNo);
										_itemListMenu.RemoveText(_itemNo);
									}
									else if( _pluralNum > 0) {
										// Deletes from the highest index down so removing an entry
										// never shifts the indices of marked entries still to be
										// visited.
										for(int i = _pluralCheckNum - 1; i >= 0; i--) {
											if(_pluralSelect[i]) {
												GameMain.I.GameData.Town.DeleteStorageItem(i);
												_itemListMenu.RemoveText(i);
											}
										}
									}
									
									// Rows are recolored from index 0 because deletions moved
									// items into new positions.
									for(int i = 0; i < GameMain.I.GameData.Town.StorageItems.Count; i++) {
										SetDisplayColor(i, false);
									}
									
									//空になったので終了
									if(GameMain.I.GameData.Town.StorageItems.Count <= 0) {
										listEmptied = true;
									}
								}
								else {
									if(_pluralNum == 0) {
										IItem item = _owner.Status.GetItem(_itemNo);
										_owner.LoseItem(item);
										_itemListMenu.RemoveText(_itemNo);
									}
									else if( _pluralNum > 0) {
										for(int i = _pluralCheckNum - 1; i >= 0; i--) {
											if(_pluralSelect[i]) {
												IItem item = _owner.Status.GetItem(i);
												_owner.LoseItem(item);
												_itemListMenu.RemoveText(i);
											}
										}
									}
									
									for(int i = 0; i < _owner.Status.ItemNum; i++) {
										SetDisplayColor(i, false);
									}
									
									//もたなくしたので終了
									if(_owner.Status.ItemNum <= 0) {
										listEmptied = true;
									}
								}
								ReSetPuralSelect();
								operate = true;
								break;
							case ItemWarehouseOperateMenuWindow.Action.Exchange:	//交換
								string[] itemName;
								// The exchange list shows the opposite side: stored items when the
								// character's items are listed, the character's items when storage
								// is listed.
								if(this.ItemSource != JaldaVel.WarehouseWindow.Source.Warehouse) {
									itemName = new string[GameMain.I.GameData.Town.StorageItems.Count];
									for(int i = 0; i < itemName.Length; i++) {
										itemName[i] = GameMain.I.GameData.Town.StorageItems[i].CatalogName;
									}
								}
								else {
									itemName = new string[_owner.Status.ItemNum];
									for(int i = 0; i < itemName.Length; i++) {
										itemName[i] = _owner.Status.GetItem(i).CatalogName;
									}
								}
								_exchangeItemMenu = new SimpleTextMenu();
								_exchangeItemMenu.Initialize(1, 7, ITEM_MENU_ITEM_RECT, rAnchor.At.LeftTop, true, itemName);
								_exchangeItemMenu.Create();
								
								_exchangeItemMenu.Open();
								for(int f = 0; f < itemName.Length; f++) {
									SetDisplayColor(f, true);
								}
								// Unfocusing the operate menu resets its pick, so cancelling the
								// exchange later returns to an operate menu waiting for a new
								// choice.
								_operateMenu.IsFocus 	= false;
								_itemListMenu.IsVisible	= false;
								// Forces the exchange state to show the explanation for its cursor
								// row on its first frame.
								_selBuf 				= -1;
								
								itemName = null;
								_state = State.Exchange;
								break;
								
							case ItemWarehouseOperateMenuWindow.Action.TakeOut:		//出す
								//操作しちゃったらアップデートする
								if(_pluralNum == 0) {
									IItem item = GameMain.I.GameData.Town.StorageItems[_itemNo];
									_owner.Status.AddItem(item);
									GameMain.I.GameData.Town.DeleteStorageItem(_itemNo);
									_itemListMenu.RemoveText(_itemNo);
								}
								else if(_pluralNum > 0) {
									// Marked items are first added to the character in ascending
									// order, then deleted from storage in descending order so
									// indices stay valid during removal.
									for(int i = 0; i < _pluralCheckNum; i++) {
										if(_pluralSelect[i]) {
											IItem item = GameMain.I.GameData.Town.StorageItems[i];
											_owner.Status.AddItem(item);
										}
									}
									for(int i = _pluralCheckNum - 1; i >= 0; i--) {
										if(_pluralSelect[i]) {
											GameMain.I.GameData.Town.DeleteStorageItem(i);
											_itemListMenu.RemoveText(i);
										}
									}
								}
								for(int i = 0; i < GameMain.I.GameData.Town.StorageItems.Count; i++) {
									SetDisplayColor(i, false);
								}
								ReSetPuralSelect();
								operate = true;
								
								//もたなくしたので終了
								if(GameMain.I.GameData.Town.StorageItems.Count <= 0) {
									listEmptied = true;
								}
								
								break;

							case ItemWarehouseOperateMenuWindow.Action.TakeIn:			//しまう
								int max = GameMain.I.GameData.Town.StorageCapacity;
								//操作しちゃったらアップデートする
								if(_pluralNum == 0) {
									IItem item = _owner.Status.GetItem(_itemNo);
									GameMain.I.GameData.Town.AddStorageItem(item);
									_owner.LoseItem(item);
									
									_itemListMenu.RemoveText(_itemNo);
								}
								else if(_pluralNum > 0) {
									// Same pattern for storing: copy marked items into storage in
									// list order, then remove them from the character from the end
									// backwards.
									for(int i = 0; i < _pluralCheckNum; i++) {
										if(_pluralSelect[i]) {
											IItem item = _owner.Status.GetItem(i);
											GameMain.I.GameData.Town.AddStorageItem(item);
 										}
									}
									for(int i = _pluralCheckNum - 1; i >= 0; i--) {
										if(_pluralSelect[i]) {										
											IItem item = _owner.Status.GetItem(i);
											_owner.LoseItem(item);
											_itemListMenu.RemoveText(i);
										}
									}
								}
								for(int i = 0; i < _owner.Status.ItemNum; i++) {
									SetDisplayColor(i, false);
								}
								ReSetPuralSelect();
								operate = true;
								
								//もたなくしたので終了
								if(_owner.Status.ItemNum <= 0) {
									listEmptied = true;
								}
								
								break;
						}

						// After a move or discard the operate menu is torn down; the list is
						// reopened if entries remain, otherwise the whole window closes, and the
						// state returns to List either way.
						if(operate) {
							_operateMenu.Close();
							_operateMenu.Dispose();
							_operateMenu = null;
							if(!listEmptied) {
								_itemListMenu.Open(-1);
								_itemListMenu.IsFocus 	= true;	
								UpDateNum = true;
							}
							else {
								this.Close();
							}
							_state 					= State.List;
							_selBuf 				= -1;
						}
						
					}
					else if(_operateMenu.IsCanceled) {
						_operateMenu.Close();
						_operateMenu.Dispose();
						_operateMenu = null;
						
						_itemListMenu.IsFocus = true;	
						_itemListMenu.Reset();
						_state = State.List;
					}
					break;
					
				case State.Exchange:	//交換選択中
					_exchangeItemMenu.Update(dlt);

					// 初回
					if(_selBuf != _exchangeItemMenu.CursorNo) {
						_selBuf = _exchangeItemMenu.CursorNo;
						// The true flag makes the explanation read from the opposite side,
						// matching the exchange list's contents.
						SetItemExplain(true);
					}

					if(_exchangeItemMenu.IsSelected) {
						//交換作業
						int i				= _exchangeItemMenu.SelectNo;
						IItem[] item		= new IItem[2];
						// Listing storage: the stored item at _itemNo leaves storage, the
						// character's item i is added to storage, and the character's slot i
						// receives the stored item.
						if(this.ItemSource == JaldaVel.WarehouseWindow.Source.Warehouse) {
							item[0]			= GameMain.I.GameData.Town.StorageItems[_itemNo];
							item[1]			= _owner.Status.GetItem(i);
							GameMain.I.GameData.Town.DeleteStorageItem(_itemNo);
							GameMain.I.GameData.Town.AddStorageItem(item[1]);
							_owner.Status.SetItem(i, item[0]);
							
							// Every list row is relabeled and recolored because the swap changed
							// the listed entries.
							for(int f = 0; f < GameMain.I.GameData.Town.StorageItems.Count; f++) {
								_itemListMenu.SetText(f, GameMain.I.GameData.Town.StorageItems[f].CatalogName);
								SetDisplayColor(f, false);
							}
						}
						else {
							// Listing the character: the character's slot _itemNo is overwritten
							// in place with stored item i, which leaves storage, and the
							// character's old item is added to storage.
							item[0]			= _owner.Status.GetItem(_itemNo);
							item[1]			= GameMain.I.GameData.Town.StorageItems[i];
							_owner.Status.SetItem(_itemNo, item[1]);
							GameMain.I.GameData.Town.DeleteStorageItem(i);
							GameMain.I.GameData.Town.AddStorageItem(item[0]);
							
							for(int f = 0; f < _owner.Status.ItemNum; f++) {
								_itemListMenu.SetText(f, _owner.Status.GetItem(f).CatalogName);
								SetDisplayColor(f, false);
							}
						}
						item				= null;
						

						//初期状態に戻す
						_exchangeItemMenu.Dispose();
						_exchangeItemMenu	= null;
						_operateMenu.Dispose();
						_operateMenu 		= null;

						_itemListMenu.IsVisible	= true;
						_itemListMenu.IsFocus = true;
						_state = State.List;
						_selBuf = -1;
					}
					else if(!_exchangeItemMenu.IsOpen) {
						_exchangeItemMenu.Dispose();
						_exchangeItemMenu 		= null;
						_operateMenu.IsFocus 	= true;
						_itemListMenu.IsVisible	= true;
						_state 					= State.Operate;
						SetItemExplain(false);
					}
					break;
			}
		}
		
		/// <summary>
		/// レンダラ
		/// </summary>
		public void Render()			
		{
			if(!IsOpen) {
				return;
			}
			_itemListMenu.Render(); 
			switch(_state) {
				case State.Operate:
					if(_operateMenu != null) {
						_operateMenu.Render();
					}
					break;
				case State.Exchange:
					_exchangeItemMenu.Render();
					if(_operateMenu != null) {
						_operateMenu.Render();
					}
					break;
				default:
					break;
			}
			_explainWindow.Render();
			// The list pages seven rows at a time, so page 2 covers indices 14 to 20; marked
			// indices on the current page are shaded using the rect of their on-page row slot.
			int		page		= _itemListMenu.PageNo * 7;
			rGraphics.I.PushRenderState();
			rGraphics.I.AlphaBlend = true;
			for(int i = 0; i < 7; i++) {
				// Indices at or beyond the mark array length are skipped.
				if(page + i < _pluralCheckNum) {
					if(_pluralSelect[page + i]) {
						rRect tmpRect = new rRect();
						_itemListMenu.GetItemRect(i, out tmpRect);
						rGraphicsUtil2D.FillRect(tmpRect, -50.5f, Data.Def.WarehouseMultiSelectColor);
					}
				}
			}

			rGraphics.I.PopRenderState();
		}

		public void SetList(bool Reset)
		{
			// Passing true disposes the current list before a new one is built from the current
			// source.
			if(Reset) {
				_itemListMenu.Dispose();
				_itemListMenu = null;
			}
			_itemListMenu = new SimpleTextMenu();
			string[] item;
			if (this.ItemSource == JaldaVel.WarehouseWindow.Source.Warehouse) {
				item = new string[GameMain.I.GameData.Town.StorageItems.Count];
				for(int i = 0; i < item.Length; i++) {
					item[i] = GameMain.I.GameData.Town.StorageItems[i].CatalogName;
				}
			}
			else {
				item = new string[_owner.Status.ItemNum];
				for(int i = 0; i < item.Length; i++) {
					item[i] = _owner.Status.GetItem(i).CatalogName;
				}
			}
			// The list is only initialized, created and opened when the source has at least one
			// item.
			if(0 < item.Length) {
				_itemListMenu.Initialize(1, 7, ITEM_MENU_ITEM_RECT, rAnchor.At.LeftTop, true, item);
				_itemListMenu.Create();
				_itemListMenu.Open(-1);
				for(int f = 0; f < item.Length; f++) {
					SetDisplayColor(f, false);
				}
			}
			item = null;
		}
		
		/// <summary>
		/// カーソルを合わせた時に説明をセット
		/// </summary>
		public void SetItemExplain(bool exchange)
		{
			IItem item;
			bool exec;
			int selectNo;
			// exec selects storage as the source; the exchange flag inverts the choice, e.g.
			// listing the character with exchange true reads storage.
			if(exchange) {
				if(this.ItemSource != JaldaVel.WarehouseWindow.Source.Warehouse) {
					exec = true;
				}
				else {
					exec = false;
				}
				selectNo = _exchangeItemMenu.CursorNo;
			}
			else {
				if(this.ItemSource == JaldaVel.WarehouseWindow.Source.Warehouse) {
					exec = true;
				}
				else {
					exec = false;
				}
				selectNo = _itemListMenu.CursorNo;
			}
			// Nothing is shown while the cursor is negative, and empty storage leaves the previous
			// text in place.
			if(selectNo < 0) {
				return;
			}
			if(exec) {
				if(GameMain.I.GameData.Town.StorageItems.Count > 0) {
					item = GameMain.I.GameData.Town.StorageItems[selectNo];
				}
				else {
					item = null;
				}
			}
			else {
				item = _owner.Status.GetItem(selectNo);
			}
			if(item != null) {
				_explainWindow.SetText(0, item.CommonData.Explain);
			}
		}
		
		/// <summary>
		/// 操作パネルのセット
		/// </summary>
		public void SetItemOperate()
		{
			_itemListMenu.IsFocus = false;
			_itemNo = _itemListMenu.SelectNo;
			// A negative pick is clamped to row 0.
			if(_itemNo < 0) {
				_itemNo = 0;
			}
			// Resets the list's pick so it is not seen again when the list regains focus.
			_itemListMenu.Reset();
			
			IItem item;
			if(this.ItemSource == JaldaVel.WarehouseWindow.Source.Warehouse) {
				item = GameMain.I.GameData.Town.StorageItems[_itemNo];
			}
			else {
				item = _owner.Status.GetItem(_itemNo);
			}
			
			_operateMenu = new ItemWarehouseOperateMenuWindow(_owner, this.ItemSource == JaldaVel.WarehouseWindow.Source.Warehouse);
			_operateMenu.Item = item;	
			_operateMenu.Create();
			_operateMenu.Open();
			// Passes the current mark count on to the operate menu's property.
			_operateMenu._pluralNum = _pluralNum;
			
			if (this.ItemSource == JaldaVel.WarehouseWindow.Source.Warehouse) {
				// Listing storage: taking out is disabled once the character holds 21 or more
				// items, and exchange when the character has none to swap.
				if(_owner.Status.ItemNum >= 21) {
					_operateMenu.SetUsable((int)ItemWarehouseOperateMenuWindow.Action.TakeOut, false);
				}
				if(_owner.Status.ItemNum <= 0) {
					_operateMenu.SetUsable(2, false);
				}
			}
			else {
				// Listing the character: storing is disabled when storage is at capacity, and
				// exchange when storage is empty.
				if(GameMain.I.GameData.Town.StorageItems.Count >= GameMain.I.GameData.Town.StorageCapacity) {
					_operateMenu.SetUsable(0, false);
				}
				if(GameMain.I.GameData.Town.StorageItems.Count <= 0) {
					_operateMenu.SetUsable(2, false);
				}
			}
			// Exchange swaps one item only, so it is disabled whenever any rows are marked.
			if(_pluralNum > 0) {
				_operateMenu.SetUsable(2, false);
			}
			_state = State.Operate;
		}
		
		/// <summary>
		/// 複数選択を初期化
		/// </summary>
		public void ReSetPuralSelect()
		{
			_pluralSelect = null;
			// The array covers the listed side, while the cap is the free room on the other side,
			// e.g. storage capacity 50 with 47 stored allows 3 marks.
			if(this.ItemSource == JaldaVel.WarehouseWindow.Source.Warehouse) {
				_pluralCheckNum = GameMain.I.GameData.Town.StorageItems.Count;
				_pluralSelMax	= 21 - _owner.Status.ItemNum;
			}
			else {
				_pluralCheckNum	= _owner.Status.ItemNum;
				_pluralSelMax = GameMain.I.GameData.Town.StorageCapacity - GameMain.I.GameData.Town.StorageItems.Count;
			}
			_pluralSelect	= new bool[_pluralCheckNum];
			for(int i = 0; i < _pluralCheckNum; i++) {
				_pluralSelect[i] = false;
			}
			_pluralNum		= 0;
		}
		
		/// <summary>
		/// コーティングされているものは表示の色を変える
		/// </summary>
		private void SetDisplayColor(int idx, bool Exchange)
		{
			IItem item;
			
			// The false branch colors the main list from the listed side; the true branch colors
			// the exchange list from the opposite side, matching how each list was filled.
			if(!Exchange) {
				if (ItemSource == JaldaVel.WarehouseWindow.Source.Warehouse) {
					item = GameMain.I.GameData.Town.StorageItems[idx];
				}
				else {
					item = _owner.Status.GetItem(idx);
				}
				_itemListMenu.SetTextColor(idx, item.IsCoating ? Data.Def.MenuItemCoatingColor : Data.Def.MenuTextColor);
			}
			else {
				if (ItemSource != JaldaVel.WarehouseWindow.Source.Warehouse) {
					item = GameMain.I.GameData.Town.StorageItems[idx];
				}
				else {
					item = _owner.Status.GetItem(idx);
				}
				_exchangeItemMenu.SetTextColor(idx, item.IsCoating ? Data.Def.MenuItemCoatingColor : Data.Def.MenuTextColor);
			}
		}
	}
}
