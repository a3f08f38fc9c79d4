/*
 * Builds and drives the in-game touch HUD. Create loads the UI cut sheet and places the side
 * panels, touch buttons and status sprites, then creates the status fonts, so it must run before
 * any status property is set. Button callbacks write virtual button bits into GameMain's
 * VirtualPad, so a touch produces the same input that pad polling does. Status setters cache their
 * last value and redraw text only when it changes. The panel draws itself through the root layer
 * while IsVisible is true, and a nested TransFrame, registered on its own, draws a dark strip
 * behind the status bar while the status is shown.
 */
using System;
using System.Collections.Generic;
using Alvanix.rLib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace JaldaVel
{
    /// <summary>
    /// Update only advances the turn-panel timer, and Render draws the whole cut sprite while the
    /// panel is visible.
    /// </summary>
    public class UIPannel : rIActor, rIRenderer
    {
        public CutSprite UISprite { get { return _ui; } }

        rRenderLayer _layer = new rRenderLayer("UIPanel");
        CutSprite _ui = new CutSprite("UIPannel");
        UIButton _shootBtn = new UIButton();
        UIButton _attackSearchBtn = new UIButton();
        UIButton _stepBtn = new UIButton();
        UIButton _moveBtn = new UIButton();
        UIButton _menuBtn = new UIButton();
        UIButton _RestBtn = new UIButton();
        UIButton _TurnBtn = new UIButton();
        UIButton _sortBtn = new UIButton();
        /// <summary>
        /// Time accumulated from Update's dlt since the turn panel was pressed. A negative value
        /// means idle, and Update adds time only while it is 0 or more.
        /// </summary>
        float _fixCounter = -1f;

        /// <summary>
        /// Counts nested SetBackButton calls, so that SetMenuButton with stack set restores the
        /// Menu cut only when the last of them is undone.
        /// </summary>
        int _backCnt = 0;
        bool _isVisible = false;
        bool _isStatusVisible = true;
        rSprite _menubackSprite = null;
        rSprite _movebackSprite = null;
        /// <summary>
        /// Chooses whether a push on the menu button sends Back or Menu.
        /// </summary>
        bool _isBackButton = false;

        List<rSprite> _statusSprites = new List<rSprite>();

        rFontText _floorFont = null;
        rFontText _levelFont = null;
        rFontText _hpFont = null;
        rFontText _goldFont = null;
        rSprite _goldSprite = null;
        /// <summary>
        /// True while the currency slot shows gold, false while it shows jewels. The Gold and Jewel
        /// setters ignore values for the currency that is not shown.
        /// </summary>
        bool _isGold = true;

        rResourceTag _resTag = new rResourceTag("UIPannel");

        int _floorNumber;
        public int FloorNumber
        {
            set
            {
                // Redraws only on change. A value of 0 or below hides the floor text instead of
                // formatting it.
                if (_floorNumber != value)
                {
                    _floorNumber = value;
                    if (0 < value)
                        _floorFont.Set(
                            string.Format(GameMain.I.TextManager.GetText(JaldaVel.Data.TextC.UI_FloorNumber), _floorNumber),
                            200f, 15f, -100f, rColors.White, _isStatusVisible);
                    else
                        _floorFont.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// The -1 start values make the first real assignment differ from the cache, so the first
        /// set always draws the text.
        /// </summary>
        int _level = -1;
        public int Level
        {
            set
            {
                if (_level != value)
                {
                    _level = value;
                    _levelFont.Set(_level.ToString(), 380f, 15f, -100f, rColors.White, _isStatusVisible);
                }
            }
        }
        int _hp = -1;
        public int Hp
        {
            set
            {
                if (_hp != value)
                {
                    _hp = value;
                    // HP and max HP share one text, so each of the two setters formats both cached
                    // values.
                    _hpFont.Set(
                        string.Format(GameMain.I.TextManager.GetText(JaldaVel.Data.TextC.UI_HP_HPMAX), _hp, _maxHp),
                        570f, 15f, -100f, rColors.White, _isStatusVisible);
                    // Both HP setters also resize the bar through spHPBar, which InitHPBar sets
                    // during Create.
                    SetHPBar(_hp, _maxHp);
                }
            }
        }
        int _maxHp = -1;
        public int MaxHp
        {
            set
            {
                if (_maxHp != value)
                {
                    _maxHp = value;
                    _hpFont.Set(
                        string.Format(GameMain.I.TextManager.GetText(JaldaVel.Data.TextC.UI_HP_HPMAX), _hp, _maxHp),
                        570f, 15f, -100, rColors.White, _isStatusVisible);
                    SetHPBar(_hp, _maxHp);
                }
            }
        }
        int _gold = -1;

        public int Gold
        {
            set
            {
                if (!_isGold)
                    return;
                if (_gold != value)
                {
                    _gold = value;
                    _goldFont.Set(_gold.ToString(), 740f, 15f, -100f, rColors.White, _isStatusVisible);
                    // Sets the x translation to minus the measured text width, so longer numbers
                    // extend leftward.
                    rMatrix4 mtx = _goldFont.Matrix;
                    mtx.M41 = -_goldFont.Bounds.width;
                    _goldFont.Matrix = mtx;
                }
            }
        }

        int _jewel = -1;
        public int Jewel
        {
            get { return _jewel; }
            set
            {
                // Mirrors Gold: jewel values are ignored while the slot shows gold.
                if (_isGold)
                    return;
                if (_jewel != value)
                {
                    _jewel = value;
                    _goldFont.Set(_jewel.ToString(), 740f, 15f, -100f, rColors.White, _isStatusVisible);
                    rMatrix4 mtx = _goldFont.Matrix;
                    mtx.M41 = -_goldFont.Bounds.width;
                    _goldFont.Matrix = mtx;
                }
            }
        }
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // The guard keeps the panel from being registered twice on the root layer, or
                // removed when it is not registered.
                if (_isVisible == value)
                    return;
                _isVisible = value;
                if (value)
                    GameMain.I.RootLayer.Regist(this, 2, "MenuWindow");
                else
                    GameMain.I.RootLayer.Remove(this);
            }
        }

        public bool IsStatusVisible
        {
            get { return _isStatusVisible; }
            set
            {
                // Stored as well as applied, because later font Set calls pass it along and so
                // keep this visibility.
                _isStatusVisible = value;
                _floorFont.IsVisible = value;
                _levelFont.IsVisible = value;
                _hpFont.IsVisible = value;
                _goldFont.IsVisible = value;
                _statusSprites.ForEach(sp => sp.IsVisible = value);
            }
        }
        
        public bool IsSortButtonVisible
        {
            get { return _sortBtn.IsVisible; }
            set { _sortBtn.IsVisible = value; }
        }


        /// <summary>
        /// Set in Create from the width of the left side-panel cut.
        /// </summary>
        public float SidePanelLength { get; protected set; }//side panel length
        
        public UIPannel()
        {
        }
        ~UIPannel()
        {
            Dispose();
        }

        public void Create()
        {
            //Load UI Sprite
            rIFile file = _resTag.Get<rResourceFile>((int)JaldaVel.Data.ResourceID.UI_cut, "Common");
            // Blocks until the cut data is read, because Initialize uses file.Buffer right away.
            file.ReadAllWait();
            rTexture tex = _resTag.Get<rTexture>((int)JaldaVel.Data.ResourceID.UI_tex, "Common");
            // Nearest filtering on all three modes keeps texels unblended when sprites are scaled.
            tex.SetFilter(rTextureFilterMode.Nearest, rTextureFilterMode.Nearest, rTextureFilterMode.Nearest);
            _ui.Initialize(tex, file.Buffer, false);
            //Add side window BG
            rSprite sprite;
            // Side panels use depth -101, buttons and status sprites -100, and overlays such as
            // the HP bar -99, keeping these layers apart.
            sprite = _ui.GetSprite((int)JaldaVel.Data.CommonUICut.SideLeft, rAnchor.At.C, -101f, true);
            sprite = _ui.GetSprite((int)JaldaVel.Data.CommonUICut.SideRight, rAnchor.At.TR, -101f, true);
            // Moves the top-right-anchored right panel to x 960, the right edge of the 960x540
            // virtual screen.
            sprite.Matrix.M41 = 960f;
            SidePanelLength = _ui.GetData((int)JaldaVel.Data.CommonUICut.SideLeft).Width;

            JaldaVel.Data.CommonUICut atak = JaldaVel.Data.CommonUICut.AttackSearchE;
            JaldaVel.Data.CommonUICut rest = JaldaVel.Data.CommonUICut.RestE;

            _shootBtn.SetSprite(_ui, (int)JaldaVel.Data.CommonUICut.Shoot, rAnchor.At.C, -100f);
            // Shoot, Attack and Step each bind both push and hold to the same VButton.
            _shootBtn.SetPushAction(VButton.Shoot, rGraphics.I.Camera);
            _shootBtn.SetHoldAction(VButton.Shoot, rGraphics.I.Camera);
            _attackSearchBtn.SetSprite(_ui, (int)atak, rAnchor.At.C, -100f);
            _attackSearchBtn.SetPushAction(VButton.Attack, rGraphics.I.Camera);
            _attackSearchBtn.SetHoldAction(VButton.Attack, rGraphics.I.Camera);

            _stepBtn.SetSprite(_ui, (int)JaldaVel.Data.CommonUICut.StepPanel, rAnchor.At.C, -100f);
            _stepBtn.SetPushAction(VButton.Step, rGraphics.I.Camera);
            _stepBtn.SetHoldAction(VButton.Step, rGraphics.I.Camera);

            //Move button
            _moveBtn.SetSprite(_ui, (int)JaldaVel.Data.CommonUICut.Controller, rAnchor.At.CB, -100f);
            // A push feeds Repeat and a hold feeds Scan. Both go through VirtualMoveButton, which
            // picks directions from where the touch lies on the pad sprite.
            _moveBtn.SetPushAction(touch => VirtualMoveButton(touch, GameMain.I.VirtualPad.Repeat), rGraphics.I.Camera);
            _moveBtn.SetHoldAction(touch => VirtualMoveButton(touch, GameMain.I.VirtualPad.Scan), rGraphics.I.Camera);
            _movebackSprite = _ui.GetSprite((int)JaldaVel.Data.CommonUICut.Turn, rAnchor.At.CB, -99f, true);

            //Menu button
            _menuBtn.SetSprite(_ui, (int)JaldaVel.Data.CommonUICut.Back, rAnchor.At.CB, -100f);
            // Sets both Trig and Scan, so the same frame sees a new press and a held button.
            // SetMenuButton and SetBackButton decide which button is sent.
            _menuBtn.SetPushAction(touch =>
            {
                VButton b = VButton.Menu;
                if (_isBackButton)
                    b = VButton.Back;
                GameMain.I.VirtualPad.Trig.Set(b);
                GameMain.I.VirtualPad.Scan.Set(b);
            }, rGraphics.I.Camera);
            _RestBtn.SetSprite(_ui, (int)rest, rAnchor.At.C, -100f);
            // Only a hold is bound, and it sets Attack and Dash together in Scan.
            _RestBtn.SetHoldAction(touch =>
            {//Long push or multi push is wait
                GameMain.I.VirtualPad.Scan.Set(VButton.Attack);
                GameMain.I.VirtualPad.Scan.Set(VButton.Dash);
            }, rGraphics.I.Camera);
            _menubackSprite = _ui.GetSprite((int)JaldaVel.Data.CommonUICut.Menu, rAnchor.At.CB, -99f, true);

            GameMain.I.GameData.Option.StepMove = GameMain.I.GameData.Option.StepMove;
            _sortBtn.SetSprite(_ui, (int)JaldaVel.Data.CommonUICut.Sort, rAnchor.At.C, -100f);
            _sortBtn.SetPushAction(VButton.Sort, rGraphics.I.Camera);
            // Stays hidden until a screen turns it on through IsSortButtonVisible.
            IsSortButtonVisible = false;

            //Status //Virtual 960x540
            _statusSprites.Add(sprite = _ui.GetSprite((int)JaldaVel.Data.CommonUICut.Board, rAnchor.At.C, -100f, true));
            _statusSprites.Add(sprite = _ui.GetSprite((int)JaldaVel.Data.CommonUICut.Level, rAnchor.At.C, -100f, true));
            _statusSprites.Add(sprite = _ui.GetSprite((int)JaldaVel.Data.CommonUICut.HPBar, rAnchor.At.C, -99f, true));
            InitHPBar(sprite);
            _statusSprites.Add(sprite = _ui.GetSprite((int)JaldaVel.Data.CommonUICut.HP, rAnchor.At.C, -100f, true));
            _statusSprites.Add(sprite = _ui.GetSprite((int)JaldaVel.Data.CommonUICut.Gold, rAnchor.At.C, -100f, true));
            _goldSprite = sprite;
            _isGold = true;

            // Create Font
            _floorFont = GameMain.I.DefaultFont.CreateFontText(true);
            _levelFont = GameMain.I.DefaultFont.CreateFontText(true);
            _hpFont = GameMain.I.DefaultFont.CreateFontText(true);
            _hpFont.Height /= 2f;
            _goldFont = GameMain.I.DefaultFont.CreateFontText(true);
            // Must run after the four fonts exist, because the setter dereferences each of them.
            // Status starts hidden.
            IsStatusVisible = false;

            // Registered at priority 8 apart from the panel, so the strip follows IsStatusVisible
            // and not IsVisible.
            _transFrame = new TransFrame(this);
            GameMain.I.RootLayer.Regist(_transFrame, 8, "TransFrame");
        }

        public void Dispose()
        {
            // Unregisters the frame before disposing it, so the root layer never renders a
            // disposed frame. Nulling it makes a later Dispose skip this block.
            if (_transFrame != null)
            {
                GameMain.I.RootLayer.Remove(_transFrame);
                _transFrame.Dispose();
                _transFrame = null;
            }

            //Release
            _shootBtn.Dispose();
            _attackSearchBtn.Dispose();
            _stepBtn.Dispose();
            _moveBtn.Dispose();
            _TurnBtn.Dispose();
            _menuBtn.Dispose();
            _RestBtn.Dispose();
            _ui.Dispose();
            _resTag.Free();

            _floorFont.Dispose();
            _levelFont.Dispose();
            _hpFont.Dispose();
            _goldFont.Dispose();
        }

        public void SetMenuButton(bool stack = false)
        {
            // With stack set, the count decides when to revert: after two SetBackButton calls it
            // is 2, the first SetMenuButton(true) leaves 1 and returns, and the second reaches 0
            // and shows Menu. Without stack, the count is reset at once.
            _backCnt--;
            if (stack && 0 < _backCnt)
                return;
            _backCnt = 0;
            var dt = _ui.GetData((int)JaldaVel.Data.CommonUICut.Menu);
            // The menu state shows the Menu cut; SetBackButton shows the Back cut.
            _menubackSprite.SetTexture(_ui.Sprite.Texture, (int)dt.Left, (int)dt.Width, (int)dt.Top, (int)dt.Height, false);
            _isBackButton = false;
        }
        public void SetBackButton(bool stack = false)
        {
            _backCnt++;
            var dt = _ui.GetData((int)JaldaVel.Data.CommonUICut.Back);
            _menubackSprite.SetTexture(_ui.Sprite.Texture, (int)dt.Left, (int)dt.Width, (int)dt.Top, (int)dt.Height, false);
            _isBackButton = true;
        }
        /// <summary>
        /// Restores step mode: the move overlay shows the Turn cut, and the step button shows
        /// StepPanel with Step push and hold, replacing the turn-panel actions set by
        /// SetDirectMoveType.
        /// </summary>
        public void SetStepMoveType()
        {
            var dt = _ui.GetData((int)JaldaVel.Data.CommonUICut.Turn);
            _movebackSprite.SetTexture(_ui.Sprite.Texture, (int)dt.Left, (int)dt.Width, (int)dt.Top, (int)dt.Height, false);
            dt = _ui.GetData((int)JaldaVel.Data.CommonUICut.StepPanel);
            _stepBtn.Sprite.SetTexture(_ui.Sprite.Texture, (int)dt.Left, (int)dt.Width, (int)dt.Top, (int)dt.Height, false);
            _stepBtn.SetPushAction(VButton.Step, rGraphics.I.Camera);
            _stepBtn.SetHoldAction(VButton.Step, rGraphics.I.Camera);
        }
        /// <summary>
        /// Turns the step button into a turn panel. A push triggers Fix and starts _fixCounter, and
        /// a hold keeps Fix set. On release, a touch shorter than 0.2 also triggers AutoTurn: for
        /// example, a push, one Update of 0.1, then a release gives 0.1 &lt; 0.2, so AutoTurn
        /// fires.
        /// </summary>
        public void SetDirectMoveType()
        {
            var dt = _ui.GetData((int)JaldaVel.Data.CommonUICut.Move);
            _movebackSprite.SetTexture(_ui.Sprite.Texture, (int)dt.Left, (int)dt.Width, (int)dt.Top, (int)dt.Height, false);
            dt = _ui.GetData((int)JaldaVel.Data.CommonUICut.TurnPanel);
            _stepBtn.Sprite.SetTexture(_ui.Sprite.Texture, (int)dt.Left, (int)dt.Width, (int)dt.Top, (int)dt.Height, false);
            _stepBtn.SetPushAction((touch) => 
            {
                GameMain.I.VirtualPad.Trig.Set(VButton.Fix);
                _fixCounter = 0f;
            }, rGraphics.I.Camera);
            _stepBtn.SetHoldAction(VButton.Fix, rGraphics.I.Camera);
            _stepBtn.SetReleaseAction(touch => 
            {
                if (_fixCounter < 0.2f)
                    GameMain.I.VirtualPad.Trig.Set(VButton.AutoTurn);
                // Going back to -1 stops Update from counting until the next push.
                _fixCounter = -1f;
            }, rGraphics.I.Camera);

        }

        /// <summary>
        /// Switches the currency slot to the gold cut and redraws the cached gold. _isGold must be
        /// set first, or the Gold setter returns early.
        /// </summary>
        public void SetGold()
        {
            var dt = _ui.GetData((int)JaldaVel.Data.CommonUICut.Gold);
            _goldSprite.SetTexture(_ui.Sprite.Texture, (int)dt.Left, (int)dt.Width, (int)dt.Top, (int)dt.Height, false);
            _isGold = true;
            int setValue = _gold;
            // Clearing the cache defeats the setter's equality check: with _gold at 500 it becomes
            // -1, so assigning 500 counts as a change and redraws.
            _gold = -1;
            Gold = setValue;
        }

        public void SetJewel()
        {
            var dt = _ui.GetData((int)JaldaVel.Data.CommonUICut.Jewel);
            _goldSprite.SetTexture(_ui.Sprite.Texture, (int)dt.Left, (int)dt.Width, (int)dt.Top, (int)dt.Height, false);
            _isGold = false;
            int setValue = _jewel;
            _jewel = -1;
            Jewel = setValue;
        }

        /// <summary>
        /// IActor
        /// </summary>
        public void Update(float dlt)
        {
            // Counts only between a turn-panel push and its release.
            if (0f <= _fixCounter)
                _fixCounter += dlt;
        }

        public void Render()
        {
            if (_isVisible)
            {
                // Switches to the UI camera before drawing, so the HUD uses screen-space
                // coordinates whatever camera was active.
                rGraphics.I.Camera = GameMain.I.UICamera;
                _ui.Render();
            }
        }

        /// <summary>
        /// Splits the touched sprite's screen rectangle into a 3x3 grid and sets directions on the
        /// given snapshot. Column 0 or 2 sets Left or Right, and row 0 or 2 sets Up or Down, so
        /// corner cells set two directions and the center cell sets none.
        /// </summary>
        void VirtualMoveButton(rTouchControllData data, VButtonData btn)
        {
            rRect range = data.target.Camera.AllMatrix.TransformPoint(data.target.Collider.rect);
            float x = range.x;
            float y = range.y;
            float w3 = range.width / 3f;
            float h3 = range.height / 3f;

            // For example, a range at x 100 with width 300 gives w3 = 100. A touch at x 150 gives
            // tx 0 (Left), at 250 gives 1 (no horizontal direction) and at 350 gives 2 (Right).
            int tx = (int)((data.touch.position.x - x) / w3);
            int ty = (int)((data.touch.position.y - y) / h3);
            if (tx == 0)
                btn.Set(VButton.Left);
            else if (tx == 2)
                btn.Set(VButton.Right);
            if (ty == 0)
                btn.Set(VButton.Up);
            else if (ty == 2)
                btn.Set(VButton.Down);
            // With the StepMove option on, every cell except the center also sets Fix.
            if (GameMain.I.GameData.Option.StepMove)
            {
                if (tx != 1 || ty != 1)
                    btn.Set(VButton.Fix);
            }
        }

        rSprite spHPBar;
        float HPBarCutLen;
        float HPBarTexLen;
        /// <summary>
        /// Records the full bar's width in texture coordinates and its full x scale, so that
        /// SetHPBar can shrink both in the same proportion.
        /// </summary>
        public void InitHPBar(rSprite sp)
        {
            spHPBar = sp;
            HPBarCutLen = sp.Verticies.Tex[2].x - sp.Verticies.Tex[0].x;
            HPBarTexLen = sp.Matrix.M11;
        }

        /// <summary>
        /// Crops the texture and scales the sprite by HP/MaxHP. For example, with a cut length of
        /// 200, HP 30 and MaxHP 120, the right texture edge becomes start + 50 and M11 a quarter of
        /// its full value.
        /// </summary>
        public void SetHPBar(int HP, int MaxHP)
        {
            // Clamps overflowing HP, so the bar never draws wider than its full length.
            if (HP > MaxHP)
                HP = MaxHP;
            float st = spHPBar.Verticies.Tex[0].x;
            spHPBar.Verticies.Tex[2].x = st + (HPBarCutLen * HP / MaxHP);
            spHPBar.Verticies.Tex[3].x = st + (HPBarCutLen * HP / MaxHP);
            spHPBar.Matrix.M11 = HPBarTexLen * HP / MaxHP;
            // Marks the sprite as changed after its vertices were edited directly.
            spHPBar.IsUpdate = true;
        }

        TransFrame _transFrame;
        /// <summary>
        /// Draws a half-transparent black strip, 50 high and as wide as the target screen, at depth
        /// -101 whenever the owning panel's status is visible.
        /// </summary>
        class TransFrame : rIRenderer
        {
            UIPannel _pannel;
            public TransFrame(UIPannel pannel)
            {
                _pannel = pannel;
            }
            public void Dispose()
            {
            }

            public void Render()
            {
                if (_pannel.IsStatusVisible)
                {
                    rGraphics.I.Camera = GameMain.I.UICamera;
                    // Push and pop restore the previous state, so enabling alpha blending does not
                    // leak into later renderers.
                    rGraphics.I.PushRenderState();
                    rGraphics.I.AlphaBlend = true;
                    rGraphicsUtil2D.FillRect(0f, 0f, -101f, rGraphics.I.TargetScreenSize.x, 50f, new rVector4(0f, 0f, 0f, 0.5f));
                    rGraphics.I.PopRenderState();
                }
            }
        }
    }
}
