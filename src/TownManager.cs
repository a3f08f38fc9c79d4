/*
 * Runs the town: LoadResource starts loading the NPC, map-object and map-event databases and the
 * event text, and Initialize builds the player, map and managers and hands them to the script
 * manager. CreateMap only queues a map, with its opening script and BGM, in _loadingMap. The
 * Normal state of Update waits until that map, the map chip, the script manager and the fade are
 * all idle, then clears the old characters, objects and effects and rebuilds tiles, NPCs, objects,
 * events and effects from the chip data. Each frame it advances characters and objects and
 * restarts the Turn coroutine whenever the previous one has finished. A turn ending on an exit
 * queues the next map, and Break moves through a save message and a fade-out to the title scene.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using Alvanix;
using Alvanix.rLib;

using JaldaVel.Data;

namespace JaldaVel
{
    public class TownManager : rIActor, rIRenderer, IDisposable
    {
        /// <summary>
        /// Map whose tiles, characters and objects are currently built.
        /// </summary>
        MapchipDataInfo _currentMap;
        /// <summary>
        /// Map queued by CreateMap; it stays non-null until Update has built it, which is what
        /// IsLoadingMap reports.
        /// </summary>
        MapchipDataInfo _loadingMap = null;

        PlayerCharacter _player;
        MapManager _mapManager;
        CharacterManager<CharacterBase> _characterManager;
        MapObjectManager _mapObjectManager;
        MapData _map;

        MapChip _mapchip = new MapChip();
        /// <summary>
        /// Map chip infos cached by map ID; LoadMap adds each ID once and only UnloadResource
        /// unloads them, so revisiting a map reuses its entry.
        /// </summary>
        List<MapchipDataInfo> _mapchipInfoList = new List<MapchipDataInfo>();
        /// <summary>
        /// Effects created for the current map; ClearMap disposes and empties this list.
        /// </summary>
        List<EffectData> _effectList = new List<EffectData>();

        public bool IsReady
        {
            // TownScene polls this before calling Initialize, since the databases and texts load
            // in the background after LoadResource.
            get { return _npcDB.IsLoaded && _eventDB.IsLoaded && _mapObjectDB.IsLoaded && GameMain.I.TextManager.IsReady; }
        }
        public bool IsLoadingMap
        {
            get { return _loadingMap != null; }
        }
        /// <summary>
        /// Cleared by CreateMap and set again once Update has built the map; a new turn starts only
        /// while it is true.
        /// </summary>
        public bool IsPlayable { get; set; }

        bool _initialized = false;

        /// <summary>
        /// Steps the Turn coroutine once per frame from Update.
        /// </summary>
        TurnProcessor<bool> _turnProcessor = new TurnProcessor<bool>();

        /// <summary>
        /// Last place passed to CreateMap; Initialize sets it to -1 so the first CreateMap call is
        /// never skipped as "already current".
        /// </summary>
        PlaceID _currentPlace;
        /// <summary>
        /// Set by LoadMap when an opening script was loaded; consumed when the map is built, where
        /// it starts the script instead of a fade-in.
        /// </summary>
        bool _existMapScript;

        #region RESOURCE

        /// <summary>
        /// Groups the database files fetched in LoadResource; freed as one in UnloadResource.
        /// </summary>
        rResourceTag _resTag = new rResourceTag("TownManager");

        rDatabase<Data.NPCharacter> _npcDB = new rDatabase<Data.NPCharacter>(Data.NPCharacter.CreateDB);
        rDatabase<MapObjectData> _mapObjectDB = new rDatabase<MapObjectData>(MapObjectData.CreateDB);
        rDatabase<MapEventData> _eventDB = new rDatabase<MapEventData>(MapEventData.CreateDB);

        #endregion

        /// <summary>
        /// Entrance number the player is placed on the next time a map is built; defaults to 1 and
        /// is overwritten from an exit's EntranceNo in Turn.
        /// </summary>
        public int EntrancePoint { get; set; }

        public TownManager()
        {
            EntrancePoint = 1;
        }

        ~TownManager() { }

        /// <summary>
        /// Resources are always released, but the map and managers exist only after Initialize,
        /// hence the _initialized guard.
        /// </summary>
        public void Dispose()
        {
            UnloadResource();
            if (_initialized)
            {
                _mapchip.Dispose();
                _map.Dispose();
                _map = null;
                _mapObjectManager.Dispose();
                _mapObjectManager = null;
                _characterManager.Dispose();
                _characterManager = null;
                _player.Dispose();
                _player = null;
                _initialized = false;
            }
        }

        /// <summary>
        /// Database loads are started here and finish later; IsReady checks their IsLoaded flags.
        /// </summary>
        public void LoadResource()
        {
            _mapchip.LoadResource();

            rResourceFile res;
            res = _resTag.Get<rResourceFile>("database/NPCharacter.dat");
            _npcDB.LoadData(res);
            res = _resTag.Get<rResourceFile>("database/MapObject.dat");
            _mapObjectDB.LoadData(res);
            res = _resTag.Get<rResourceFile>("database/MapEvent.dat");
            _eventDB.LoadData(res);
            GameMain.I.TextManager.Load(TextResourceID.EventCommon);
            GameMain.I.TextManager.Load(TextResourceID.Event1);
        }

        /// <summary>
        /// Clears the current map's characters, objects and effects before unloading the cached map
        /// infos and the chip they were built from, then resets scripts and releases the databases
        /// and the resource tag.
        /// </summary>
        public void UnloadResource()
        {
            GameMain.I.TextManager.Unload(TextResourceID.EventCommon);
            GameMain.I.TextManager.Unload(TextResourceID.Event1);

            ClearMap();
         
            foreach (MapchipDataInfo mapinfo in _mapchipInfoList)
            {
                mapinfo.Unload();
            }
            _mapchip.UnloadResource();

            GameMain.I.ScriptManager.Reset();

            _npcDB.Dispose();
            _mapObjectDB.Dispose();
            _eventDB.UnloadData();
            _resTag.Free();
        }


        public void Initialize()
        {
            // The dungeon ID and both dungeon flags are reset before saving slot 0, so the save
            // written here carries the cleared dungeon state.
            GameMain.I.GameData.Dungeon.DungeonID = (DungeonID)(-1);

            _player = new PlayerCharacter(GameMain.I.GameData.Player, this);
            _player.AttachCamera = GameMain.I.DefaultCamera;
            GameMain.I.ScriptManager.Target = _player;

            GameMain.I.GameData.User.IsDungeonBreak = false;
            GameMain.I.GameData.User.IsDungeonPlaying = false;
            GameMain.I.SaveGameSaveData(0);

            _mapManager = new MapManager();
            _map = new MapData();
            _characterManager = new CharacterManager<CharacterBase>(_mapManager, GameMain.I.IconSymbolSprite);
            _mapObjectManager = new MapObjectManager(_map, GameMain.I.IconSymbolSprite);
            _characterManager.AddPlayer(_player);

            // The map manager is given the character manager, map and object manager before the
            // first turn is queued, since Turn works through them.
            _mapManager.Initialize(_characterManager, _map, _mapObjectManager);


            _turnProcessor.Set(Turn());

            GameMain.I.UIPannel.FloorNumber = -1;
            GameMain.I.UIPannel.Hp = _player.Status.Hp;
            GameMain.I.UIPannel.MaxHp = _player.Status.MaxHp;
            GameMain.I.UIPannel.Level = _player.Status.Level;
            GameMain.I.UIPannel.Gold = _player.Status.Gold;

            // Map scripts act through these references, so every field is assigned before Set is
            // called.
            LogueScriptManager scriptManager = GameMain.I.ScriptManager;
            scriptManager.TownManager = this;
            scriptManager.Camera = GameMain.I.DefaultCamera;
            scriptManager.CharaManager = _characterManager;
            scriptManager.MapObjectManager = _mapObjectManager;
            scriptManager.Map = _map;
            scriptManager.NpcDB = _npcDB;
            scriptManager.MapObjectDB = _mapObjectDB;
            scriptManager.Target = _player;
            scriptManager.Set();

            _currentPlace = (PlaceID)(-1);

            _initialized = true;
        }

        /// <summary>
        /// Loads the chip info for a numeric place once. With script set, the place is located by
        /// its position in Enum.GetValues order, and that position indexes PlaceData.sData; a value
        /// that is not a PlaceID gives -1 and loads nothing. The opening script is loaded only when
        /// it is greater than zero. Always returns true.
        /// </summary>
        public bool LoadMap(int place, bool script)
        {
            if (!_mapchipInfoList.Exists((MapchipDataInfo i) => { return i.MapID == place; }))
            {
                _mapchipInfoList.Add(_mapchip.LoadMap(place));
            }

            _existMapScript = false;
            if (script)
            {
                int index = Array.FindIndex(Enum.GetValues(typeof(PlaceID)) as PlaceID[], (PlaceID v) => { return (int)v == place; });
                if ( 0 <= index && 0 < (int)PlaceData.sData[index].OpeningScript )
                {
                    _existMapScript = true;
                    GameMain.I.ScriptManager.Load((ResourceID)PlaceData.sData[index].OpeningScript);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns at once when the place is already current. Otherwise it queues the cached map in
        /// _loadingMap, blocks turns, records the place and starts the place's BGM when its Bgm is
        /// zero or more. The map itself is built later, by Update.
        /// </summary>
        public bool CreateMap(PlaceID place, bool script)
        {
            if (place == _currentPlace)
            {
                return true;
            }

            LoadMap((int)place, script);

            _loadingMap = _mapchipInfoList.Find((MapchipDataInfo i) => { return i.MapID == (int)place; });

            IsPlayable = false;

            _currentPlace = place;
            int index = Array.FindIndex(Enum.GetValues(typeof(PlaceID)) as PlaceID[], (PlaceID v) => { return v == place; });
            if (0 <= index && 0 <= (int)PlaceData.sData[index].Bgm)
            {
                GameMain.I.SoundManager.LoadAndPlay(PlaceData.sData[index].Bgm, true);
            }

            return true;
        }

        /// <summary>
        /// Shows the first break message, saves slot 0, then shows a second message that waits for
        /// a page; BreakMessage lets Update close it and fade out.
        /// </summary>
        public void Break()
        { 
            GameMain.I.MessageWindow.Open(true);
            GameMain.I.MessageWindow.Clear();
            GameMain.I.MessageWindow.AddMessageNowait(TextC.System_Break_001, MessageWindow.SetType.AsIs);
            GameMain.I.SaveGameSaveData(0);
            GameMain.I.MessageWindow.Clear();
            GameMain.I.MessageWindow.AddMessageNowait(TextC.System_Break_002, MessageWindow.SetType.PostPageWait);
            
            _state = State.BreakMessage;
        }

        /// <summary>
        /// Normal runs the town; BreakMessage waits for the message window; Break waits for the
        /// fade, then leaves for the title scene.
        /// </summary>
        enum State
        {
            Normal,
            Break,
            BreakMessage,
        }

        State _state;

        public void Update(float delta)
        {
            switch (_state)
            {

                case State.Normal:
                    // Until all of these hold, the previous map keeps running and nothing is
                    // rebuilt.
                    if (_loadingMap != null && _loadingMap.IsReady && _mapchip.IsReady && !GameMain.I.ScriptManager.IsLoading && !GameMain.I.DefaultFade.IsBusy )
                    {
                        // Old NPCs, objects and effects are removed first so none carry over to
                        // the new map.
                        ClearMap();

                        _mapchip.Init();
                        _mapchip.DestroyMap();
                        _mapchip.CreateMap(_loadingMap, -5000, -5000);

                        _currentMap = _loadingMap;
                        _loadingMap = null;

                        // First entrance whose number equals EntrancePoint; when none matches, the
                        // player keeps its previous position.
                        var entrance = _mapchip.EntranceList.Find((MapChipData.EventBaseData e) => { return (e as MapChipData.EntranceData).No == EntrancePoint; }) as MapChipData.EntranceData;
                        if (entrance != null)
                        {
                            _characterManager.Players[0].SetPosition(entrance.Pos, _map.GetRenderPos(entrance.Pos));
                        }

                        // Tiles are rebuilt from the chip walls; every non-wall tile becomes
                        // Land.
                        _map.Dispose();
                        _map.Initialize(_mapchip.MapSize.x, _mapchip.MapSize.y);
                        for (int y = 0; y < _map.Height; y++)
                        {
                            for (int x = 0; x < _map.Width; x++)
                            {
                                _map.Tiles[x, y] = _mapchip.IsWall(x, y) ? TileType.Wall : TileType.Land;
                            }
                        }

                        // Only NPCs whose condition passes CheckFlag against the current scenario
                        // flag value are created.
                        foreach (MapChipData.NpcSetData npcData in _mapchip.NpcList)
                        {
                            var npcBase = _npcDB.GetData((int)npcData.Id);
                            
                            if (CheckFlag(GameMain.I.GameData.Scenario.GetFlag(npcBase.Condition.Flag), npcBase.Condition.Value, npcBase.Condition.Compare))
                            {
                                // Each NPC is built from its set data, its NPC record and the
                                // character record that record names.
                                var npcChara = new NPCharacter(npcData.Id, npcBase, GameMain.I.Database.CharacterDB.GetData((int)npcBase.Character));
                                _characterManager.Add(npcChara);
                                npcChara.SetPosition(npcData.Pos, _map.GetRenderPos(npcData.Pos));
                                npcChara.SetDirection(npcBase.Dir);
                                // A shop NPC sells Chapman.dat row 0, as a dungeon chapman does (FloorManager).
                                if (npcBase.Script == ResourceID.chapman001_dat)
                                {
                                    var chapmanDB = new rDatabase<ChapmanData>(ChapmanData.CreateDB);
                                    chapmanDB.LoadDataSync(_resTag.Get<rResourceFile>("database/Chapman.dat"));
                                    foreach (var c in chapmanDB.GetData(0).Catalog)
                                        npcChara.Status.AddItem(ItemFactory.Create(c.Type, (int)c.ID));
                                }
                            }
                        }

                        // Objects use the same flag check as NPCs; those that fail are not placed.
                        foreach (MapChipData.ObjectSetData objData in _mapchip.ObjectList)
                        {
                            var objBase = _mapObjectDB.GetData((int)objData.ObjectNo);
                            if (CheckFlag(GameMain.I.GameData.Scenario.GetFlag(objBase.Condition.Flag), objBase.Condition.Value, objBase.Condition.Compare))
                            { var newObj = new EventObject(objData.ObjectNo, objBase, _map);
                                _mapObjectManager.Add(newObj);
                                newObj.SetPosition(objData.Pos);
                            }
                        }

                        // On-events and check-events have no flag condition; each becomes an
                        // EventObject, and the two kinds differ only in the boolean passed to its
                        // constructor.
                        foreach (MapChipData.OnEventData evData in _mapchip.OnEventList)
                        {
                            var evBase = _eventDB.GetData((int)evData.EventNo);

                            var newObj = new EventObject(evData.EventNo, evBase, true, _map);
                            _mapObjectManager.Add(newObj);
                            newObj.SetPosition(evData.Pos);
                        }

                        foreach (MapChipData.CheckEventData evData in _mapchip.CheckEventList)
                        {
                            var evBase = _eventDB.GetData((int)evData.EventNo);

                            var newObj = new EventObject(evData.EventNo, evBase, false, _map);
                            _mapObjectManager.Add(newObj);
                            newObj.SetPosition(evData.Pos);
                        }

                        // Effect position is the tile times 48 plus the x adjustment, minus the y
                        // adjustment: tile (3, 2) with adjust (4, 6) gives (148, 90). Player and
                        // enemy targets get the same point.
                        foreach (MapChipData.EffectEventData evData in _mapchip.EffectList)
                        {
                            EffectData effect = GameMain.I.EffectManager.Create();
                            float z = ZOrder.GetZOrder(evData.Pos, -1000.0f);
                            effect.SetPlayerTarget(evData.Pos.x * 48 + evData.Adjust.x, evData.Pos.y * 48 - evData.Adjust.y, z);
                            effect.SetEnemyTarget(evData.Pos.x * 48 + evData.Adjust.x, evData.Pos.y * 48 - evData.Adjust.y, z);
                            effect.SetFillZ(-1000.0f);
                            effect.Load(evData.Id);
                            effect.Start(-1);
                            _effectList.Add(effect);
                        }


                        // Without an opening script, the screen is faded in only when no script is
                        // running and the fade is currently out.
                        if (_existMapScript)
                        {
                            GameMain.I.ScriptManager.Start();
                            _existMapScript = false;
                        }
                        else if (!GameMain.I.ScriptManager.IsBusy && GameMain.I.DefaultFade.IsFadeOut)
                        {
                            GameMain.I.DefaultFade.FadeIn(1.0f);
                        }

                        GameMain.I.GameData.User.Place = _currentPlace;

                        IsPlayable = true;
                    
                    }

                    // While dashing, characters are updated with twenty times the frame time.
                    if (_player.IsDash)
                    {
                        _characterManager.Update(delta * 20.0f);
                    }
                    else
                    {
                        _characterManager.Update(delta);
                    }

                    _mapObjectManager.Update(delta);

                    // The turn processor is checked last, so the current turn is not stepped at
                    // all while a fade or script is busy or play is blocked.
                    if (!GameMain.I.DefaultFade.IsBusy &&
                        !GameMain.I.ScriptManager.IsBusy &&
                        IsPlayable &&
                        !_turnProcessor.Turn())
                    {
                        _turnProcessor.Set(Turn());
                    }

                    // The nearby renderer set is rebuilt each frame from a 28-by-28 rectangle that
                    // starts 14 before each player's position on both axes.
                    _characterManager.ClearRenderer();

                    foreach (var p in _characterManager.Players)
                    {
                        var dRect = new rRecti(p.Pos.x - 14, p.Pos.y - 14, 28, 28);
                        _characterManager.SetAroundRenderer(dRect, null);
                    }


                    break;

                case State.BreakMessage:
                    // Waits for the break message to close, then starts the fade-out that the
                    // Break state waits on.
                    if (GameMain.I.MessageWindow.IsBusy)
                    {
                        break;
                    }
                    GameMain.I.MessageWindow.Close();
                    _state = State.Break;
                    GameMain.I.DefaultFade.FadeOut(1.0f);
                    break;


                case State.Break:
                    // Once the fade is done, returns to the title scene with isReturn set.
                    if (GameMain.I.DefaultFade.IsBusy)
                    {
                        break;
                    }
                    var initData = new TitleScene.InitData();
                    initData.isReturn = true;
                    GameMain.I.MessageWindow.Close();
                    GameMain.I.SceneManager.JumpScene((int)SceneID.Title, initData);
                    break;

            }
        }

        public void Render()
        {
            // Nothing exists to draw before Initialize has created the managers.
            if (_initialized)
            {
                _characterManager.RenderLayer.Render();
                
                rGraphics.I.Camera = GameMain.I.UICamera;
                rGraphics.I.Camera = GameMain.I.DefaultCamera;
                _mapchip.Render();
            }
        }


        /// <summary>
        /// Empties the character and object managers and disposes every effect of the current map.
        /// </summary>
        void ClearMap()
        {
            _characterManager.Clear();
            _mapObjectManager.Clear();
            foreach (EffectData eff in _effectList)
            {
                eff.Dispose();
            }
            _effectList.Clear();
        }

        /// <summary>
        /// Clears tile reservations, then runs the characters' turn in a nested processor, yielding
        /// once per frame until it finishes and once more after. Only then does it check for an
        /// exit under the player, and it ends by finishing the turn on both managers.
        /// </summary>
        protected IEnumerator<bool> Turn()
        {
            _map.ClearTileReserved();
            TurnProcessor<bool> turn = new TurnProcessor<bool>();
            turn.Set(_characterManager);
            while (turn.Turn())
            {
                yield return true;
            }
            yield return true;

            var exit = _mapchip.ExitList.Find((MapChipData.EventBaseData e) => { return e.Pos == _player.Pos; }) as MapChipData.ExitData;
            // A "go out" exit (map 0) names no place, so it leads nowhere.
            if (exit != null && !exit.IsGoOut)
            {
                // EntrancePoint may be set after CreateMap because the map is only built in a
                // later Update, which reads it then.
                CreateMap((PlaceID)exit.MapNo, true);
                EntrancePoint = exit.EntranceNo;
                GameMain.I.DefaultFade.FadeOut(1.0f);
                _player.IsDash = false;
            }

            _characterManager.FinishTurn();
            _mapObjectManager.FinishTurn();
        }

        /// <summary>
        /// True and False ignore both values; the others compare the scenario flag value (left)
        /// against the condition value (right). For example, flag 3 against value 2 with GEqual
        /// gives true. An unlisted type gives false.
        /// </summary>
        bool CheckFlag(int leftValue, int rightValue, FlagCheckType type)
        {
            switch (type)
            {
                case FlagCheckType.True: return true;
                case FlagCheckType.False: return false;
                case FlagCheckType.Equal: return leftValue == rightValue;
                case FlagCheckType.GEqual: return leftValue >= rightValue;
                case FlagCheckType.Greater: return leftValue > rightValue;
                case FlagCheckType.LEqual: return leftValue <= rightValue;
                case FlagCheckType.Less: return leftValue < rightValue;
                case FlagCheckType.NotEqual: return leftValue != rightValue;
            }
            return false;
        }
    }
}
