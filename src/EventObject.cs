/*
 * Wraps map objects, map events, bare script triggers and plain images as map objects that start a
 * resource script when stepped on or searched. Each constructor picks the object type passed to
 * the base class. It also decides which of the two script slots holds a script and fills the other
 * with ResourceID.__NONE__. OnStep and OnSearch act only when the object is valid and the slot's
 * id is above zero. They still return true while a dungeon backup is loading, so the hit counts
 * even though no script starts. The image variant adds its own depth offset each time the render
 * position is set.
 */
using System;
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    /// <summary>
    /// イベントオブジェクト
    /// </summary>
    public class EventObject : MapObjectBase
    {
        MapObjectData _objectData;

        MapEventData _eventData;

        IconSymbolCut _spriteNo;
        protected override int SpriteNo
        {
            get { return (int)_spriteNo; } 
            set { _spriteNo = (IconSymbolCut)value ; }
        }

        ResourceID _onSearchScript;

        ResourceID _onStepScript;

        public override string Name
        {
            get { return ((MapObjectID)ID).ToString(); }
        }

        /// <summary>
        /// マップの色
        /// </summary>
        rVector4 _mapColor;
        public override rVector4 MapColor
        {
            get { return _mapColor; }
        }       
        

        float _zorder = 0.0f;
        public override rVector2 RenderPos
        {
            get { return base.RenderPos; }
            protected set
            {
                base.RenderPos = value;
                if (Sprite != null)
                {
                    // Runs after the base setter has written M43 from the tile row, so the offset
                    // sits on top of that depth on every move. For example, addz 0.5 at row 10
                    // gives -5005.0 + 10 + 0.5 = -4994.5.
                    Sprite.Matrix.M43 += _zorder;
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EventObject(MapObjectID id, MapObjectData data, MapData map)
            : base(ObjectType.Object, (int)id, map)
        {
            _objectData = data;
            _spriteNo = data.UI;
            _onSearchScript = data.Script;
            _onStepScript = ResourceID.__NONE__;
            Scale = 2.0f;
            _mapColor = rColors.Transparent;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EventObject(MapEventID id, MapEventData data , bool isOnStep, MapData map)
            : base(ObjectType.Event, (int)id, map)
        {
            _eventData = data;
            // A frame number of -1 makes SpriteNo negative, so the base SetSprite creates no
            // sprite for plain events.
            _spriteNo = (IconSymbolCut)(-1);
            // A step event keeps its script only in the step slot and a search event only in the
            // search slot, so one event never answers both.
            if (isOnStep)
            {
                _onSearchScript = ResourceID.__NONE__;
                _onStepScript = data.Script;
            }
            else
            {
                _onStepScript = ResourceID.__NONE__;
                _onSearchScript = data.Script;
            }
            Scale = 2.0f;
            _mapColor = rColors.Transparent;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EventObject(IconSymbolCut spriteNo, ResourceID onStepScript, ResourceID onSearchScript, MapData map)
            : base(ObjectType.Event, -1, map)
        {
            _spriteNo = spriteNo;
            _onSearchScript = onSearchScript;
            _onStepScript = onStepScript;
            Scale = 2.0f;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EventObject(int id , IconSymbolCut spriteNo, float addz, MapData map)
            : base(ObjectType.Image,  id , map)
        {
            _spriteNo = spriteNo;
            // Extra depth added in RenderPos after the base class has set the row depth.
            _zorder = addz;
            Scale = 1.0f;
            _mapColor = rColors.Transparent;
        }

        /// <summary>
        /// ステップスクリプトを実行する
        /// </summary>
        public override bool OnStep(CharacterBase chara, bool dash)
        {
            // Only script ids above zero start anything; zero or negative ids mean no script.
            if (IsValid && 0 < (int)_onStepScript)
            {
                // Without a DungeonManager the script always starts. During backup loading it is
                // skipped, but true is still returned so the step counts as handled.
                if (DungeonManager.I == null
                                    || !DungeonManager.I.IsLoadingBackup)
                {
                    GameMain.I.ScriptManager.LoadAndStart(_onStepScript, false);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// サーチスクリプトを実行する
        /// </summary>
        public override bool OnSearch(CharacterBase chara)
        {
            if (IsValid && 0 < (int)_onSearchScript)
            {
                if (DungeonManager.I == null
                                    || !DungeonManager.I.IsLoadingBackup)
                {
                    GameMain.I.ScriptManager.LoadAndStart(_onSearchScript, false);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the color that MapColor reports from now on.
        /// </summary>
        public void SetMapColor(rVector4 color)
        {
            _mapColor = color;
        }
    }
}
