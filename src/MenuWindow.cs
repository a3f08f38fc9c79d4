/*
 * Runs the in-game pause menu and reports what the player chose. MenuWindow sits on the root layer
 * and owns one TopMenuWindow, which holds the six-entry top list, an optional StatusWindow and at
 * most one submenu at a time. The item, foot-item and break paths write their choice into one
 * shared ActionData, the root's Result. MenuWindow.Update closes everything as soon as that action
 * is no longer None, and the caller then reads Result. SelectableText is a separate helper that
 * cycles one SimpleTextMenu row through newline-separated choices, using the pad or two page
 * buttons.
 */
using System;
using System.Collections.Generic;
using Alvanix.rLib;
using JaldaVel;
using JaldaVel.Data;
using JaldaVel.Sound;

namespace JaldaVel
{
    //選択可能なテキストクラス。カーソル左右でページ送りする
    public class SelectableText : IDisposable
    {
        /// <summary>
        /// The SimpleTextMenu row this object drives, together with that row's index there; the
        /// index is also compared with the parent's CursorNo to decide whether pad input applies.
        /// </summary>
        SimpleTextMenu _parent;
        int _registNo;
        /// <summary>
        /// The choices come from splitting the constructor text on '\n'. _current is the index of
        /// the choice being shown.
        /// </summary>
        string[] _texts;
        int _current;

        UIButton _pageLeft, _pageRight;

        /// <summary>
        /// Out-of-range values wrap instead of throwing. Any negative value becomes the last index
        /// and any value at or past the length becomes 0, so with 3 choices -1 gives 2 and 3 gives
        /// 0. The parent row is redrawn only when the index actually changes.
        /// </summary>
        public int SelectNo {
            get { return _current; }
            set
            {
                if(_current != value) {
                    if(value < 0) {
                        value = _texts.Length - 1;
                    }
                    else if(_texts.Length <= value) {
                        value = 0;
                    }

                    _current = value;
                    _parent.SetText(_registNo, _texts[value]);
                }
            }
        }

        /// <summary>
        /// Shows the first choice centred in the row and places the two page buttons at the row's
        /// left and right edges, level with its vertical centre plus the parent's padding. For
        /// example, with a row 200 wide and text 80 wide, the text is offset by (200 - 80) / 2 =
        /// 60.
        /// </summary>
        public SelectableText(SimpleTextMenu parent, int registNo, string text)
        {
            string[] texts = text.Split('\n');

            _parent = parent;
            _registNo = registNo;
            _texts = texts;
            _current = 0;

            rRect rect;
            parent.GetItemRect(registNo, out rect);
            parent.SetText(registNo, texts[0]);
            rRect font;
            parent.GetFontRect(registNo, out font);
            parent.SetFontPosition(registNo, (rect.Width - font.width) / 2, 0);

            var pagebtn = GameMain.I.UISprite.GetData((int)CommonUICut.LeftPage);

            //ページめくりパーツ生成
            _pageLeft = new UIButton();
            // Each button gets the opposite horizontal anchor (Right for the left button, Left for
            // the right one), and both are placed on the row's outer x edges.
            _pageLeft.SetSprite(GameMain.I.UISprite, (int)CommonUICut.LeftPage, (rAnchor.At)((int)rAnchor.HPos.Right | (int)rAnchor.VPos.Bottom), -50f);
            _pageRight = new UIButton();
            _pageRight.SetSprite(GameMain.I.UISprite, (int)CommonUICut.RightPage, (rAnchor.At)((int)rAnchor.HPos.Left | (int)rAnchor.VPos.Bottom), -50f);

            //文字の位置より下に配置
            _pageLeft.SetPosition(rect.x, rect.y + rect.height / 2 + _parent.Padding.y, 0);
            _pageRight.SetPosition(rect.x + rect.Width, rect.y + rect.height / 2 + _parent.Padding.y, 0);

            //左右に動かすアクションをセット
            _pageLeft.SetPushAction(  (cdata) => { ChangeSelect((_current - 1 + _texts.Length) % _texts.Length); }, GameMain.I.UICamera);
            // The left button adds the length before the modulo so index 0 wraps to the last
            // choice rather than going negative. With 3 choices, (0 - 1 + 3) % 3 = 2. The right
            // button's (2 + 1) % 3 = 0 wraps forward.
            _pageRight.SetPushAction( (cdata) => { ChangeSelect((_current + 1) % _texts.Length); }, GameMain.I.UICamera);
        }

        /// <summary>
        /// Nulls both buttons after disposing them, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if( _pageLeft != null ) _pageLeft.Dispose();
            if (_pageRight != null) _pageRight.Dispose();
            _pageLeft = _pageRight = null;
        }

        /// <summary>
        /// An index at or past the end gives null instead of throwing.
        /// </summary>
        public string GetText(int no)
        {
            if(no < _texts.Length) {
                return _texts[no];
            }

            return null;
        }

        /// <summary>
        /// Changes only the stored choice. The parent row keeps showing the old text until SelectNo
        /// next changes.
        /// </summary>
        public bool SetText(int no, string text)
        {
            if(_texts.Length <= no) {
                return false;
            }

            _texts[no] = text;
            return true;
        }

        /// <summary>
        /// Shared by pad input and both buttons. The cursor sound plays even when the new index
        /// equals the current one and the setter leaves the row alone.
        /// </summary>
        public void ChangeSelect(int no)
        {
            SelectNo = no;
            GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Cursor, false);
        }

        //コントロールを押されていたら選択を変える
        public void Update(float delta)
        {
            // Pad input is ignored unless the parent's cursor is on this row. If left and right
            // are both reported, left wins, and the setter handles the wrap at either end.
            if(_parent.CursorNo == _registNo) {    //カーソルがこの項目にあったら
                if(GameMain.I.VirtualPad.IsLeft() || GameMain.I.VirtualPad.IsRight()) {
                    if(GameMain.I.VirtualPad.IsLeft()) {
                        ChangeSelect(SelectNo - 1);
                    }
                    else {
                        ChangeSelect(SelectNo + 1);
                    }
                }
            }
        }
    }

    //メインメニューウインドウ
    public class MenuWindow : rIRenderer, IDisposable, rIActor
    {
        //枠枠色
        public static readonly rVector4 WINDOW_COLOR = Data.Def.MenuWindowColor;
        public static readonly rVector4 WINDOW_FRAME_COLOR = Data.Def.MenuWindowFrameColor;

        /// <summary>
        /// None means no menu is open. Open compares against MenuType, so requesting the type
        /// already open does nothing.
        /// </summary>
        public enum Type
        {
            None, Top, Item, Foot
        }

        //行動種別

        //状態別に結果が違う
        //装備状態 = どちらでもない/左手/右手
        //アイテム状態 = アイテム/足元/足元属性
        public enum Action
        {
            None,//なし
            Cancel,//キャンセル
            NoItem,//アイテムなし
            NoFootItem,//足元アイテムなし
            Use,//使用
            Equip,    //装備
            EquipOff,    //装備はずす
            Throw,    //投げる
            Shoot,//撃つ
            Put,    //置く
            Pickup,    //拾う
            Exchange,//交換
            PutAway,    //収める
            AddOn,        //属性付け
            Save,    //冒険記録
            Retire,    //リタイヤ
        }

        /// <summary>
        /// Holds the result of the menu. For item actions, param1 is the item-list index (-1 when
        /// the item comes from the floor) and param2 is the operate menu's ItemNo. The Save path
        /// from the break entry sets param1 to 0.
        /// </summary>
        public class ActionData
        {
            public Action action;
            public int param1;
            public int param2;
        }

        private bool _isVisible;

        /// <summary>
        /// Registers on or removes from the menu layer only when the value changes, so setting the
        /// same value twice never registers twice.
        /// </summary>
        public bool IsVisible {
            set {
                if(_isVisible == value) {
                    return;
                }

                _isVisible = value;
                if(value) {
                    GameMain.I.RootLayer.Regist(this, LayerID.Menu, "MenuWindow");
                }
                else {
                    GameMain.I.RootLayer.Remove(this);
                }
            }
            get { return _isVisible; }
        }
        /// <summary>
        /// Created once in the constructor and never replaced. FootMenuWindow keeps this same
        /// instance, so its writes are seen here.
        /// </summary>
        public ActionData Result { get; protected set; }

        IMenuWindow _current;
        public bool IsOpen { get; protected set; }
        public Type MenuType { get; protected set; }

        public CharacterBase Owner { get; protected set; }

        public MenuWindow()
        {
            Result = new ActionData();
        }

        /// <summary>
        /// The finalizer runs the same Dispose.
        /// </summary>
        ~MenuWindow()
        {
            Dispose();
        }

        /// <summary>
        /// Disposes the current menu but leaves the reference set; Close is what clears it.
        /// </summary>
        public void Dispose()
        {
            if(_current != null) _current.Dispose();
        }

        public bool Create()
        {
            return true;
        }

        //メニュー開く
        //owner: 所有者, type: メニューウインドウ種別, status: ステータス表示するか
        public bool Open(CharacterBase owner, Type type, bool status)
        {
            // Only the type is checked, so reopening the same type keeps the submenu state and
            // Result untouched. When closed, MenuType is None, so Open with Type.None returns here
            // without setting IsOpen.
            if(MenuType == type) {  //開いていたら無視
                return true;
            }

            Owner = owner;
            IsOpen = true;
            // Clearing the action is needed: Update closes the menu whenever it is not None, so a
            // stale action would close a freshly opened menu on its first frame. param1 and param2
            // keep their old values.
            Result.action = Action.None;

            // Switching types tears down the previous menu before the new one is built.
            if(_current != null) {
                _current.Close();
                _current.Dispose();
                _current = null;
            }

            // All three types build a TopMenuWindow. Item and Foot pass an initial entry, so that
            // submenu opens right away, and leaving it closes the whole menu instead of showing
            // the top list.
            switch(type) {
                case MenuWindow.Type.Top:
                    _current = new TopMenuWindow(this, status);
                    break;

                case MenuWindow.Type.Item:
                    _current = new TopMenuWindow(this, TopMenuWindow.MenuItem.Item, status);
                    break;

                case MenuWindow.Type.Foot:
                    _current = new TopMenuWindow(this, TopMenuWindow.MenuItem.Foot, status);
                    break;
            }

            // The menu is opened only if Create succeeds.
            if(_current != null) {
                if(_current.Create()) {
                    _current.Open();
                }
            }

            MenuType = type;

            GameMain.I.UIPannel.SetBackButton(false);
            GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Open, false);
            return true;
        }
        //メニューを閉じる
        public bool Close()
        {
            if(!IsOpen) {   //閉じていたら無視
                return true;
            }

            IsOpen = false;

            if(_current != null) {
                _current.Close();
                _current.Dispose();
                _current = null;
            }

            // Resetting to None lets the next Open of any type pass the same-type check.
            MenuType = Type.None;

            _current = null;

            GameMain.I.UIPannel.SetMenuButton(false);
            return true;
        }

        /// <summary>
        /// The action check comes after the child's Update, so a choice made this frame closes the
        /// menu in the same frame. The menu-button check runs even after that Close, and if the
        /// button fired in the same frame, Cancel replaces the chosen action.
        /// </summary>
        public void Update(float delta)
        {
            if(_current != null) {
                _current.Update(delta);

                if(Result.action != Action.None) {
                    Close();
                }
                //メニューボタン押されたら閉じる
                if(GameMain.I.VirtualPad.Trig.Check(VButton.Menu)) {
                    Result.action = Action.Cancel;
                    Close();
                    GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Close, false);
                }
            }
        }

        /// <summary>
        /// Switches to the UI camera before drawing, so the menu is not drawn with whatever camera
        /// the previous renderer left set.
        /// </summary>
        public void Render()
        {
            if(_current != null) {
                //メニューのカメラ
                rGraphics.I.Camera = GameMain.I.UICamera;
                _current.Render();
            }
        }
    }

    //メインメニュー
    public class TopMenuWindow : IMenuWindow
    {
        /// <summary>
        /// The values 0 to 5 match the top list's six rows in order (Menu_001 to Menu_006), because
        /// SelectItem casts the selected row number straight to this enum. None (-1) means the menu
        /// was opened on the top list.
        /// </summary>
        public enum MenuItem
        {
            None = -1,

            Item,
            Foot,
            Addon,
            Option,
            Help,
            Break
        }

        MenuWindow _rootMenu;
        /// <summary>
        /// At most one submenu exists at a time. While it is set, Update and Render skip the top
        /// list and the status window.
        /// </summary>
        IMenuWindow _subMneu;
        StatusWindow _statusWindow;

        public bool IsOpen { get; protected set; }
        public bool IsVisible { get; set; }

        SimpleTextMenu _topMenu = new SimpleTextMenu();

        /// <summary>
        /// The entry requested at construction. When it is not None, closing the submenu also
        /// closes this window and reports Cancel, instead of returning to the top list.
        /// </summary>
        MenuItem _initMenu = MenuItem.None;
        MenuItem _currentMenu = MenuItem.None;

        public TopMenuWindow(MenuWindow menu, bool status) : this(menu, MenuItem.None, status)
        {
        }

        public TopMenuWindow(MenuWindow menu, MenuItem type, bool status)
        {
            _rootMenu = menu;
            _initMenu = type;
            // The status flag decides whether a StatusWindow exists. That also changes what the
            // Break entry does and the second argument given to the item operate menu.
            if(status) {
                _statusWindow = new StatusWindow(menu.Owner);
            }
        }

        ~TopMenuWindow()
        {
            Dispose();
        }

        public void Dispose()
        {
            _topMenu.Dispose();
            if(_subMneu != null) {
                _subMneu.Dispose();
                _subMneu = null;
            }
            if(_statusWindow != null) {
                _statusWindow.Dispose();
                _statusWindow = null;
            }
        }

        /// <summary>
        /// Builds the six-entry top list from text IDs and creates the status window if there is
        /// one. It never reports failure.
        /// </summary>
        public bool Create()
        {
            _topMenu.Initialize(
                1,
                6,
                new rRect(236f, 100f, -1, -1),
                (rAnchor.At)((int)rAnchor.HPos.Left | (int)rAnchor.VPos.Top),
                new TextC[] {
                    TextC.Menu_001,
                    TextC.Menu_002,
                    TextC.Menu_003,
                    TextC.Menu_004,
                    TextC.Menu_005,
                    TextC.Menu_006
                }
            );
            _topMenu.Create();
            if(_statusWindow != null) {
                _statusWindow.Create();
            }
            return true;
        }

        /// <summary>
        /// The top list always opens at row 0. When an initial entry was given, it is selected at
        /// once, which either opens that submenu and closes the list, or reports NoItem or
        /// NoFootItem and closes this window.
        /// </summary>
        public bool Open()
        {
            if(IsOpen) {
                return true;
            }

            IsOpen = true;
            _topMenu.Open(0);
            if(_statusWindow != null) {
                _statusWindow.Open();
            }

            if(_initMenu != MenuItem.None) {
                SelectItem((int)_initMenu);
            }
            _currentMenu = _initMenu;

            return true;
        }

        public bool Close()
        {
            if(!IsOpen) {
                return true;
            }

            IsOpen = false;
            if(_subMneu != null) {
                _subMneu.Close();
                _subMneu.Dispose();
                _subMneu = null;
            }
            _topMenu.Close();
            if(_statusWindow != null) {
                _statusWindow.Close();
            }

            return true;
        }

        /// <summary>
        /// Used by the item and foot submenus to hand over to each other on left or right. The old
        /// submenu is disposed without Close, and the new one is opened through SelectItem.
        /// </summary>
        public void ChangeMenu(MenuItem menu, int option = 0)
        {
            if(_subMneu != null) {
                _subMneu.Dispose();
                _subMneu = null;
            }

            SelectItem((int)menu);
            switch(menu) {
                case MenuItem.Item:
                    // SelectItem has just assigned _subMneu, so the page is applied only when an
                    // item menu was actually created. With no items carried, nothing is set here.
                    if(_subMneu is ItemMenuWindow) {
                        (_subMneu as ItemMenuWindow).PageNo = option;
                    }
                    break;
            }
        }

        public void Update(float dlt)
        {
            if(IsOpen) {
                if(_subMneu != null) {
                    _subMneu.Update(dlt);
                    // A submenu closes itself; its closed state is only noticed here on the next
                    // Update, and it is disposed at that point.
                    if(!_subMneu.IsOpen) {
                        _subMneu.Dispose();
                        _subMneu = null;

                        //初めから呼ばれていたら閉じたら親も閉じる
                        if(_initMenu != MenuItem.None) {
                            // The Cancel written here makes MenuWindow.Update close the root menu.
                            Close();
                            _rootMenu.Result.action = MenuWindow.Action.Cancel;
                        }
                        else {
                            // Reopening at the last selected row puts the cursor back on the entry
                            // the player left from.
                            _topMenu.Open(_topMenu.SelectNo);
                            _currentMenu = MenuItem.None;
                            if(_statusWindow != null) {
                                _statusWindow.Open();
                            }
                        }
                    }
                }
                else {
                    _topMenu.Update(dlt);
                    // A selection opens the matching submenu. If the list closes without a
                    // selection, that counts as backing out of the whole menu.
                    if(_topMenu.IsSelected) {
                        SelectItem(_topMenu.SelectNo);
                    }
                    else if(!_topMenu.IsOpen) {
                        Close();
                        _rootMenu.Result.action = MenuWindow.Action.Cancel;
                    }
                    if(_statusWindow != null) {
                        _statusWindow.Update(dlt);
                    }
                }
            }
        }

        /// <summary>
        /// While a submenu exists, only it is drawn, so the top list and status panel do not show
        /// underneath it.
        /// </summary>
        public void Render()
        {
            if(!IsOpen) {
                return;
            }

            if(_subMneu != null) {
                _subMneu.Render();
            }
            else {
                _topMenu.Render();
                if(_statusWindow != null) {
                    _statusWindow.Render();
                }
            }
        }

        /// <summary>
        /// Opens the submenu for a top-list row or reports why it cannot. Item needs at least one
        /// carried item, Foot needs an ItemObject at the owner's feet, and Break without a status
        /// window writes Save straight into Result. Returns true in every case.
        /// </summary>
        bool SelectItem(int no)
        {
            switch( (MenuItem)no ) {
                case MenuItem.Item:
                    if(0 < _rootMenu.Owner.Status.ItemNum) {
                        // The item submenu gets a use-operate menu, and a callback that copies the
                        // chosen action and both indices into the root Result when the player
                        // confirms.
                        _subMneu = new ItemMenuWindow(this, _rootMenu.Owner, new ItemUseOperateMenuWindow(_rootMenu.Owner, _statusWindow != null));
                        (_subMneu as ItemMenuWindow).OnSelectEvent += (ItemMenuWindow imw) =>
                        {
                            // param1 is the item's list index; param2 comes from the operate menu.
                            var iop = imw.OperateMenu as ItemUseOperateMenuWindow;
                            _rootMenu.Result.action = iop.Action;
                            _rootMenu.Result.param1 = imw.ItemNo;
                            _rootMenu.Result.param2 = iop.ItemNo;
                            return true;
                        };
                        _currentMenu = MenuItem.Item;
                    }
                    else {
                        // A non-None action makes MenuWindow.Update close the root menu on the
                        // same frame.
                        _rootMenu.Result.action = MenuWindow.Action.NoItem;
                        Close();
                    }
                    break;

                case MenuItem.Foot:
                    if(_rootMenu.Owner.FootObject is ItemObject) {
                        _subMneu = new FootMenuWindow(this, _rootMenu.Owner, _rootMenu.Result);
                        _currentMenu = MenuItem.Foot;
                    }
                    else {
                        _rootMenu.Result.action = MenuWindow.Action.NoFootItem;
                        Close();
                    }
                    break;

                case MenuItem.Addon:
                    _subMneu = new AddonMenuWindow(_rootMenu);
                    _currentMenu = MenuItem.Addon;
                    break;

                case MenuItem.Option:
                    _subMneu = new OptionMenuWindow(_rootMenu);
                    _currentMenu = MenuItem.Option;
                    break;

                case MenuItem.Help:
                    _subMneu = new HelpMenuWindow(_rootMenu);
                    _currentMenu = MenuItem.Option;
                    break;

                case MenuItem.Break:
                    if(_statusWindow != null) {
                        _subMneu = new BreakMenuWindow(_rootMenu);
                        _currentMenu = MenuItem.Break;
                    }
                    else {
                        // Returns before the submenu setup below, so the top list and status
                        // window are left as they are.
                        _rootMenu.Result.action = MenuWindow.Action.Save;
                        _rootMenu.Result.param1 = 0;
                        return true;
                    }
                    break;
            }
            
            // The status window is hidden before the submenu is created. The top list is closed
            // only if the submenu's Create succeeds, and a failed Create leaves the submenu
            // unopened.
            if(_subMneu != null) {
                if(_statusWindow != null) {
                    _statusWindow.Close();
                }
                if(_subMneu.Create()) {
                    _subMneu.Open();
                    _topMenu.Close();
                }
            }

            return true;
        }
    }

  	//アイテムメニュー
    public class ItemMenuWindow : IVisibleMenuWindow
    {
        /// <summary>
        /// The action menu shown after an item is picked. The constructor sets its ItemMenu
        /// back-reference to this window.
        /// </summary>
        public ItemOperateMenuWindowBase OperateMenu { get; set; }
        public int ItemNo { get; set; }
        /// <summary>
        /// Write-only. It forwards the page to the list and does nothing before the list exists.
        /// </summary>
        public int PageNo
        {
            set
            {
                if(_itemListMenu != null) {
                    _itemListMenu.PageNo = value;
                }
            }
        }

        public bool IsOpen { get; protected set; }

        /// <summary>
        /// Also toggles the UI panel's sort button, which belongs only to this menu.
        /// </summary>
        public bool IsVisible
        {
            set
            {
                _itemListMenu.IsVisible = value;
                _explainWindow.IsVisible = value;
                GameMain.I.UIPannel.IsSortButtonVisible = value;
            }
        }

        SimpleTextMenu _itemListMenu = new SimpleTextMenu();
        /// <summary>
        /// List is for browsing the items; Use is for while the operate menu handles the picked
        /// item.
        /// </summary>
        enum State
        {
            List,
            Use,
        }

        /// <summary>
        /// Raised on every Update while the operate menu reports a selection. The handler's return
        /// value is ignored.
        /// </summary>
        public event Func<ItemMenuWindow, bool> OnSelectEvent;

        ItemExplainMenuWindow _explainWindow;
        ItemMenuWindow.State _state;

        TopMenuWindow _parent;

        public ItemMenuWindow(TopMenuWindow parent, CharacterBase player, ItemOperateMenuWindowBase operateMenu)
        {
            _parent = parent;

            Player = player;
            OperateMenu = operateMenu;
            OperateMenu.ItemMenu = this;

            _explainWindow = new ItemExplainMenuWindow(player);
        }

        ~ItemMenuWindow()
        {
            Dispose();
        }

        /// <summary>
        /// Closes first so the sort button is hidden, then disposes the owned windows.
        /// </summary>
        public void Dispose()
        {
            Close();
            _itemListMenu.Dispose();
            if(OperateMenu != null) {
                OperateMenu.Dispose();
                OperateMenu = null;
            }
            _explainWindow.Dispose();
        }

        /// <summary>
        /// Builds one list row per carried item, using the equip-marked names, then colours each
        /// row. The list shows 7 rows per page, which matches the /7 page arithmetic in
        /// FootMenuWindow.
        /// </summary>
        public bool Create()
        {
            string[] names = new string[Player.Status.ItemNum];
            for(int i = 0; i < names.Length; ++i) {
                names[i] = GetDisplayName( Player.Status.GetItem(i));
            }
            _itemListMenu.Initialize(1, 7, new rRect(236f, 100f, 400f, -1f), (rAnchor.At)((int)rAnchor.HPos.Left | (int)rAnchor.VPos.Top), true, names);
            _itemListMenu.Create();

            for(int i = 0; i < names.Length; ++i) {
                SetDisplayColor(i);
            }

            _explainWindow.Create();

            return true;
        }

        public bool Open()
        {
            if(IsOpen) {
                return true;
            }
            IsOpen = true;
            _itemListMenu.Open();
            _explainWindow.Open();
            // Shows item 0 at first. TopMenuWindow creates this menu only when the owner carries
            // at least one item, so that index exists.
            _explainWindow.SetItem(Player.Status.GetItem(0));

            GameMain.I.UIPannel.IsSortButtonVisible = true;

            return true;
        }

        public bool Close()
        {
            if(!IsOpen) {
                return true;
            }
            IsOpen = false;
            _itemListMenu.Close();
            _explainWindow.Close();
            GameMain.I.UIPannel.IsSortButtonVisible = false;

            return true;
        }

        public void Update(float dlt)
        {
            if(IsOpen) {
                var pad = GameMain.I.VirtualPad;
                switch(_state) {
                    case State.List:
                        // The explanation follows the cursor on every frame, not just on
                        // selection.
                        _explainWindow.SetItem(Player.Status.GetItem(_itemListMenu.CursorNo));
                        if(_itemListMenu.IsSelected) {  //選んだらアイテムを使う
                            SelectItem(_itemListMenu.SelectNo);
                        }
                        else if(!_itemListMenu.IsOpen) {   //閉じた親メニューも閉じる
                            Close();
                        }
                        else if( 
                            (( _itemListMenu.PageNo == 0 && pad.IsLeft() ) || 
                            ( _itemListMenu.PageNo == _itemListMenu.PageNum - 1 && pad.IsRight() )) &&
                            Player.FootObject != null && Player.FootObject.Type == ObjectType.Item
                        ) {
                            // Pressing left on the first page or right on the last page leaves the
                            // list for the floor item, but only when the object at the player's
                            // feet is an item.
                            _parent.ChangeMenu(TopMenuWindow.MenuItem.Foot);
                        }
                        else if(GameMain.I.VirtualPad.Trig.Check(VButton.Sort)) {  //整頓
                            // Sorting is only done for these two player types. The rows are
                            // re-read from Status afterwards in every case, so labels and colours
                            // match the new order.
                            if(Player is PlayerCharacter) {
                                (Player as PlayerCharacter).PlayerData.SortItem();
                            }
                            else if(Player is DungeonPlayerCharacter) {
                                (Player as DungeonPlayerCharacter).PlayerData.SortItem();
                            }

                            for(int i = 0; i < Player.Status.ItemNum; ++i) {
                                _itemListMenu.SetText(i, GetDisplayName(Player.Status.GetItem(i)));
                                SetDisplayColor(i);
                            }

                            GameMain.I.SoundManager.LoadAndPlay(Sound.SeID.se28, false);

                            // The sort is recorded only while a dungeon manager exists.
                            if(DungeonManager.I != null) {
                                DungeonManager.I.Record(DungeonData.ActionType.Sort, 0, 0);
                            }
                        }
                        break;

                    case State.Use:
                        if(OperateMenu != null) {
                            OperateMenu.Update(dlt);
                        }
                        // After the event, MenuWindow sees the action written to Result and closes
                        // the whole menu.
                        if(OperateMenu.IsSelected) {
                            if(OnSelectEvent != null) {
                                OnSelectEvent(this);
                            }
                        }
                        else if(OperateMenu.IsCanceled || !OperateMenu.IsOpen) {
                            // Backing out returns focus to the list and re-reads every name, so
                            // the equip marks reflect anything that changed. Row colours are not
                            // refreshed here.
                            OperateMenu.Close();
                            _itemListMenu.IsFocus = true;
                            _itemListMenu.Reset();
                            for(int i = 0; i < Player.Status.ItemNum; ++i) {
                                _itemListMenu.SetText(i, GetDisplayName(Player.Status.GetItem(i)));
                            }
                            _state = State.List;
                        }
                        break;
                }
            }
            // The list updates every frame, even while closed or while the operate menu has focus.
            _itemListMenu.Update(dlt);
        }

        public void Render()
        {
            if(!IsOpen) {
                return;
            }
            _itemListMenu.Render();
            switch(_state) {
                case State.Use:
                    if(OperateMenu != null) {
                        OperateMenu.Render();
                    }
                    break;

                case State.List:
                    break;
            }
            _explainWindow.Render();
        }

        /// <summary>
        /// Records the list index for the result, takes focus from the list, and creates and opens
        /// the operate menu fresh for the picked item.
        /// </summary>
        bool SelectItem(int no)
        {
            ItemNo = no;
            _itemListMenu.IsFocus = false;
            var item = Player.Status.GetItem(no);
            OperateMenu.Item = item;
            OperateMenu.Create();
            OperateMenu.Open();
            _state = State.Use;
            return true;
        }

        CharacterBase Player { get; set; }

        /// <summary>
        /// Marks items held in the sword, shield, ring or arrow slot with "E", and pads other names
        /// with two spaces in its place. An equipped sword named X shows as "EX".
        /// </summary>
        string GetDisplayName(IItem item)
        {
            if(item == Player.Status.Sword || item == Player.Status.Shield || item == Player.Status.Ring || item == Player.Status.Arrow) {
                return "E" + item.CatalogName;
            }
            else {
                return "  " + item.CatalogName;
            }
        }

        /// <summary>
        /// The unknown colour takes priority. Otherwise coated items get the coating colour and all
        /// others the normal text colour.
        /// </summary>
        void SetDisplayColor(int idx)
        {
            var item = Player.Status.GetItem(idx);
            _itemListMenu.SetTextColor(idx, item.IsUnknown(Player) ? Data.Def.MenuItemUnknownColor : (!item.IsCoating) ? Data.Def.MenuTextColor : Data.Def.MenuItemCoatingColor);
        }
    } 

  	//足元アイテムメニュー
    public class FootMenuWindow : IVisibleMenuWindow
    {
        static readonly rRect MENU_NAME_RECT = new rRect(236, 100, 400f, 30);

        TopMenuWindow _parentMenu;
        CharacterBase _owner;
        /// <summary>
        /// This is the root menu's Result instance, so writing to it signals MenuWindow directly.
        /// </summary>
        MenuWindow.ActionData _result;

        SimpleTextMenu _nameWindow;
        ItemExplainMenuWindow _explainWindow;
        ItemUseOperateMenuWindow _itemUseMenu;

        /// <summary>
        /// Stays open while either the name row or the use menu is open, so TopMenuWindow keeps it
        /// through the whole use step.
        /// </summary>
        public bool IsOpen
        {
            get { return _nameWindow.IsOpen || (_itemUseMenu != null && _itemUseMenu.IsOpen); }
        }

        public bool IsVisible
        {
            set
            {
                _nameWindow.IsVisible = value;
                _explainWindow.IsVisible = value;
            }
        }

        public FootMenuWindow(TopMenuWindow parent, CharacterBase owner, MenuWindow.ActionData result)
        {
            _parentMenu = parent;
            _owner = owner;
            _result = result;
        }

        ~FootMenuWindow()
        {
            Dispose();
        }

        /// <summary>
        /// Nulls each part after disposing it, so repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if(_itemUseMenu != null) {
                _itemUseMenu.Dispose();
                _itemUseMenu = null;
            }
            if(_nameWindow != null) {
                _nameWindow.Dispose();
                _nameWindow = null;
            }
            if(_explainWindow != null) {
                _explainWindow.Dispose();
                _explainWindow = null;
            }
        }

        /// <summary>
        /// Fails when nothing usable is at the owner's feet. Otherwise it builds a single focused
        /// row with the item's name and selection highlight, plus the explanation panel for that
        /// item.
        /// </summary>
        public bool Create()
        {
            var footItem = _owner.FootObject as ItemObject;
            if(footItem == null) {
                return false;
            }

            _nameWindow = new SimpleTextMenu();
            _nameWindow.Initialize(1, 1, MENU_NAME_RECT, (rAnchor.At)((int)rAnchor.HPos.Left | (int)rAnchor.VPos.Top), new string[] { footItem.Name });
            _nameWindow.Create();
            _nameWindow.IsFocus = true;
            _nameWindow.IsSelectVisible = true;
            SetDisplayColor(footItem.Item);

            if(footItem != null) {
                _explainWindow = new ItemExplainMenuWindow(_owner);
                _explainWindow.Create();
                _explainWindow.SetItem(footItem.Item);
            }

            return true;
        }

        /// <summary>
        /// The result reflects only the name window.
        /// </summary>
        public bool Open()
        {
            if(_explainWindow != null) _explainWindow.Open();
            return _nameWindow.Open();
        }

        public bool Close()
        {
            if(_itemUseMenu != null) {
                _itemUseMenu.Close();
            }
            if(_explainWindow != null) {
                _explainWindow.Close();
            }
            return _nameWindow.Close();
        }

        /// <summary>
        /// While no use menu is open, left or right hands over to the item list when items are
        /// carried. Left opens its last page: 15 items gives (15 - 1) / 7 = 2, the third page, and
        /// 7 items gives page 0. Right opens page 0.
        /// </summary>
        public void Update(float dlt)
        {
            _nameWindow.Update(dlt);
            if(_explainWindow != null ) _explainWindow.Update(dlt);

            if(_itemUseMenu == null) {
                if(GameMain.I.VirtualPad.IsLeft()) {
                    if(0 < _owner.Status.ItemNum) {
                        var popMax = (_owner.Status.ItemNum - 1) / 7;
                        _parentMenu.ChangeMenu(TopMenuWindow.MenuItem.Item, popMax);
                    }
                }
                else if(GameMain.I.VirtualPad.IsRight()) {
                    if(0 < _owner.Status.ItemNum) {
                        _parentMenu.ChangeMenu(TopMenuWindow.MenuItem.Item);
                    }
                }
                else {
                    // The use menu is built only when the owner is a DungeonPlayerCharacter still
                    // standing on an ItemObject. Either way, the name row is reset and loses
                    // focus.
                    if(_nameWindow.IsSelected) {
                        //アイテムを使う
                        var dp = _owner as DungeonPlayerCharacter;
                        if(dp != null) {
                            var mapObj = dp.FootObject;
                            if(mapObj is ItemObject) {
                                var footItem = mapObj as ItemObject;
                                _itemUseMenu = new ItemUseOperateMenuWindow(dp, true);
                                _itemUseMenu.Item = footItem.Item;
                                _itemUseMenu.IsFootItem = true;
                                _itemUseMenu.ItemMenu = this;
                                _itemUseMenu.Create();
                                _itemUseMenu.Open();
                            }
                        }

                        _nameWindow.Reset();
                        _nameWindow.IsFocus = false;
                    }
                    else if(!_nameWindow.IsOpen) {   //閉じた親メニューも閉じる
                        Close();
                    }
                }
            }
            else {
                _itemUseMenu.Update(dlt);
                if(_itemUseMenu.IsSelected) {
                    // param1 = -1 marks the item as coming from the floor rather than the
                    // inventory. MenuWindow closes the menu once it sees the action.
                    _result.action = _itemUseMenu.Action;
                    _result.param1 = -1;
                    _result.param2 = _itemUseMenu.ItemNo;
                }
                else if(!_itemUseMenu.IsOpen) {
                    // Backing out of the use menu returns focus to the name row and re-reads the
                    // floor item's name, since the object there may have changed.
                    _itemUseMenu.Dispose();
                    _itemUseMenu = null;
                    _nameWindow.IsFocus = true;
                    var foot = _owner.FootObject as ItemObject;
                    if(foot != null) {
                        _nameWindow.SetText(0, foot.Name);
                    }
                }
            }
        }

        public void Render()
        {
            _nameWindow.Render();
            if(_explainWindow != null) _explainWindow.Render();
            if(_itemUseMenu != null) _itemUseMenu.Render();
        }

        /// <summary>
        /// Uses the same colour rules as the item list: unknown first, then coated, then normal.
        /// </summary>
        void SetDisplayColor(IItem item)
        {
            _nameWindow.SetTextColor(0, item.IsUnknown(_owner) ? Data.Def.MenuItemUnknownColor : (!item.IsCoating) ? Data.Def.MenuTextColor : Data.Def.MenuItemCoatingColor);
        }
    }
}
