/*
 * Drives the warehouse screen: a top menu for take-in and take-out, an explanation window, a
 * window showing stored count against capacity, and a WarehouseWindow that moves items. MenuType
 * is the state: in Top, a selection opens the warehouse window on the player's items or on
 * storage, and closing the top menu with no selection closes the whole menu. When the warehouse
 * window closes, the screen returns to Top and recomputes which choices are usable. Create has to
 * run before Open, Update and Render, which use the windows it builds. Setting IsVisible adds the
 * menu to the root layer or removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

using Alvanix;
using Alvanix.rLib;

using JaldaVel.Data;

namespace JaldaVel
{
    public class WarehouseMenu : rIRenderer, IDisposable, rIActor
    {
        /// <summary>
        /// Size of the top take-in/take-out menu.
        /// </summary>
        static readonly rRect MENU_BRANCH_RECT = new rRect(230, 100);
        /// <summary>
        /// Position and size of the explanation window.
        /// </summary>
        protected static readonly rRect EXPLAIN_RECT = new rRect(180, 410, 600, 120);

        public const int DEPTH_BG = -200;

        SimpleTextMenu _topMenu;
        SimpleTextMenu _explainWindow;
        SimpleTextMenu _capacityWindow;
        WarehouseWindow _warehouseWindow;

        bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Returning early on an unchanged value keeps the menu from being registered with
                // the root layer twice.
                if (_isVisible == value)
                {
                    return;
                }
                _isVisible = value;
                if (value)
                {
                    GameMain.I.RootLayer.Regist(this, 4, "MenuWindow");
                }
                else
                {
                    GameMain.I.RootLayer.Remove(this);
                }
            }
        }

        public ActionData Result { get; protected set; }
        public bool IsOpen { get; protected set; }

        public Type MenuType { get; protected set; }
        public CharacterBase Owner { get; protected set; }

        public WarehouseMenu(CharacterBase owner)
        {
            Owner = owner;
            Result = new ActionData();
        }

        /// <summary>
        /// Each window is disposed only if it exists, and the whole "warehouse" resource group is
        /// freed, which includes the background texture loaded in Create.
        /// </summary>
        public void Dispose()
        {
            if (BGSprite != null)
            {
                BGSprite.Dispose();
                BGSprite = null;
            }

            if (_topMenu != null)
            {
                _topMenu.Dispose();
                _topMenu = null;
            }

            if (_explainWindow != null)
            {
                _explainWindow.Dispose();
                _explainWindow = null;
            }

            if (_capacityWindow != null)
            {
                _capacityWindow.Dispose();
                _capacityWindow = null;
            }

            if (_warehouseWindow != null)
            {
                _warehouseWindow.Dispose();
                _warehouseWindow = null;
            }

            rResourceManager.I.FreeGroup("warehouse");
            Result = null;

            GameMain.I.UIPannel.SetMenuButton(false);
        }

        rTexture BGTexture;
        rSprite BGSprite;

        /// <summary>
        /// The background sprite is scaled to the texture's size through the matrix diagonal,
        /// shifted 160 in x and drawn at DEPTH_BG.
        /// </summary>
        public bool Create()
        {
            BGTexture = rResourceManager.I.Get<rTexture>((int)ResourceID.Image_Warehouse, "Common", "warehouse");

            BGSprite = new rSprite(true);
            BGSprite.SetRectVertex(rAnchor.At.CENTER, true);
            BGSprite.SetColor(new rVector4(1.0f, 1.0f, 1.0f, 1.0f));

            var matrix = rMatrix4.Identity;
            matrix.M11 = BGTexture.width;
            matrix.M22 = BGTexture.height;
            matrix.M41 = 160;
            matrix.M42 = 0;
            matrix.M43 = DEPTH_BG;
            BGSprite.Matrix = matrix;

            BGSprite.SetTextureRect(BGTexture, 0, BGTexture.width, 0, BGTexture.height);
            BGSprite.Shader = rGraphics.I.SpriteColorShader;

           

            _topMenu = new SimpleTextMenu();
            _topMenu.Initialize(1, -1, MENU_BRANCH_RECT, rAnchor.At.CENTER,
                 TextEC.WerehouseMenu_TakeIn,
                TextEC.WerehouseMenu_TakeOut
                );
            _topMenu.Create();

            // Capacity text is formatted with the stored item count and the storage capacity.
            string capacity = string.Format(GameMain.I.TextManager.GetText(TextEC.WarehouseMenu_Capacity), GameMain.I.GameData.Town.StorageItems.Count, GameMain.I.GameData.Town.StorageCapacity);

            _capacityWindow = new SimpleTextMenu();
            _capacityWindow.Initialize(1, -1, new rRect(580, 50), rAnchor.At.CENTER, capacity);
            _capacityWindow.Create();

            _explainWindow = new SimpleTextMenu();
            _explainWindow.Initialize(1, 1, EXPLAIN_RECT, rAnchor.At.CENTER,
                TextEC.WerehouseMenuExplain_TakeIn
                );
            _explainWindow.Create();
            // The explanation and capacity windows only display text, so they take no focus and
            // show no cursor.
            _explainWindow.IsFocus = false;
            _explainWindow.IsSelectVisible = false;


            _warehouseWindow = new WarehouseWindow(Owner);


            GameMain.I.UIPannel.SetBackButton(false);

            return true;
        }

        /// <summary>
        /// Entry 0 (take in) is usable only when the owner holds items, and entry 1 (take out) only
        /// when storage holds any.
        /// </summary>
        public bool Open()
        {
            IsOpen = true;
            MenuType = Type.Top;

            _topMenu.Open();
            _explainWindow.Open();
            _capacityWindow.Open();
            _capacityWindow.IsFocus = false;
            _capacityWindow.IsSelectVisible = false;

            bool b = Owner.Status.ItemNum>0;
            _topMenu.SetUsable(0, b);
            b = GameMain.I.GameData.Town.StorageItems.Count>0;
            _topMenu.SetUsable(1, b);

          

            return true;
        }

        public bool Close()
        {
            // Closing twice does nothing the second time.
            if (!IsOpen)
            {
                return true;
            }

            IsOpen = false;
            MenuType = Type.None;
            _topMenu.Close();
            _explainWindow.Close();
            _capacityWindow.Close();
            return true;
        }

        public void Update(float delta)
        {
            switch (MenuType)
            {
                case Type.Top:
                    _topMenu.Update(delta);
                    _explainWindow.Update(delta);
                    _capacityWindow.Update(delta);
                    // The explanation text ID is offset by the cursor index from the take-in
                    // entry, so cursor 1 shows the text that follows it.
                    _explainWindow.SetText(0, TextEC.WerehouseMenuExplain_TakeIn + _topMenu.CursorNo);

                    if (_topMenu.IsSelected)
                    {
                        // Entry 0 moves the owner's items into storage; any other entry moves
                        // stored items out. The top menu and the explanation close while the
                        // warehouse window is shown.
                        if (_topMenu.SelectNo == 0)
                        {
                            _warehouseWindow.ItemSource = WarehouseWindow.Source.Player;
                            _warehouseWindow.Create();
                            _warehouseWindow.Open();
                            MenuType = Type.TakeIn;
                        }
                        else
                        {
                            _warehouseWindow.ItemSource = WarehouseWindow.Source.Warehouse;
                            _warehouseWindow.Create();
                            _warehouseWindow.Open();
                            MenuType = Type.TakeOut;
                        }
                        _topMenu.Close();
                        _explainWindow.Close();
                    }
                    else if (!_topMenu.IsOpen)
                    {
                        // The top menu closed with no selection, so the whole warehouse menu
                        // closes.
                        Close();    
                    }
                    break;


                case Type.TakeIn:
                case Type.TakeOut:

                    _warehouseWindow.Update(delta);

                    // When the warehouse window sets UpDateNum, the flag is reset and the capacity
                    // text is rebuilt from the current storage count.
                    if (_warehouseWindow.UpDateNum)
                    {
                        _warehouseWindow.UpDateNum = false;
                        string capacity = string.Format(GameMain.I.TextManager.GetText(TextEC.WarehouseMenu_Capacity), GameMain.I.GameData.Town.StorageItems.Count, GameMain.I.GameData.Town.StorageCapacity);
                        
                        _capacityWindow.SetText(0, capacity);
                    }

                    

                    if (!_warehouseWindow.IsOpen)
                    {
                        // Items may have moved, so usability of both entries is recomputed before
                        // the top menu is shown again.
                        _topMenu.Open();
                        _explainWindow.Open();
                        MenuType = Type.Top;
                        bool b = Owner.Status.ItemNum > 0;
                        _topMenu.SetUsable(0, b);
                        b = GameMain.I.GameData.Town.StorageItems.Count > 0;
                        _topMenu.SetUsable(1, b);


                    }
                    break;
            }
        }

        public void Render()
        {
            // The background and capacity window are drawn in every state; the other windows
            // depend on MenuType.
            BGSprite.Render();
            _capacityWindow.Render();
            switch (MenuType)
            {
                case Type.Top:
                    _topMenu.Render();
                    _explainWindow.Render();
                    break;


                case Type.TakeIn:
                case Type.TakeOut:
                    _warehouseWindow.Render();
                    break;
            }
        }

        public class ActionData
        {
            public System.Action action;
            public int param1;
            public int param2;
        }

        /// <summary>
        /// Update and Render act on Top, TakeIn and TakeOut; None draws only the background and the
        /// capacity window.
        /// </summary>
        public enum Type
        {
            None,
            Top,
            TakeIn,
            TakeInExchange,
            TakeOut,
        }
    }
}
