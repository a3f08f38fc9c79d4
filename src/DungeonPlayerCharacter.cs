/*
 * Drives the player-controlled dungeon character. The constructor builds its status, renderers and
 * item-name tracking from PlayerData. Each turn, the Turn coroutine polls the
 * DungeonPlayerController and the replay-aware input, then runs menus, item actions, attacks,
 * talk, search or movement, and records most resolved actions with DungeonManager so replays and
 * backup loading can repeat them. Update runs every frame for controller polling, hallucination
 * swaps and the search bump, while FinishTurn applies hunger, death and recovery. Cook effects are
 * expanded by GetCookEffectFunction and applied on attack, defense and death. Dispose releases
 * what the constructor registered.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    /// <summary>
    /// Player specialisation of DungeonCharacter. It owns a PlayerStatus, a controller bound to the
    /// virtual pad, an ItemNameManager and a ConditionRenderer registered on the root layer, and it
    /// overrides turn, defense, kill and death handling.
    /// </summary>
    public class DungeonPlayerCharacter : DungeonCharacter
    {
    #region Field
        /// <summary>
        /// Chosen in the constructor and used only there, to look up the player's render data in
        /// the character database.
        /// </summary>
        private Data.CharacterID _characterID;
        /// <summary>
        /// Typed copy of the status, so player-only members (equip slots, satiety, cook-related
        /// flags) can be reached without casting Status.
        /// </summary>
        private PlayerStatus _status;
        /// <summary>
        /// Shows the player's conditions. It is registered on GameMain.I.RootLayer in the
        /// constructor, and Dispose must remove it from there before disposing it.
        /// </summary>
        private ConditionRenderer _conditionRenderer;
        /// <summary>
        /// Holds the IsTrip value seen on the previous Update. Comparing it with the current status
        /// lets Update act only on the frame the hallucination starts or ends, rather than
        /// re-randomising every frame.
        /// </summary>
        private bool _trip;
        private TurnProcessor<bool> _turn = new TurnProcessor<bool>();
    #endregion
    #region Controller
        /// <summary>
        /// Translates virtual pad input into player intents (dash, menu, attack, talk, search,
        /// move, wait). It is created with this character and GameMain.I.VirtualPad.
        /// </summary>
        private DungeonPlayerController Controller { get; set; }
    #endregion
    #region Property
        public PlayerData PlayerData { get; protected set; }
        public override CharacterStatus Status { get { return _status; } }
        /// <summary>
        /// Forwards to the controller, so setting this from Defend or FinishTurn stops an ongoing
        /// dash at the input level.
        /// </summary>
        public bool IsDash { get { return Controller.IsDash; } set { Controller.IsDash = value; } }
        /// <summary>
        /// Reset at the start of every Turn. It becomes true only when the Wait command is used
        /// with no other character nearby (see MaybeColleague).
        /// </summary>
        public bool IsWait { get; protected set; }
        public ItemNameManager ItemNameManager { get; protected set; }
        /// <summary>
        /// Also reports movement while either search easing is running, so callers that wait on
        /// IsMove also wait for the search bump to finish.
        /// </summary>
        public override bool IsMove { get { return base.IsMove || _searchEaseX.IsExecuting || _searchEaseY.IsExecuting; } }
        #endregion
        #region Delegate
        /// <summary>
        /// True for any character other than this one whose Chebyshev distance is below 5. Example:
        /// an offset of (4, -2) gives max(4, 2) = 4, so it counts; an offset of (5, 0) does not.
        /// Team is not checked.
        /// </summary>
        private bool MaybeColleague(CharacterBase c) { return (this != c && Math.Max(Math.Abs(c.Pos.x - Pos.x), Math.Abs(c.Pos.y - Pos.y)) < 5); }
        /// <summary>
        /// Thin wrapper over base.Message, used for the attack announcement in Turn.
        /// </summary>
        private void ChangeStatus(TextD id, object[] param) { base.Message(id, param); }
        #endregion
        #region SearchEasing
        /// <summary>
        /// Horizontal and vertical offsets for the bump shown when searching. They are set by
        /// SetSearchEase, advanced in Update, and read through IsMove.
        /// </summary>
        private rEasing _searchEaseX = new rEasing(EasingType.Boomerang);
        private rEasing _searchEaseY = new rEasing(EasingType.Boomerang);
        #endregion
        #region Method
        #region Constructor
        /// <summary>
        /// The base is given 0 and the floor, and _floor is used below, so the base constructor
        /// must run first. Field setup, renderer and item-name creation come before
        /// FirstCookEffect, which writes into Status.
        /// </summary>
        public DungeonPlayerCharacter(PlayerData data, FloorManager floor)
            : base(0, floor)
        {
            Type = ObjectType.Player;
            _status = new PlayerStatus(data);
            PlayerData = data;
            Controller = new DungeonPlayerController(this, GameMain.I.VirtualPad);

            Priority = 0;
            Team = Team.Player;
            Name = data.Name;
            Size = new rVector2(48, 48);
            Speed = 0.2f;
            #region Renderer
            _characterID = Data.CharacterID.Player;
            _renderer = new DungeonPlayerRenderer(this, GameMain.I.Database.CharacterDB.GetData((int)_characterID));
            #endregion
            #region Item
            // Needs the floor's map-object manager, so it can only be created after the base
            // constructor has stored _floor.
            ItemNameManager = new ItemNameManager(this, _floor.MapObjectManager);
            #endregion
            #region Condition
            _conditionRenderer = new ConditionRenderer(_status.Condition);
            // This registration is undone only in Dispose; a player that is never disposed stays
            // attached to the root layer.
            GameMain.I.RootLayer.Regist(_conditionRenderer, 1, "Condition");
            #endregion
            // Applies cook effects that act once, for the whole life of this character, as opposed
            // to those triggered per attack or defense.
            FirstCookEffect();
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Each resource is nulled after release, so a second Dispose call skips it. base.Dispose
        /// runs last, after the player-owned objects are gone.
        /// </summary>
        public override void Dispose()
        {
            #region Item
            if (ItemNameManager != null)
            {
                ItemNameManager.Dispose();
                ItemNameManager = null;
            }
            #endregion
            #region Condition
            if (_conditionRenderer != null)
            {
                // Removed from the layer before disposal, so the layer never holds a disposed
                // renderer.
                GameMain.I.RootLayer.Remove(_conditionRenderer);
                _conditionRenderer.Dispose();
                _conditionRenderer = null;
            }
            #endregion
            base.Dispose();
        }
        #endregion
        #region Player Action
        /// <summary>
        /// Clears the curse so an equipped item can be unequipped. If the item is in one of the
        /// four equip slots it is unequipped, and then the base removes it from the inventory. A
        /// null item does nothing.
        /// </summary>
        public override void LoseItem(IItem item)
        {
            if (item == null) return;
            item.IsCursed = false;
            if (_status.Sword == item) item.Equip(this, false);
            else if (_status.Shield == item) item.Equip(this, false);
            else if (_status.Arrow == item) item.Equip(this, false);
            else if (_status.Ring == item) item.Equip(this, false);
            base.LoseItem(item);
        }
        /// <summary>
        /// アイテムの名称を把握済みに
        /// </summary>
        /// <param name="item"></param>
        public override void IdentifyItemName(IItem item)
        {
            // The true flag is passed here, whereas InitUnknownNameData passes false when naming
            // items already in stock.
            ItemNameManager.IdentifyItemName(item, true);
        }

        /// <summary>
        /// Called on incoming attack information. When a cook effect is active (type not 0), every
        /// FunctionInfo it expands to is executed. Each success consumes the effect once through
        /// ExertCookEffect, and the result is true if at least one succeeded. Unlike Defend, it
        /// does not stop at the first success.
        /// </summary>
        public override bool RecipeFunction(AttackInformation info, CharacterBase attacker)
        {
            bool ret = false;
            RecipeFunctionData function = PlayerData.CookEffect;
            // A type value of 0 means no cook effect is active; GetCookEffectFunction would yield
            // nothing for it anyway.
            if ((int)function.Type != 0)
            {
                IFunction imp = new FunctionForAttack(null, this, info);
                foreach (FunctionInfo func in GetCookEffectFunction(function))
                {
                    if (imp.Execute(func))
                    {
                        PlayerData.ExertCookEffect();
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 未識別データ初期化
        /// </summary>
        public void InitUnknownNameData(bool stockGiven)
        {
            // Resets the unknown-name tables first. Then either every carried item, scanned by
            // index up to ItemNum, has its shown name set, or all shown names are refreshed.
            ItemNameManager.InitUnknownNameData();
            if (stockGiven)
                for (int i = 0; Status.ItemNum > i; ++i)
                    ItemNameManager.IdentifyItemName(Status.GetItem(i), false);
            else
                ItemNameManager.ResetItemName();
        }
        /// <summary>
        /// 対象のアイテムに名称を設定する
        /// </summary>
        /// <param name="item"></param>
        /// <param name="name"></param>
        public void NameItem(IItem item, string name)
        {
            // The name is written both into this character's PlayerData and into the global game
            // data player, then all shown names are refreshed before this item's name is set
            // again.
            PlayerData.SetUndefinedItemName(item.Type, item.ID, name);
            GameMain.I.GameData.Player.SetUndefinedItemName(item.Type, item.ID, name);
            ItemNameManager.ResetItemName();
            ItemNameManager.SetItemName(item);
        }
        #endregion
        #region Floor Action
        /// <summary>
        /// 階層から抜け出せるか判定
        /// </summary>
        /// <returns></returns>
        public bool BreakOut()
        {
            // イベントなどの例外は無視して抜け出せる
            return _floor.BreakOut();
        }

        /// <summary>
        /// Silent mode is on for the whole reset, so re-equipping does not print messages. The
        /// status is reset before re-equipping, so each equipped item's effect is applied again on
        /// top of the fresh status.
        /// </summary>
        public void FloorReset()
        {
            IsSilentMode = true;
            // Knowledge of map layout, enemies and items is cleared for the new floor.
            DungeonMap.IsGraspMap = DungeonMap.IsGraspEnemy = DungeonMap.IsGraspItem = false;
            _status.FloorReset();
            ReEquip(Status.Sword, false);
            ReEquip(Status.Shield, false);
            ReEquip(Status.Arrow, false);
            ReEquip(Status.Ring, false);
            ItemNameManager.ResetItemName();
            IsSilentMode = false;
        }
        #endregion
        #region Update
        /// <summary>
        /// Runs every frame, not once per turn. Controller polling, the hallucination swap and the
        /// search bump always run. Only base.Update is skipped while the status is paused.
        /// </summary>
        public override void Update(float dlt)
        {
            Controller.Update();
            #region Trip
            // Hallucination begins on the first frame IsTrip is true. Map objects take random icon
            // cuts in the range 22–38. Other characters take a random database character whose
            // FieldAnime is FieldChara. When IsTrip turns false, all of it is undone.
            if (_trip == false && _status.IsTrip == true)
            {
                // Every map object gets a random icon cut from the random source, so the fake
                // looks differ each time the state starts.
                foreach (MapObjectBase obj in MapObjectManager.GetEnumerable())
                    obj.Mimic((IconSymbolCut)rRandom.sCommon.Next(22, 38));
                foreach (CharacterBase chara in _floor.CharaManager.GetEnumerable())
                {
                    if (this != chara)
                    {
                        Data.Character character;
                        do
                        {
                            // Retries until a character with field animation is drawn. This
                            // requires at least one such ID in the range 1–23.
                            character = GameMain.I.Database.CharacterDB.GetData(rRandom.sCommon.Next(1, 23));
                        } while (character.FieldAnime != FieldAnimeID.FieldChara);
                        // Replaces only the shown renderer; MimicOff below restores the real one.
                        // The player itself is skipped.
                        chara.Mimic(new FieldCharacterRenderer(chara, character));
                    }
                }
                // Set only after all objects and characters have been swapped, so this branch runs
                // once per start of the hallucination.
                _trip = true;
            }
            else if (_trip == true && _status.IsTrip == false)
            {
                // MimicOff is called on every object and character, including the player, which
                // was never mimicked.
                foreach (MapObjectBase obj in MapObjectManager.GetEnumerable())
                    obj.MimicOff();
                foreach (CharacterBase chara in _floor.CharaManager.GetEnumerable())
                    chara.MimicOff();
                _trip = false;
            }
            #endregion
            #region Searching
            // While either search easing runs, both are advanced by the frame time and their
            // current values are applied as the renderer's delta offset. The renderer is then
            // re-placed at RenderPos so the offset shows this frame.
            if ((_searchEaseX.IsExecuting | _searchEaseY.IsExecuting) == true)
            {
                _searchEaseX.Add(dlt);
                _searchEaseY.Add(dlt);
                CurrentRenderer.DeltaPosition = new rVector2(_searchEaseX.Current, _searchEaseY.Current);
                CurrentRenderer.SetPosition(RenderPos);
            }
            #endregion
            if (Status.IsPause == true)
            {
                // 停止しているときはここから動かない…
                return;
            }
            
            base.Update(dlt);
        }

        /// <summary>
        /// Coroutine driven by the turn system. Each yield return false waits one frame, and yield
        /// break ends the player's turn. Sleep or pause ends the turn at once, with no action and
        /// nothing recorded.
        /// </summary>
        public override IEnumerator<bool> Turn()
        {
            IsWait = false;
            if (Status.IsSleep || Status.IsPause)
            {
                // 寝てるか停止中…
                yield break;
            }
            // A dash in progress keeps moving in the current facing without reading new input,
            // then runs the foot process with dash set.
            if (Controller.Dash())
            {// ダッシュぽ
                Move(Dir);
                foreach (bool value in FootProcess(true))
                    yield return value;
            }
            else
            {// まっとぅん
                // isMenuShot and arrow carry state from the Shoot menu action to the attack
                // handling later in the same loop pass, so they are declared outside the loop.
                bool isMenuShot = false;
                ItemArrow arrow = null;
                Controller.TurnUpdate();
                // The body repeats while Input.Update returns false, and each pass checks menu,
                // wait, attack, talk, search and move in that order. During replay or backup
                // loading the input source is told so, and GetMenuAction supplies recorded menu
                // actions instead of the window.
                while (DungeonManager.I.Input.Update(DungeonManager.I.IsLoadingBackup || DungeonManager.I.IsReplay) == false)
                {// 入力するまで待つぽ
                    // Target locking is allowed only during live play.
                    Controller.IsEnableLock = (DungeonManager.I.IsLoadingBackup || DungeonManager.I.IsReplay) == false;
                    MenuWindow.Type menu = MenuWindow.Type.None;
                    if (Controller.Menu(ref menu))
                    {// メニュー開くよ
                        {// 右足の位置のアイテムに名称設定はどうかしら
                            iMapObject footobj = FootObject;
                            if ((footobj != null) && (footobj.Type == ObjectType.Item))
                                ItemNameManager.SetItemName((footobj as ItemObject).Item);
                        }
                        MenuWindow.ActionData action;
                        // Only live play opens the real menu window. The window is polled a frame
                        // at a time until it closes, and its Result becomes the action.
                        if (DungeonManager.I.IsReplay == false && DungeonManager.I.IsLoadingBackup == false)
                        {// プレイ中かロード中か
                            // If the foot menu is opened while an event object lies underfoot, the
                            // window is skipped and the NoFootItem action is made directly.
                            if (menu == MenuWindow.Type.Foot && FootObject != null && FootObject.Type == ObjectType.Event)
                            {// なんか踏んでるな
                                action = new MenuWindow.ActionData();
                                action.action = MenuWindow.Action.NoFootItem;
                            }
                            else
                            {// アイテム周りほげほげ
                                MenuWindow window = GameMain.I.MenuWindow;
                                window.Open(this, menu, true);
                                GameMain.I.MessageWindow.Close();
                                // One frame is yielded after opening, so the window is shown
                                // before IsOpen is first checked.
                                yield return false;
                                while (window.IsOpen)
                                    yield return false;
                                action = window.Result;
                            }
                        }
                        else action = DungeonManager.I.Input.GetMenuAction();

                        switch (action.action)
                        {
                            case MenuWindow.Action.NoFootItem: {
                                    Message(TextC.Item_HaveNone);
                                    break;
                                }
                            // The guard is evaluated before the later Exchange case. Exchange with
                            // no item underfoot is handled here: an event underfoot is stepped on
                            // (live play only), and anything else only gives a message.
                            case MenuWindow.Action.Exchange when !(FootObject is ItemObject): {// 置く
                                    if (FootObject != null && FootObject.Type == ObjectType.Event)
                                    {
                                        if (DungeonManager.I.IsReplay || DungeonManager.I.IsLoadingBackup) break;
                                        (FootObject as MapObjectBase).OnStep(this, false);
                                    }
                                    else
                                    {
                                        Message(TextC.Item_PickupNone);
                                        break;
                                    }
                                    // Waits for any script started by OnStep to finish before
                                    // going on with the pass.
                                    while (GameMain.I.ScriptManager.IsBusy)
                                        yield return false;
                                    break;
                                }
                            case MenuWindow.Action.Equip:
                            // The index is range-checked against the current item list, so a stale
                            // or recorded index outside the list equips nothing. The action is
                            // recorded and the turn ends even when no item was found.
                            case MenuWindow.Action.EquipOff: {// 装備する、外す
                                    IItem item = null;
                                    // 持ち物修正されるかもしれないので、インデックス値を使うのは危ないン……
                                    if (0 <= action.param1 && action.param1 < PlayerData.Items.Count)
                                        item = PlayerData.Items[action.param1];
                                    if (item != null)
                                        item.Equip(this, action.action == MenuWindow.Action.Equip);
                                    DungeonManager.I.Record(action, Dir);
                                    yield break;
                                }
                            case MenuWindow.Action.Use:
                            case MenuWindow.Action.Throw:
                            case MenuWindow.Action.Shoot:
                            case MenuWindow.Action.Put: {// 使う、投げる、撃つ、落とす
                                    ItemObject footObject = null;
                                    IItem item = null;
                                    // A valid inventory index selects the carried item. Any other
                                    // value means the item underfoot is used, and footObject is
                                    // then kept so it can be removed from the map if the action
                                    // uses it up.
                                    if (0 <= action.param1 && action.param1 < PlayerData.Items.Count)
                                        item = PlayerData.Items[action.param1];
                                    else
                                    {
                                        footObject = FootObject as ItemObject;
                                        if (footObject != null)
                                            item = footObject.Item;
                                    }
                                    // Without an item the switch is left without recording, and
                                    // the pass goes on to the other input checks.
                                    if (item == null) break;
                                    TurnProcessor<bool> layer = new TurnProcessor<bool>();
                                    switch (action.action)
                                    {
                                        case MenuWindow.Action.Use: {
                                                // While sealed, no item can be used. The attempt is
                                                // still recorded and still ends the turn.
                                                if (_status.IsSealed)
                                                {
                                                    Message(TextD.CannotUseItemForSealed);
                                                    DungeonManager.I.Record(action, Dir);
                                                    yield break;
                                                }
                                                _renderer.UseItem(Dir);
                                                if (item.Type == ItemType.Drug || item.Type == ItemType.Scroll || item.Type == ItemType.FoodStuff)
                                                {// 使ったら名前が分かる
                                                    if (PlayerData.IsIdentifiedItem(item.Type, item.ID) == false)
                                                    {
                                                        // The catalog name is read before identifying, so
                                                        // the message can show both the old unknown name and
                                                        // the newly known name.
                                                        string catalogName = item.CatalogName;
                                                        IdentifyItemName(item);
                                                        Message(TextD.IdentifyItem, catalogName, item.Name);
                                                    }
                                                }
                                                // Attacker and target are cleared before Use, so a
                                                // script started by Use does not see values left
                                                // from an earlier action.
                                                GameMain.I.ScriptManager.Attacker = GameMain.I.ScriptManager.Target = null;
                                                if (item.Use(this))
                                                {
                                                    // The item's own script plays only outside backup
                                                    // loading, for drugs with a script index of zero or
                                                    // more and for wands, scrolls and food. The turn
                                                    // waits until the script finishes.
                                                    if (DungeonManager.I.IsLoadingBackup == false && ((0 <= item.Script && item.Type == ItemType.Drug) || item.Type == ItemType.Wand || item.Type == ItemType.Scroll || item.Type == ItemType.Food))
                                                    {
                                                        GameMain.I.ScriptManager.Attacker = this;
                                                        GameMain.I.ScriptManager.Target = item.GetTarget(this);
                                                        GameMain.I.ScriptManager.LoadAndStart(item.Script, false);
                                                        while (GameMain.I.ScriptManager.IsBusy)
                                                            yield return false;
                                                    }
                                                    // UseEffect receives the second action parameter.
                                                    // Only when it reports success is a spent item
                                                    // removed, either from the floor or, if it came from
                                                    // the inventory, through LoseItem.
                                                    if (item.UseEffect(this, action.param2))
                                                    {
                                                        while (GameMain.I.ScriptManager.IsBusy)
                                                            yield return false;
                                                        if (footObject != null && footObject.Item.IsValid == false)
                                                            MapObjectManager.Remove(footObject);
                                                        if (0 <= action.param1 && item.IsValid == false)
                                                            LoseItem(item);
                                                    }
                                                }
                                                else PlaySound(JaldaVel.Sound.SeID.se18);
                                                // One frame is yielded before recording, then the
                                                // turn ends whether or not Use succeeded. A failed
                                                // use only plays a sound.
                                                yield return false;
                                                DungeonManager.I.Record(action, Dir);
                                                yield break;
                                            }
                                        case MenuWindow.Action.Shoot: {
                                                // Silent mode hides the equip message while the
                                                // chosen arrow stack is equipped. The previous stack
                                                // is saved in arrow so the attack handling can
                                                // re-equip it after the shot.
                                                if (item.Type == ItemType.Arrow)
                                                {
                                                    IsSilentMode = true;
                                                    isMenuShot = true;
                                                    arrow = _status.Arrow;
                                                    item.Equip(this, true);

                                                    // Pressing Shoot on the pad's trigger state is how
                                                    // the shot is started. The switch then breaks out
                                                    // instead of ending the turn, so the same pass
                                                    // reaches the Controller.Attack check with
                                                    // isMenuShot set.
                                                    Controller.Pad.Trig.Set(VButton.Shoot);
                                                    IsSilentMode = false;
                                                    // A floor stack of one arrow is removed at once,
                                                    // because the shot uses it up.
                                                    if (footObject != null && (item as ItemArrow).Quantity <= 1)
                                                        MapObjectManager.Remove(footObject);
                                                    DungeonManager.I.Record(action, Dir);
                                                }
                                                break;
                                            }
                                        case MenuWindow.Action.Throw: {
                                                // A cursed item that is equipped cannot be thrown.
                                                // The refusal breaks out without recording or ending
                                                // the turn.
                                                if (_status.IsEquip(item) && item.IsCursed)
                                                {
                                                    Message(TextC.MessageItem_CurseOff, Name, item.CatalogName);
                                                    PlaySound(JaldaVel.Sound.SeID.se43);
                                                    break;
                                                }
                                                Message(TextC.MessageItem_Throw, Name, item.Name);
                                                TilePos step = DirectionStep(Dir);
                                                TilePos landing;
                                                // The landing tile comes from the forward scan. When
                                                // no character is hit, it is pulled back one step,
                                                // so the item lands in front of what stopped it
                                                // rather than on it.
                                                CharacterBase hitChara = GetForwardCharacter(out landing);
                                                if (hitChara == null)
                                                    landing -= step;
                                                ItemObject thrown = footObject;
                                                if (thrown == null)
                                                {// インベントリからのアイテムの時はここで落ちてるものを生成する
                                                    // Inventory items have no map object yet, so one is
                                                    // made at the player's tile to be animated.
                                                    thrown = new ItemObject(item, Map);
                                                    thrown.SetPosition(Pos);
                                                    MapObjectManager.Add(thrown);
                                                }
                                                if (0 <= action.param1)
                                                    LoseItem(item);
                                                if (DungeonManager.I.IsLoadingBackup == false)
                                                {// 飛んでいく
                                                    PlaySound(JaldaVel.Sound.SeID.se03);
                                                    // The object is moved one step per iteration and
                                                    // each step is waited out, so the flight is visible.
                                                    // During backup loading the animation is skipped and
                                                    // only the final placement below runs.
                                                    int stepNum = (landing - Pos).GetStepNum();
                                                    for (int i = 0; i < stepNum; ++i)
                                                    {
                                                        thrown.Move(thrown.Pos + step, 0.025f);
                                                        while (thrown.IsMove)
                                                            yield return false;
                                                    }
                                                }
                                                // If the object cannot be placed at the landing tile
                                                // it is marked invalid.
                                                if (thrown.SetPosition(this, landing) == false)
                                                    thrown.IsValid = false;
                                                if (hitChara != null)
                                                {
                                                    // On a hit the thrown object leaves the map before
                                                    // Hit applies the item's effect to the character.
                                                    // Outside backup loading there is a half-second
                                                    // pause first.
                                                    MapObjectManager.Remove(thrown);
                                                    if (DungeonManager.I.IsLoadingBackup == false)
                                                    {
                                                        while (WaitForSeconds(0.5f))
                                                            yield return false;
                                                    }
                                                    item.Hit(this, hitChara);
                                                }
                                                DungeonManager.I.Record(action, Dir);
                                                yield break;
                                            }
                                        case MenuWindow.Action.Put: {
                                                // The same cursed-equipment refusal as for throwing.
                                                if (_status.IsEquip(item) && item.IsCursed)
                                                {
                                                    Message(TextC.MessageItem_CurseOff, Name, item.CatalogName);
                                                    PlaySound(JaldaVel.Sound.SeID.se43);
                                                    break;
                                                }
                                                // The item leaves the inventory before the map
                                                // object is made. An item chosen from the floor
                                                // (negative index) is already lying underfoot, so no
                                                // new object is needed.
                                                LoseItem(item);
                                                Message(TextC.MessageItem_Put, Name, item.Name);
                                                if (0 <= action.param1)
                                                {// インベントリからのアイテムの時はここで落ちてるものを生成する
                                                    footObject = new ItemObject(item, Map);
                                                    MapObjectManager.Add(footObject);
                                                    footObject.SetPosition(Pos);
                                                }
                                                DungeonManager.I.Record(action, Dir);
                                                yield break;
                                            }
                                    }
                                    break;
                                }
                            case MenuWindow.Action.Pickup: {// 拾う
                                    MapObjectBase obj = MapManager.GetFootObject(this);
                                    if (obj != null)
                                        obj.OnStep(this, false);
                                    while (GameMain.I.ScriptManager.IsBusy)
                                        yield return false;
                                    if (DungeonManager.I.IsLoadingBackup == false)
                                    {
                                        while (WaitForSeconds(0.3f))
                                            yield return false;
                                    }
                                    DungeonManager.I.Record(action, Dir);
                                    yield break;
                                }
                            // Swaps a carried item with the item underfoot. The index comes from
                            // the first parameter, or from the second when the first is negative;
                            // if both are negative nothing happens.
                            case MenuWindow.Action.Exchange: {// 踏みつける
                                    MapObjectBase obj = MapManager.GetFootObject(this);
                                    if (obj != null && obj is ItemObject)
                                    {
                                        int index = action.param1;
                                        if (index < 0) index = action.param2;
                                        if (0 > index) break;
                                        IItem item = _status.GetItem(index);
                                        if (_status.IsEquip(item) && item.IsCursed)
                                        {
                                            Message(TextC.MessageItem_CurseOff, Name, item.CatalogName);
                                            PlaySound(JaldaVel.Sound.SeID.se43);
                                            break;
                                        }
                                        // The carried item is removed from the inventory before
                                        // OnStep runs on the floor item, and is then dropped as a
                                        // new object on the player's tile.
                                        LoseItem(item);

                                        ItemObject obj2 = obj as ItemObject;
                                        obj2.OnStep(this, false);

                                        ItemObject footObject = new ItemObject(item, Map);
                                        MapObjectManager.Add(footObject);
                                        footObject.SetPosition(Pos);
                                        // The swap is recorded as an Exchange with the inventory index.
                                        DungeonManager.I.Record(DungeonData.ActionType.Exchange, index, 0);
                                        yield break;
                                    }
                                    break;
                                }
                            // Cancel yields one frame and leaves the switch. The pass continues,
                            // so the turn is not used.
                            case MenuWindow.Action.Cancel: {
                                    yield return false;
                                    break;
                                }
                            case MenuWindow.Action.Save: {
                                    // Break is called on the floor and one frame is yielded; the
                                    // turn does not end here.
                                    _floor.Break();
                                    yield return false;
                                    break;
                                }
                            // Shows the retire prompt and a yes/no branch menu. Choice 0 shows the
                            // final message, waits for it, and calls Retire on the floor. Any
                            // other choice closes the window, waits a frame and restarts the input
                            // loop with continue.
                            case MenuWindow.Action.Retire: {
                                    #region 帰還メッセージ
                                    {
                                        GameMain.I.MessageWindow.Open(true);
                                        GameMain.I.MessageWindow.Clear();
                                        GameMain.I.MessageWindow.AddMessageNowait(TextC.System_Retire_001, MessageWindow.SetType.AsIs);
                                        while (GameMain.I.MessageWindow.IsBusy)
                                            yield return false;
                                        BranchMenu menu2 = new BranchMenu(GameMain.I.TextManager.GetText(TextC.System_Retire_002));
                                        menu2.Open(1, true);
                                        while (menu2.IsSelected == false)
                                            yield return false;
                                        menu2.Dispose();
                                        if (menu2.SelectNo == 0)
                                        {
                                            GameMain.I.MessageWindow.Clear();
                                            GameMain.I.MessageWindow.AddMessageNowait(TextC.System_Retire_003, MessageWindow.SetType.PostPageWait);
                                            while (GameMain.I.MessageWindow.IsBusy)
                                                yield return false;
                                            _floor.Retire();
                                            break;
                                        }
                                        else
                                        {
                                            GameMain.I.MessageWindow.Close();
                                            yield return false;
                                            continue;
                                        }
                                    }
                                    #endregion
                                }
                            default: {
                                    // プレゼントカーソルで開いて、持ち物欄じゃない場所にタッチすると起こる。
                                    GameMain.I.VirtualPad.Use();
                                    break;
                                }
                        }
                    }
                    // Wait is recorded and ends the pass with break, which leaves the input loop
                    // and ends the turn.
                    if (Controller.Wait())
                    {// OPTION＋□ボタン・右シフトボタンによるウェイト
                        DungeonManager.I.Record(DungeonData.ActionType.Wait, 0, 0);
                        // 近くに仲間が居なければ、Waitを実行してると見なされる
                        IEnumerable<CharacterBase> enumerable = CharaManager.GetEnumerable().Where(delegate(CharacterBase c) {
                            return MaybeColleague(c);
                        });
                        // Any character within reach, not just allies, keeps IsWait false.
                        if (enumerable.FirstOrDefault() == null)
                            IsWait = true;
                        CurrentRenderer.Move(Dir);
                        break;
                    }

                    CharacterBase target = null;
                    AttackType atype = AttackType.None;
                    Direction dir;
                    if (Controller.Attack(ref target, ref atype))
                    {// オートターゲットで対象を決め、平手・剣・弓で攻撃するぽ
                        bool hit;
                        {// この攻撃が当たるかの判定はここでやっちゃう
                            // The attack is first run in check-only mode to learn whether it would
                            // hit, without applying it. The result is stored in
                            // ScriptManager.Success so the attack script can show a hit or a miss
                            // before the real attack below.
                            DungeonCharacter.sNormalAttack.IsCheckOnly = true;
                            NormalAttack(target, atype);
                            hit =
                            GameMain.I.ScriptManager.Success = DungeonCharacter.sNormalAttack.CheckHit;
                            DungeonCharacter.sNormalAttack.IsCheckOnly = false;
                        }
                        if (DungeonManager.I.IsLoadingBackup == false)
                        {// 攻撃スクリプト
                            ChangeStatus(TextD.Battle_Attack_001, new object[] { Name });
                            GameMain.I.ScriptManager.Attacker = this;
                            GameMain.I.ScriptManager.Target = target;
                            // Sword attacks play the equipped sword's script, or a default attack
                            // resource when bare-handed. Other attacks play the equipped arrow's
                            // script only when an arrow is set.
                            if (atype == AttackType.Sword)
                            {
                                GameMain.I.ScriptManager.IsSwordAttack = true;
                                if (_status.Sword != null)
                                    GameMain.I.ScriptManager.LoadAndStart(_status.Sword.Script);
                                else GameMain.I.ScriptManager.LoadAndStart(Data.ResourceID.attack001_dat);
                            }
                            else
                            {
                                GameMain.I.ScriptManager.IsSwordAttack = false;
                                if (_status.Arrow != null)
                                    GameMain.I.ScriptManager.LoadAndStart(_status.Arrow.Script);
                            }
                            while (GameMain.I.ScriptManager.IsBusy)
                                yield return false;
                        }
                        // 本当の処理
                        NormalAttack(target, atype);
                        #region 矢の処理
                        if (atype == AttackType.Arrow)
                        {
                            // A miss, or a shot with no target, drops one arrow on the floor. The
                            // arrow is placed at the forward tile, pulled back one step if that
                            // tile is a wall, and disposed if it cannot be placed.
                            if (target == null || !hit)
                            {
                                TilePos pos2;
                                GetForwardCharacter(out pos2);
                                if (Map.IsWall(pos2))
                                    pos2 -= ArrowStep(Arrow.Forward);
                                ItemArrow item = _status.Arrow.Clone() as ItemArrow;
                                if (item != null)
                                {
                                    item.Quantity = 1;
                                    ItemObject dropItem = new ItemObject(item, Map);
                                    if (dropItem.SetPosition(this, pos2))
                                        MapObjectManager.Add(dropItem);
                                    else dropItem.Dispose();
                                }
                            }
                            // The equipped stack loses one arrow on every shot. At zero it is
                            // removed from the inventory and the slot is cleared, silently.
                            _status.Arrow.Quantity = (byte)(_status.Arrow.Quantity - 1);
                            IsSilentMode = true;
                            if (_status.Arrow.Quantity <= 0)
                            {// 矢切り
                                LoseItem(_status.Arrow);
                                _status.Arrow = null;
                            }
                            // isMenuShot is set only by the Shoot menu action, which temporarily
                            // equipped a different arrow stack. Here the previously equipped stack
                            // (arrow) is restored. If there was none, the temporary stack is
                            // unequipped.
                            if (isMenuShot)
                            {// 無尽蔵
                                if (arrow != null)
                                    arrow.Equip(this, true);
                                else if (_status.Arrow != null)
                                    _status.Arrow.Equip(this, false);
                            }
                            IsSilentMode = false;
                        }
                        #endregion
                        // When the target was defeated, there is a half-second pause before the
                        // turn ends, outside backup loading.
                        if (DungeonManager.I.IsLoadingBackup == false && target != null && target.IsValid == false)
                        {//倒した時は間延びしとく
                            while (WaitForSeconds(0.5f))
                                yield return false;
                        }

                        //平手ターゲットの時は何も記録しなくて良い。
                        if (atype == AttackType.Sword)
                            DungeonManager.I.Record(DungeonData.ActionType.Attack, (int)Dir, 0);
                        else if (!isMenuShot) DungeonManager.I.Record(DungeonData.ActionType.Shoot, (int)Dir, 0); // a menu shot is already recorded as ShootMenu
                        yield break;
                    }
                    else if (Controller.Talk(ref target))
                    {// 対象と会話するぽ
                        {
                            GameMain.I.ScriptManager.Target = target;
                            GameMain.I.ScriptManager.Attacker = this;
                            DungeonNPCharacter npc = target as DungeonNPCharacter;
                            // Only an NPC with a positive talk script starts a conversation. It is
                            // unpaused and turned to face the player, using the normalised offset
                            // from the NPC to the player. EndChapman is recorded even when no
                            // script ran.
                            if (npc != null && 0 < npc.TalkScript)
                            {
                                DungeonManager.I.Record(DungeonData.ActionType.Turn, (int)Dir, -1);
                                GameMain.I.ScriptManager.LoadAndStart(npc.TalkScript);
                                npc.Status.IsPause = false;
                                TilePos pos2 = TilePos.Normalize(_pos - target.Pos);
                                target.SetDirection(NormalizeStepToDirection(pos2));
                            }
                        }
                        while (GameMain.I.ScriptManager.IsBusy)
                            yield return false;
                        DungeonManager.I.Record(DungeonData.ActionType.EndChapman, 0, 0);
                        yield break;
                    }
                    else if (Controller.Search() && FrontCharacter == null)
                    {
                        DungeonManager.I.Record(DungeonData.ActionType.Search, (int)Dir, 0);
                        if (DungeonManager.I.IsLoadingBackup == false)
                            SetSearchEase();
                        if (CanMove(Dir))
                        {
                            MapObjectBase obj = MapObjectManager.GetObjectAtPos(DirectionPos(Dir));
                            if (obj != null)
                                obj.OnSearch(this);
                        }
                        yield break;
                    }
                    else if (Controller.Move(out dir) && 0 <= (int)dir)
                    {
                        DungeonManager.I.Record((Controller.IsDash ? DungeonData.ActionType.Dash : DungeonData.ActionType.Move), (int)dir, 0);
                        Move(dir);
                        foreach (bool value in FootProcess(Controller.IsDash))
                            yield return value;
                        yield break;
                    }
                    else
                    {
                        // dir is still set by Controller.Move when it returns false, so a
                        // non-negative value here means turning on the spot. Plain turns are not
                        // recorded, except while out of control and not position-locked, when they
                        // are recorded as a Move.
                        if (0 <= (int)dir)
                        {// その場で振り向くぽ
                            TurnAround(dir);
                            if (Controller.IsFixPos == false && _status.IsOutOfControll == true)
                            {// 混乱状態の時は記録
                                DungeonManager.I.Record(DungeonData.ActionType.Move, (int)dir, 0);
                                Controller.TurnUpdate();
                            }
                        }

                        // Idle frame: the wait pose is shown and one frame is yielded before the
                        // loop polls input again.
                        _renderer.Wait(Dir);
                        yield return false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after each turn. Hunger is advanced first; then a player at zero HP dies; then
        /// hunger is lifted and natural recovery applied, both only while satiety is above zero.
        /// </summary>
        public override void FinishTurn()
        {
            if (_status.SetStomackClockAhead())
            {// 腹減り
                // Hungry is added only once, when satiety has reached zero and the condition is
                // not already present.
                if (_status.Satiety <= 0 && _status.CheckCondition(ConditionType.Hungry) == false)
                    _status.SetCondition(ConditionFactory.Create(ConditionType.Hungry, this, this));
                // A hunger event fires only on the turn when satiety exactly equals one of the
                // event timings. It also stops dashing, even during backup loading, when the
                // script itself is skipped.
                int index = Array.FindIndex(HungryEvent.sData, data => data.Timing == _status.Satiety);
                if (0 <= index)
                {
                    if (DungeonManager.I.IsLoadingBackup == false)
                        GameMain.I.ScriptManager.LoadAndStart(HungryEvent.sData[index].Script, true);
                    IsDash = false;
                }
            }
            if (_status.Hp <= 0)
            {
                // Die can return without dying when a cook effect leaves HP above zero.
                // LastFunction is still set to hunger damage as the cause.
                Die();
                LastFunction = new FunctionForCharacter(this, FunctionType.HungerDamage);
            }
            if (_status.CheckCondition(ConditionType.Hungry) && 0 < _status.Satiety)
                _status.RecoveryCondition(ConditionType.Hungry);
            if (0 < _status.Satiety)
                _status.NaturalRecovery();
            base.FinishTurn();
        }

        /// <summary>
        /// 索敵の余韻
        /// </summary>
        protected void SetSearchEase()
        {
            _searchEaseX.Clear();
            // Each axis gets a bump toward the facing side: +1 for right or down, -1 for left or
            // up, and a flat zero easing for an axis the facing does not point along. Both easings
            // are started together, so Update advances them in step.
            if (Dir == Direction.UpRight || Dir == Direction.Right || Dir == Direction.DownRight)
                SetSearchEase(_searchEaseX, 1);
            else if (Dir == Direction.DownLeft || Dir == Direction.Left || Dir == Direction.UpLeft)
                SetSearchEase(_searchEaseX, -1);
            else _searchEaseX.Set(0.3f, 0, 0);

            _searchEaseY.Clear();
            if (Dir == Direction.DownLeft || Dir == Direction.Down || Dir == Direction.DownRight)
                SetSearchEase(_searchEaseY, 1);
            else if (Dir == Direction.UpLeft || Dir == Direction.UpRight || Dir == Direction.Up)
                SetSearchEase(_searchEaseY, -1);
            else _searchEaseY.Set(0.3f, 0, 0);

            _searchEaseX.Start();
            _searchEaseY.Start();
            CurrentRenderer.Move(Dir);
        }

        protected void SetSearchEase(rEasing ease, int dir)
        {
            // The boomerang easing is set from 0 to dir × 48 / 2, and an EaseOutQuad segment set
            // from that value back to 0 is appended. For dir = -1 the offset goes out to -24 and
            // back to 0.
            ease.Set(0.1f, 0, dir * 48 / 2, 1);
            rEasing eass = new rEasing(EasingType.EaseOutQuad);
            eass.Set(0.2f, dir * 48 / 2, 0, 1);
            ease.AddEasing(eass);
        }
        #endregion
        #region Method
        /// <summary>
        /// The slot is cleared before Equip(true), so the item is equipped again into an empty
        /// slot. With onceOff true, UseEffect is first called with -1. Items of other types are
        /// left alone.
        /// </summary>
        private void ReEquip(IItem item, bool onceOff)
        {
            if (item == null) return;
            if (onceOff)
                item.UseEffect(this, -1);

            switch (item.Type)
            {
                case ItemType.Sword: _status.Sword = null; item.Equip(this, true); break;
                case ItemType.Shield: _status.Shield = null; item.Equip(this, true); break;
                case ItemType.Arrow: _status.Arrow = null; item.Equip(this, true); break;
                case ItemType.Ring: _status.Ring = null; item.Equip(this, true); break;
            }
        }

        /// <summary>
        /// Every placement also updates the footprint map, like Move.
        /// </summary>
        public override void SetPosition(TilePos pos)
        {
            base.SetPosition(pos);
            UpdateFootMap();
        }

        public void UpdateFootMap()
        {
            // Inside a room (room number zero or more) every tile visible from the room is marked
            // as visited. The tiles around the player are always marked as well.
            if (0 <= BelongRoomNo)
            {
                IEnumerable<TilePos> list = _floor.Map.GetRoomSightPosList(BelongRoomNo);
                foreach (TilePos target in list)
                    _floor.Map.SetFootMap(target);
            }
            foreach (TilePos step in AROUND_STEP)
                _floor.Map.SetFootMap(this._pos + step);
        }

        public override bool Move(TilePos step)
        {
            bool ret = base.Move(step);
            UpdateFootMap();
            // Moving always clears the no-targeting flag.
            Status.IsNoTargeting = false;
            return ret;
        }

        /// <summary>
        /// A hit stops dashing. A visible attacker that the player can see makes the player turn to
        /// it, unless a valid character already stands in front.
        /// </summary>
        public override bool Defend(AttackInformation info, IFunction func)
        {
            IsDash = false;
            if (_status.IsBlind == false && info.Attacker.Status.IsVisible)
            {// 攻撃者がちゃんと見える時は振り向くぽ
                if (FrontCharacter == null || FrontCharacter.IsValid == false)
                    SetDirection(NormalizeStepToDirection(TilePos.Normalize(info.Attacker.Pos - Pos)));
            }
            {// 料理効果
                RecipeFunctionData function = PlayerData.CookEffect;
                // Unlike RecipeFunction, the loop stops at the first function that executes. The
                // effect is consumed only when this is not a check-only pass, so the hit check in
                // Turn does not spend it.
                if (0 < (int)function.Type)
                {
                    IFunction imp = new FunctionForAttack(null, this, info);
                    foreach (FunctionInfo func2 in GetCookEffectFunction(function))
                    {
                        if (info.Execute(imp, func2))
                        {
                            if (info.IsCheckOnly == false)
                                PlayerData.ExertCookEffect();
                            break;
                        }
                    }
                }
            }
            return base.Defend(info, func);
        }

        public override void Kill(CharacterBase victim)
        {
            if (victim != null && this != victim)
            {
                // Experience is the victim's value scaled by GrowSpeed and rounded up. Example: 10
                // × 1.25 = 12.5 gives 13. A level change is found by comparing the level before
                // and after adding it. Killing itself gives nothing.
                Message(TextD.Battle_DEAD_001, new object[] { victim.Name });
                int level = Status.Level;
                float exp = (float)victim.Status.Exp * _status.GrowSpeed;
                int exp_i = (int)(Math.Ceiling(exp));
                Status.Exp += exp_i;
                Message(TextD.Battle_Exp_001, new object[] { exp_i });
                if (Status.Level != level)
                {
                    PlaySound(JaldaVel.Sound.JingleID.jin_lvup);
                    Message(TextD.Levelup, new object[] { Name });
                }
            }
            base.Kill(victim);
        }

        public override void Die()
        {
            // Cook effects run first and each success is consumed. If HP is above zero afterwards,
            // death is skipped. Otherwise the death animation and message play and the floor is
            // told the game is over.
            RecipeFunctionData function = PlayerData.CookEffect;
            if ((int)function.Type != 0)
            {
                IFunction imp = new FunctionForCharacter(this, "" + function.Type, this);
                foreach (FunctionInfo func in GetCookEffectFunction(function))
                {
                    if (imp.Execute(func))
                        PlayerData.ExertCookEffect();
                }
            }
            if (0 < this.Status.Hp) return;
            CurrentRenderer.Die();
            Message(TextD.Battle_DEAD_001, new object[] { Name });
            _floor.GameOver();
        }
        #endregion
        #region Attacker
        /// <summary>
        /// A sword adds its performance to its base power; an arrow uses base power only and
        /// switches to the bow formula. No weapon means power 0 with the sword formula. No target
        /// gives 0 damage.
        /// </summary>
        public override int GetAttackDamage(CharacterBase target, IItem weapon)
        {
            int weaponPower = 0;
            bool isSwordAttack = true;
            if (weapon != null)
            {
                if (weapon is ItemSword)
                {
                    Weapon sword = (weapon as ItemSword).ItemData;
                    weaponPower = sword.Power + (weapon as ItemSword).Performance;
                }
                else if (weapon is ItemArrow)
                {
                    // 弓攻撃だった…
                    isSwordAttack = false;
                    ItemArrow arrow = (weapon as ItemArrow);
                    weaponPower = arrow.ItemData.Power;
                }
            }
            int damage = 0;
            if (target != null)
            {
                if (isSwordAttack)
                    damage = DungeonExpression.PlayerAttack(Status.AttackPt, weaponPower, Status.StrengthSum, target.Status.DefensePt);
                else
                    damage = DungeonExpression.PlayerBowAttack(Status.AttackPt, weaponPower, Status.StrengthSum, target.Status.DefensePt);
            }
            return damage;
        }

        /// <summary>
        /// Shared by the check-only and the real attack in Turn, so both see the same damage. The
        /// sword is passed as weapon and the arrow as the third argument. Other attack types do
        /// nothing.
        /// </summary>
        private void NormalAttack(CharacterBase target, AttackType atype)
        {
            if (atype == AttackType.Sword)
            {
                sNormalAttack.Initialize(this, target, GetAttackDamage(target, _status.Sword));
                Attack(sNormalAttack, _status.Sword, null);
            }
            else if (atype == AttackType.Arrow)
            {
                sNormalAttack.Initialize(this, target, GetAttackDamage(target, _status.Arrow));
                Attack(sNormalAttack, null, _status.Arrow);
            }
        }
        #endregion
        #region 足踏み
        protected override IEnumerable<bool> FootProcess(bool dash)
        {
            // The item underfoot gets its shown name set before the base step handling runs.
            iMapObject obj = FootObject;
            if ((obj != null) && (obj.Type == ObjectType.Item))
                ItemNameManager.SetItemName((obj as ItemObject).Item);
            foreach (bool value in base.FootProcess(dash))
                yield return value;
        }
        #endregion
        #region 料理パラメータ
        /// <summary>
        /// Expands a cook effect into the FunctionInfo entries tried by RecipeFunction, Defend and
        /// Die. Type 0 and types without a case yield nothing. PhoenixHp1 and PhoenixHp2 yield the
        /// same single entry as PhoenixRandom.
        /// </summary>
        public IEnumerable<FunctionInfo> GetCookEffectFunction(RecipeFunctionData data)
        {
            if (0 != (int)data.Type)
            {
                switch (data.Type)
                {
                    case CookFuncType.AntiPoison: {
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Poison));
                            break;
                        }
                    case CookFuncType.AntiSleep: {
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Sleep));
                            break;
                        }
                    case CookFuncType.AntiMindControll: {
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Confusion));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Seal));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Fear));
                            break;
                        }
                    case CookFuncType.AntiTrip: {
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Trip));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Invisible));
                            break;
                        }
                    case CookFuncType.AntiDrain: {
                            // These four function-block entries use plain numbers, not
                            // ConditionType values like the condition-block entries.
                            yield return new FunctionInfo(FunctionType.CookingFunctionBlock, 10);
                            yield return new FunctionInfo(FunctionType.CookingFunctionBlock, 16);
                            yield return new FunctionInfo(FunctionType.CookingFunctionBlock, 12);
                            yield return new FunctionInfo(FunctionType.CookingFunctionBlock, 8);
                            break;
                        }
                    case CookFuncType.AntiBadStatus: {
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Poison));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Sleep));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Confusion));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Forgetting));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Seal));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Fear));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Trip));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Invisible));
                            yield return new FunctionInfo(FunctionType.CookingConditionBlock, ((int)ConditionType.Bind));
                            break;
                        }
                    case CookFuncType.Floating: {
                            // 吹っ飛ばされないコードは、供物からコピーしたので、なんか繋がってると思うよ…
                            yield return new FunctionInfo(FunctionType.CookingFunctionBlock, 61);
                            break;
                        }
                    case CookFuncType.StrongStomach: {
                            yield return new FunctionInfo(FunctionType.CookingFunctionBlock, 18);
                            break;
                        }
                    case CookFuncType.PhoenixRandom: {
                            yield return new FunctionInfo(FunctionType.PhoenixRandom, 0);
                            break;
                        }
                    case CookFuncType.PhoenixHp1:
                    case CookFuncType.PhoenixHp2: {
                            yield return new FunctionInfo(FunctionType.PhoenixRandom, 0);
                            break;
                        }
                }
            }
            yield break;
        }
        #endregion
        #region 最初の料理効果
        /// <summary>
        /// Applies only the effects that set a lasting status value. ExpIncrease sets GrowSpeed to
        /// (100 + Param) / 100, so a Param of 50 gives 1.5, used by Kill. Beacon gives a torch.
        /// Other types change nothing here.
        /// </summary>
        private void FirstCookEffect()
        {
            RecipeFunctionData function = PlayerData.CookEffect;
            switch (function.Type)
            {
                case CookFuncType.ExpIncrease: {
                        Status.GrowSpeed = ((float)(100 + function.Param)) / 100f;
                        break;
                    }
                case CookFuncType.Beacon: {
                        Status.HasTorch = true;
                        break;
                    }
            }
            
        }
        #endregion
        #endregion
    }
}
