/*
 * Two menu windows that show tradeable entries as a left-anchored name column, a right-anchored
 * price column and an explain window. PurchaseShopMenu lists purchase items, hands a selection to
 * GameMain.I.PurchaseManager and uses a small state field to wait for the purchase callback.
 * ShopMenu wraps shopkeeper items, client items or gem-priced goods in iGoods rows and trades a
 * row when it is selected. In both, Create must run before Open, and Open(true) registers the
 * window so Update and Render run each frame. Row i of the catalog list and of both text menus is
 * the same entry, so rows are removed from all three together.
 */
using System;
using System.Collections.Generic;
using Alvanix;
using JaldaVel.Data;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// 課金アイテムを取り扱っているお店
	/// </summary>
	public class PurchaseShopMenu : IMenuWindow, rIRenderer, IDisposable, rIActor
	{
		public bool IsOpen
		{
			get
			{
				return _itemMenu!=null && _itemMenu.IsOpen;
			}
		}

		public bool IsSelected
		{
			get
			{
				return _itemMenu!=null && _itemMenu.IsSelected;
			}
		}

		/// <summary>
		/// Returns -1 when there is no item menu; otherwise returns the item menu's row, which is
		/// also the index into _catalog.
		/// </summary>
		public int SelecteNo
		{
			get
			{
				if (_itemMenu==null)
				{
					return -1;
				}
				return _itemMenu.SelectNo;
			}
		}

		public bool IsBuy
		{
			get;set;
		}

		/// <summary>
		/// Both columns use y=100 and a row height of 30, so their rows line up.
		/// </summary>
		private static readonly rRect MENU_RECT=new rRect(236.0f, 100.0f, 500.0f, 30.0f);
		private static readonly rRect MENU_PRICE_RECT=new rRect(686.0f, 100.0f, 80.0f, 30.0f);

		private SimpleTextMenu _itemMenu=new SimpleTextMenu();
		private SimpleTextMenu _priceMenu=new SimpleTextMenu();
		/// <summary>
		/// Holds only the entries shown in the menus, in row order.
		/// </summary>
		private List<iPurchaseItem> _catalog;
		private ItemExplainMenuWindow _explainMenu;
		/// <summary>
		/// Set only when Open(true) registered the window, so Dispose removes it from the root
		/// layer and actor manager only in that case.
		/// </summary>
		private bool _isRegist=false;
		private bool _isOpen=false;
		/// <summary>
		/// Starts as List; WaitPurchase is held from a started purchase until its callback or an
		/// error handler sets List again.
		/// </summary>
		private State _state;

		CharacterBase _owner;

		rTexture _texture;
		rSprite _sprite;

		public PurchaseShopMenu(List<iPurchaseItem> items, CharacterBase owner)
		{
			// Keeps consumable items and non-consumables not yet bought, so an owned
			// non-consumable is not offered again; FindAll builds a new list and leaves the
			// caller's list as it was.
			_catalog=items.FindAll(c=>c.IsConsume || !c.IsPurchased);
			_owner=owner;
		}

		/// <summary>
		/// Finalization falls back to the same Dispose path.
		/// </summary>
		~PurchaseShopMenu()
		{
			Dispose();
		}

		public bool Create()
		{
			// Both menus are built from the same catalog in the same order, so row i of names and
			// of prices is catalog entry i.
			_itemMenu=new SimpleTextMenu();
			_itemMenu.Initialize(1, 7, MENU_RECT, rAnchor.At.LEFT, _catalog.ConvertAll(c=>c.Name).ToArray());
			_itemMenu.Create();
			// Only the name column takes focus and shows the cursor; the price column just follows
			// it.
			_itemMenu.IsFocus=true;
			_itemMenu.IsSelectVisible=true;

			_priceMenu=new SimpleTextMenu();
			_priceMenu.Initialize(1, 7, MENU_PRICE_RECT, rAnchor.At.RIGHT, _catalog.ConvertAll(c=>c.Price).ToArray());
			_priceMenu.Create();
			_priceMenu.IsFocus=false;
			_priceMenu.IsSelectVisible=false;
			
			_explainMenu=new ItemExplainMenuWindow(_owner);
			_explainMenu.Create();
			
			_texture=new rTexture("Resources/Image/kakin.jpg", false);

			_sprite=new rSprite(false);
			_sprite.Shader=rGraphics.I.SpriteShader;
			_sprite.SetRectVertex(rAnchor.At.CENTER, false);
			_sprite.SetTexture(_texture, true);
			// M41 and M42 hold the x and y translation, so the centre-anchored background sits in
			// the middle of the screen, e.g. at 480,320 on a 960x640 screen.
			_sprite.Matrix.M41=rGraphics.I.width*0.5f;
			_sprite.Matrix.M42=rGraphics.I.height*0.5f;
			_sprite.Matrix.M43=-120.0f;

			return false;
		}

		/// <summary>
		/// The texture, sprite and catalog are set to null after release, so a repeated call skips
		/// those steps.
		/// </summary>
		public void Dispose()
		{
			if (_texture!=null)
			{
				_texture.Dispose();
				_texture=null;
			}

			if (_sprite!=null)
			{
				_sprite.Dispose();
				_sprite=null;
			}

			if (_isRegist)
			{
				GameMain.I.RootLayer.Remove(this);
				GameMain.I.ActorManager.Remove(this);
			}

			_itemMenu.Dispose();
			_priceMenu.Dispose();
			_explainMenu.Dispose();

			if (_catalog!=null)
			{
				_catalog.Clear();
				_catalog=null;
			}
		}

		public bool Open()
		{
			return Open(true);
		}

		/// <summary>
		/// All three windows are opened even if one fails, and their results are ANDed into one
		/// flag. With auto false the window is not registered, so the caller must drive Update and
		/// Render.
		/// </summary>
		public bool Open(bool auto)
		{
			_isOpen=true;

			bool result=true;

			result&=_itemMenu.Open(0);
			result&=_priceMenu.Open();
			result&=_explainMenu.Open();

			if (auto)
			{
				GameMain.I.RootLayer.Regist(this, 6, "Branch");
				GameMain.I.ActorManager.Regist(this, 0);
				_isRegist=true;
			}

			return result;
		}

		/// <summary>
		/// The window stays registered after Close; Update then returns at once because _isOpen is
		/// false.
		/// </summary>
		public bool Close()
		{
			_isOpen=false;

			bool result=true;
			
			result&=_itemMenu.Close();
			result&=_priceMenu.Close();
			result&=_explainMenu.Close();

			return result;
		}

		enum State
		{
			List,
			WaitPurchase,
			Consume,
			WaitConsume,
		}

		/// <summary>
		/// The child windows are updated first, then the current state runs one step.
		/// </summary>
		public void Update(float delta)
		{
			if (!_isOpen)
			{
				return;
			}

			_itemMenu.Update(delta);
			_priceMenu.Update(delta);
			_explainMenu.Update(delta);

			switch (_state)
			{
			case State.List:
				{
					// A pending purchase error is handled before the selection check; Error may
					// close the window or set the state back to List.
					if (GameMain.I.PurchaseManager.IsError)
					{
						Error();
					}

					if (_itemMenu.IsSelected)
					{
						// The row number is copied into index so the callback, which may run after
						// this frame, removes the row that was picked.
						iPurchaseItem item=_catalog[_itemMenu.SelectNo];

						int index=_itemMenu.SelectNo;

						if (GameMain.I.PurchaseManager.Purchase(item,
							(purchasedItem)=>
						{
							// Only a StoragePurchaseInfo result removes the row from the catalog
							// and both columns; other results leave it listed.
							if (purchasedItem is StoragePurchaseInfo)
							{
								_catalog.RemoveAt(index);
								_itemMenu.RemoveText(index);
								_priceMenu.RemoveText(index);
							}

							// Any completed purchase returns the window to list input.
							_state=State.List;
						}))
						{
							// Purchase returning true means it started, so the window waits; when
							// it returns false the state stays List.
							_state=State.WaitPurchase;
						}

						// The item menu is reset after every selection, whether or not Purchase
						// started.
						_itemMenu.Reset();
					}
					else if (!_itemMenu.IsOpen)
					{
						// When the item menu has closed itself, the whole shop closes with it.
						Close();
					}
					else
					{
						// Keeps prices on the same page as names, e.g. turning to page 2 of names
						// shows page 2 of prices.
						if (_priceMenu.PageNo!=_itemMenu.PageNo)
						{
							_priceMenu.PageNo=_itemMenu.PageNo;
						}
					}

				}break;

			// While waiting, only errors are checked; the purchase callback moves the state back
			// to List.
			case State.WaitPurchase:
				{
					if (GameMain.I.PurchaseManager.IsError)
					{
						Error();
					}
				}break;
			}
		}

		/// <summary>
		/// The background draws first, then the columns and the explain window. There is no open
		/// check, so this depends on Create having made the sprite.
		/// </summary>
		public void Render()
		{
			_sprite.Render();
			_itemMenu.Render();
			_priceMenu.Render();
			_explainMenu.Render();
		}

		/// <summary>
		/// APP_CLOSED closes the window, CONNECT_FAILED and BILLING_NOT_COMPLETE return to List,
		/// and other error kinds leave the state unchanged. The manager is reset in every case, so
		/// each error is handled once.
		/// </summary>
		void Error()
		{
			switch (GameMain.I.PurchaseManager.ErrorID)
			{
			case rErrorKind.APP_CLOSED:
				{
					Close();
				}break;

			case rErrorKind.CONNECT_FAILED:
				{
					_state=State.List;
				}break;

			case rErrorKind.BILLING_NOT_COMPLETE:
				{
					_state=State.List;
				}break;
			}

			GameMain.I.PurchaseManager.Reset();
		}		
	}


	/// <summary>
	/// 渡したリストから商品リストを作る店
    /// Player=Client クライアント
    ///   Owner=店主 OwnerがよくクラスのOwnerかどうかはわからない
    /// </summary>
    public class ShopMenu : IMenuWindow, rIRenderer, IDisposable, rIActor
	{
        /// <summary>
        /// The bool constructor picks BuyMoney or SellMoney, and the gem constructor picks
        /// BuyJewel.
        /// </summary>
        enum Type
        {
            BuyMoney,
            SellMoney,
            BuyJewel,
        }

        public bool IsOpen
        {
	        get
	        {
		        return _itemMenu!=null && _itemMenu.IsOpen;
	        }
        }

        public bool IsSelected
        {
	        get
	        {
		        return _itemMenu!=null && _itemMenu.IsSelected;
	        }
        }

        public int SelecteNo
        {
	        get
	        {
				if (_itemMenu==null)
				{
					return -1;
				}
				return _itemMenu.SelectNo;
	        }
        }
        
        private SimpleTextMenu _itemMenu=new SimpleTextMenu();
        private SimpleTextMenu _priceMenu=new SimpleTextMenu();

		private CharacterBase _owner;      // 店主
		private CharacterBase _player;     // 顧客
		private PlayerData _playerData;    // プレイヤーのデータ(ジェム数、お金)
		private List<iGoods> _catalog;    // 商品一覧 : 販売用のアイテムのデータ
		private ItemExplainMenuWindow _explainMenu; // 説明
		private Type _type;

		private bool _isRegist=false;
		private bool _isOpen=false;

		/// <summary>
		/// 普通の店の処理
		/// </summary>
		/// <param name="owner">店主</param>
		/// <param name="player">顧客</param>
		/// <param name="buy">True:顧客がアイテムを購入するモード:商品は店主が持ってる False:顧客がアイテムを売却するモード : 商品は顧客が持ってる</param>
		public ShopMenu(CharacterBase owner, CharacterBase player, bool buy)
		{
			// _playerData stays null when the client is neither a PlayerCharacter nor a
			// DungeonPlayerCharacter, and Update then performs no trade.
			_owner=owner;
			_player=player;
			if (player is PlayerCharacter) // プレイヤーならデータを保存
			{
				_playerData=(player as PlayerCharacter).PlayerData;
			}
			else if (player is DungeonPlayerCharacter)
			{
				_playerData=(player as DungeonPlayerCharacter).PlayerData;
			}

			_catalog=new List<iGoods>();

			_type=buy ? Type.BuyMoney : Type.SellMoney;

			if (buy) // 客がアイテムを購入するのでlistの中身は店主の　ItemNumはいくつ持てるか
			{
				// Each of the shopkeeper's item slots up to ItemNum becomes one row in item order,
				// and its price is fixed when the row is built.
				for (int i=0; i<_owner.Status.ItemNum; i++)
				{
					_catalog.Add(new BuyGoods(_owner.Status.GetItem(i)));
				}
			}
			else  // 顧客が売る場合listの中身はクライアントが持っている物
			{
				for (int i=0; i<_player.Status.ItemNum; i++)
				{
					// The client is passed in so the row can mark the client's equipped items.
					_catalog.Add(new SellGoods(_player.Status.GetItem(i), player));
				}
			}
		}

		/// <summary>
		/// 宝石交換所の処理
		/// </summary>
		public ShopMenu(IEnumerable<IItem> catalog, short[] gems, StorageExtendJewelData[] storageDataes, CharacterBase player)
		{
			// No shopkeeper is set in this mode, so _owner stays null; the two gem goods kinds
			// never read the chapman argument.
			_player=player;
			if (player is PlayerCharacter) // プレイヤーならデータを保存
			{
				_playerData=(player as PlayerCharacter).PlayerData;
			}
			else if (player is DungeonPlayerCharacter)
			{
				_playerData=(player as DungeonPlayerCharacter).PlayerData;
			}

			_catalog=new List<iGoods>();

			// gems is read in step with catalog, so the nth catalog item costs gems[n] and gems
			// needs at least as many entries.
			int index=0;
			foreach (IItem item in catalog)
			{
				_catalog.Add(new JewelItemGoods(item, gems[index++]));
			}

			index=0;
			// index counts every storage entry, skipped or not, so it stays the slot number in
			// PurchaseStorages. For example, with slot 0 already bought, only entries 1 onward are
			// listed.
			foreach (StorageExtendJewelData data in storageDataes)
			{
				if (!GameMain.I.GameData.Town.PurchaseStorages[index])
				{
					_catalog.Add(new JewelStorageGoods(data, index));
				}

				index++;
			}

			_type=Type.BuyJewel;
		}



		~ShopMenu()
		{
			Dispose();
		}

		public bool Create()
		{
			_explainMenu=new ItemExplainMenuWindow(_owner);
			_explainMenu.Create();

			// An empty catalog builds only the explain window, and Open, Update and Dispose then
			// use the list menus set up by the field initialisers instead.
			if (_catalog.Count<=0)
			{
				return false;
			}
			// メニュー
			_itemMenu=new SimpleTextMenu();
			// The price column is anchored at x=736, the right edge of the 500-wide name column
			// that starts at x=236.
			_itemMenu.Initialize(1, 7, new rRect(236.0f, 100.0f, 500.0f, 30.0f), rAnchor.At.LEFT, true, _catalog.ConvertAll(c=>c.ItemText).ToArray());
			_itemMenu.Create();
			_itemMenu.IsFocus=true;
			_itemMenu.IsSelectVisible=true;

			// メニュー
			_priceMenu=new SimpleTextMenu();
			_priceMenu.Initialize(1, 7, new rRect(736.0f, 100.0f, -1.0f, 30.0f), rAnchor.At.RIGHT, false, _catalog.ConvertAll(c=>c.PriceText).ToArray());
			_priceMenu.Create();
			_priceMenu.IsFocus=false;
			_priceMenu.IsSelectVisible=false;


			return false;
		}

		/// <summary>
		/// _explainMenu is checked because Create may not have run, while both list menus always
		/// exist from their field initialisers.
		/// </summary>
		public void Dispose()
		{
			if (_isRegist)
			{
				GameMain.I.RootLayer.Remove(this);
				GameMain.I.ActorManager.Remove(this);
			}

			_itemMenu.Dispose();
			_priceMenu.Dispose();
			if (_explainMenu!=null)
			{
				_explainMenu.Dispose();
			}

			if (_catalog!=null)
			{
				_catalog.Clear();
				_catalog=null;
			}
		}

		public bool Open()
		{
			return Open(true);
		}

		public bool Open(bool auto)
		{
			_isOpen=true;


			// The back button is shown while the shop is open; Close switches the panel back to
			// the menu button.
			GameMain.I.UIPannel.SetBackButton(true);

			bool result=true;

			result&=_itemMenu.Open(0);
			result&=_priceMenu.Open();
			result&=_explainMenu.Open();

			// Resetting right after opening marks each row usable and sets its colour for the
			// current gold and inventory.
			Reset();

			if (auto)
			{
				GameMain.I.RootLayer.Regist(this, 8, "Branch");
				GameMain.I.ActorManager.Regist(this, 0);
				_isRegist=true;
			}

			// The client stays in silent mode for the whole shop session, and Close turns it off.
			_player.IsSilentMode=true;
			return result;
		}

		/// <summary>
		/// Close does not unregister the window; Update keeps returning early until it is opened
		/// again.
		/// </summary>
		public bool Close()
		{
			_isOpen=false;

			GameMain.I.UIPannel.SetMenuButton(true);

			bool result=true;
			
			result&=_itemMenu.Close();
			result&=_priceMenu.Close();
			result&=_explainMenu.Close();

			_player.IsSilentMode=false;
			return result;
		}

		public void Update(float delta)
		{
			if (!_isOpen)
			{
				return;
			}

			_itemMenu.Update(delta);
			_priceMenu.Update(delta);

            // 項目設定
			if (_itemMenu.IsSelected) // mousebuttonを押した時
			{
				// Without player data no trade happens, but the selection still leads to the Reset
				// or Close below.
				if (_playerData!=null)
				{
					iGoods item=_catalog[_itemMenu.SelectNo];

					// BuyGoods and both gem goods check CanTrade again inside Trade, so an
					// unaffordable row returns false and stays listed; SellGoods always trades.
					bool purchased=item.Trade(_owner, _player, _playerData);

					if (purchased) // mousebuttonを押した時 商品がきちんと存在すれば商品一覧から削除
					{
						// SelectNo is read again for each RemoveText call, so the price row
						// removed depends on the item menu's selection index after its own
						// RemoveText.
						_catalog.RemoveAt(_itemMenu.SelectNo);
						_itemMenu.RemoveText(_itemMenu.SelectNo); // 売った物を消してる
						_priceMenu.RemoveText(_itemMenu.SelectNo);
					}
				}
				
				// An emptied catalog closes the shop. Otherwise Reset recomputes usability,
				// because gold and free item slots have changed.
				if (_catalog.Count<=0)
				{
					Close();
				}
				else
				{
					Reset();
				}
			}
			else if (!_itemMenu.IsOpen) 
			{
				Close();
			}
			
			// Checked every frame, so paging in the name column also moves the price column.
			if (_itemMenu.PageNo != _priceMenu.PageNo) // ページが別れたらページを変える
			{
				_priceMenu.PageNo = _itemMenu.PageNo;
			}


			// 説明更新
			if (0<=_itemMenu.CursorNo && _itemMenu.CursorNo<_catalog.Count)
			{
				// The range check keeps a cursor outside 0..Count-1 from indexing the catalog; in
				// that case the explain window keeps its previous text.
				_explainMenu.SetItemText(_catalog[_itemMenu.CursorNo].ExplainText);
			}

			_explainMenu.Update(delta);
		}

		public void Render()
		{
			_itemMenu.Render();
			_priceMenu.Render();
			_explainMenu.Render();
		}

		/// <summary>
		/// Unusable rows are only marked unusable and keep their earlier colour. Usable rows take
		/// the colour their goods give, e.g. an unidentified item being sold gets
		/// MenuItemUnknownColor.
		/// </summary>
		void Reset()
		{
			for (int i = 0; i < _catalog.Count; i++) // カタログセットによって商品製の有無や色の設定
			{
				bool usable = _catalog[i].CanTrade(_owner, _player, _playerData);
				_itemMenu.SetUsable(i, usable);

				if (usable)
				{
					_itemMenu.SetTextColor(i, _catalog[i].GetDisplayColor(_owner, _player, _playerData));
				}
			}

			_itemMenu.Reset();
			_priceMenu.Reset();
		}

		/// <summary>
		/// One shop row: the text for both columns and the explain window, plus the trade rule.
		/// chapman is the shopkeeper and client the other party; Trade returning true makes Update
		/// remove the row.
		/// </summary>
		interface iGoods
		{
			string ItemText { get; }
			string PriceText { get; }
			TextC ExplainText { get; }

			bool Trade(CharacterBase chapman, CharacterBase client, PlayerData playerData);
			bool CanTrade(CharacterBase chapman, CharacterBase client, PlayerData playerData);
			rVector4 GetDisplayColor(CharacterBase chapman, CharacterBase client, PlayerData playerData);
		}


		/// <summary>
		/// A shopkeeper item sold to the client for gold at the item's SalePrice, captured at
		/// construction.
		/// </summary>
		class BuyGoods : iGoods
		{
			IItem _item;
			int _price;

			public BuyGoods(IItem item)
			{
				_item=item;
				_price=item.SalePrice;
			}

			public string ItemText
			{
				get
				{
					return _item.CatalogName;
				}
			}

			public string PriceText
			{
				get
				{
					return _price.ToString()+"G";
				}
			}

			public TextC ExplainText
			{
				get
				{
					return _item.CommonData.Explain;
				}
			}

			/// <summary>
			/// Gives the item to the client, takes the gold and identifies the item's name for the
			/// client. It then removes the item from the shopkeeper when there is one and records
			/// BuyChapman while a dungeon runs. The same item object moves between the two
			/// inventories.
			/// </summary>
			public bool Trade(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				bool result=false;

				if (CanTrade(chapman, client, playerData)) // お金の有無、所持アイテムの有無のチェック
				{
					client.Status.AddItem(_item); // 顧客側にItem追加
					playerData.Gold-=_price;
					client.IdentifyItemName(_item);

					if (chapman!=null)
					{
						chapman.LoseItem(_item); // お店側からアイテム消す
					}
					result=true;

					if (DungeonManager.I!=null)
					{
						DungeonManager.I.Record(DungeonData.ActionType.BuyChapman, _item);
					}
				}

				return result;
			}

			public bool CanTrade(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				// For example, with 100 gold a 120G item is refused, and a client already holding
				// 21 or more items is refused at any price.
				return _price<=playerData.Gold && client.Status.ItemNum<21;
				// プレイヤーオブジェクトの所持金 >=　商品の値段 && プレイヤーが所有できるアイテム数
			}

			public rVector4 GetDisplayColor(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				return Def.MenuTextColor;
			}
		}

		/// <summary>
		/// A client item sold to the shopkeeper at its PurchasePrice; _owner here is the client
		/// given to the constructor, not the shopkeeper.
		/// </summary>
		class SellGoods : iGoods
		{
			IItem _item;
			int _price;
			CharacterBase _owner;

			public SellGoods(IItem item, CharacterBase owner)
			{
				_item=item;
				_price=item.PurchasePrice;
				_owner=owner;
			}

			public string ItemText
			{
				get
				{
					// An item held in the sword, shield, ring or arrow slot as this same object
					// gets an E prefix; other items get two spaces so the names line up.
					if (_item==_owner.Status.Sword ||
						_item==_owner.Status.Shield ||
						_item==_owner.Status.Ring ||
						_item==_owner.Status.Arrow)
					{
						return "E"+_item.CatalogName;
					}
					else
					{
						return "  "+_item.CatalogName;
					}
				}
			}

			public string PriceText
			{
				get
				{
					return _price.ToString()+"G";
				}
			}

			public TextC ExplainText
			{
				get
				{
					// Money items skip both branches and get a fixed cast value instead of item
					// text; unidentified items show the generic unknown explanation.
					if (_item.Type!=ItemType.Money)
					{
                        if (_item.IsIdentified(_owner))
                        {
                            return _item.CommonData.Explain;
                        }
                        else
                        {
							return TextC.UnknownExplain;
                        }
					}
					return (TextC)(-1);
				}
			}

			public bool Trade(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				bool result=true;

                // Gold is added even when client is null; only the SellChapman record and the item
                // removal need a client.
                playerData.Gold += _price;
                if (client != null)
                {
                    if (DungeonManager.I != null)
                    {
                        DungeonManager.I.Record(DungeonData.ActionType.SellChapman, _item);
                    }
                    
					client.LoseItem(_item);
                }


				return result;
			}

			public bool CanTrade(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				return true;
			}

			public rVector4 GetDisplayColor(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				// An identified item is shown in the coating colour if it is coated and in the
				// plain colour if not.
				if (!_item.IsUnknown(client))
				{
					return _item.IsCoating ? Def.MenuItemCoatingColor : Def.MenuTextColor;
				}
				else
				{
					return Def.MenuItemUnknownColor;
				}
			}
		}

		/// <summary>
		/// A gem-priced item. Each trade gives the client a clone, so the catalog's own item object
		/// is never handed out.
		/// </summary>
		class JewelItemGoods : iGoods
		{
			IItem _item;
			int _price;

			public JewelItemGoods(IItem item, int gemPrice)
			{
				_item=item;
				_price=gemPrice;
			}

			public string ItemText
			{
				get
				{
					return _item.CatalogName;
				}
			}

			public string PriceText
			{
				get
				{
					return UIIconType.sData[27].IconCharacter+_price.ToString();
				}
			}

			public TextC ExplainText
			{
				get
				{
					return _item.CommonData.Explain;
				}
			}


			public bool Trade(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				bool result=false;

				if (CanTrade(chapman, client, playerData))
				{
					GameMain.I.GameData.User.Jewel-=_price;
					IItem newItem=_item.Clone() as IItem;
					client.Status.AddItem(newItem);
					client.IdentifyItemName(newItem);
					result=false;

					if (DungeonManager.I!=null)
					{
						DungeonManager.I.Record(DungeonData.ActionType.BuyShop, newItem);
					}
				}

				return result;
			}

			public bool CanTrade(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				// Gems come from the user's global data rather than playerData, and the same limit
				// of fewer than 21 held items applies as for BuyGoods.
				return _price<=GameMain.I.GameData.User.Jewel && client.Status.ItemNum<21;
			}

			public rVector4 GetDisplayColor(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				return Def.MenuTextColor;
			}
		}

		/// <summary>
		/// A storage extension bought with gems; _no is its slot in Town.PurchaseStorages.
		/// </summary>
		class JewelStorageGoods : iGoods
		{
			StorageExtendJewelData _data;
			int _no;

			public JewelStorageGoods(StorageExtendJewelData data, int no)
			{
				_data=data;
				_no=no;
			}

			public string ItemText
			{
				get
				{
					return GameMain.I.TextManager.GetText(_data.Name);
				}
			}

			public string PriceText
			{
				get
				{
					return UIIconType.sData[27].IconCharacter+_data.Jewel.ToString();
				}
			}

			public TextC ExplainText
			{
				get
				{
					return _data.Name;
				}
			}

			public bool Trade(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				bool result=false;

				if (CanTrade(chapman, client, playerData))
				{
					GameMain.I.GameData.User.Jewel-=_data.Jewel;
					// Marking the slot as bought leaves it out of the catalog the next time the
					// gem constructor builds the shop.
					GameMain.I.GameData.Town.PurchaseStorages[_no]=true;
					result=true;
				}
				return result;
			}

			public bool CanTrade(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				return _data.Jewel<=GameMain.I.GameData.User.Jewel;
			}

			public rVector4 GetDisplayColor(CharacterBase chapman, CharacterBase client, PlayerData playerData)
			{
				return Def.MenuTextColor;
			}
		}
	}
}
