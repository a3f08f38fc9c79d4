/*
 * Holds the state shared by dungeon map objects: tile position, facing, validity, scale and a
 * sprite cut from a shared icon sheet. Subclasses choose the frame through SpriteNo and their
 * reactions through OnStep and OnSearch. SetSprite must run before positions show on screen,
 * because RenderPos only stores a value while a sprite exists. Move starts two eased tweens toward
 * the target tile, and Update advances them each frame until both finish. Mimic swaps in a
 * temporary sprite with another frame and hides the real one until MimicOff deletes it.
 */
using System;
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    /// <summary>
    /// ダンジョンマップオブジェクトの基底クラス
    /// </summary>
    public abstract class MapObjectBase : iMapObject, rIActor, IDisposable
    {
        /// <summary>
        /// Mapオブジェクト種別
        /// </summary>
        public ObjectType Type
        {
            get;
            protected set;
        }

        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get;
            protected set;
        }

        /// <summary>
        /// Turns tile positions into render positions here; subclasses also use it to test for land
        /// tiles.
        /// </summary>
        protected MapData _map = null;
        /// <summary>
        /// 名前
        /// </summary>
        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// 有効だよ
        /// </summary>
        public bool IsValid
        {
            get;
            set;
        }

        /// <summary>
        /// 移動中ですよ
        /// </summary>
        bool _move = false;
        public bool IsMove
        {
            get { return _move; }
        }

        /// <summary>
        /// タイル座標
        /// </summary>
        public TilePos Pos
        {
            get;
            protected set;
        }

        /// <summary>
        /// 向いている向き
        /// </summary>
        public Direction Dir
        {
            get;
            protected set;
        }

        /// <summary>
        /// マップの色
        /// </summary>
        public abstract rVector4 MapColor
        {
            get;
        }

        /// <summary>
        /// スケール
        /// </summary>
        public float Scale
        {
            get;
            protected set;
        }

        /// <summary>
        /// レンダリング位置
        /// </summary>
        rVector2 _renderPos;
        public virtual rVector2 RenderPos
        {
            get { return _renderPos; }
            protected set
            {
                // Depth follows the tile row: Pos.y 3 gives M43 = -5005.0 + 3 = -5002.0. Without a
                // sprite the new value is dropped and RenderPos keeps its old one.
                if (Sprite != null)
                {
                    Sprite.Matrix.M41 = value.x;
                    Sprite.Matrix.M42 = value.y;
                    Sprite.Matrix.M43 = -5005.0f + Pos.y;
                    _renderPos = value;
                }
            }
        }

        /// <summary>
        /// iMapObject.Renderer
        /// </summary>
        public rIRenderer Renderer
        {
            // Map objects draw through their sprites, so no separate renderer is offered.
            get { return null; }
        }

        protected CutSprite _iconCut = null;
        protected rSprite _sprite = null;
        rSprite _mimicSprite = null;
        /// <summary>
        /// While a mimic sprite exists it is returned instead of the real one. Position updates,
        /// visibility changes and renderer registration then act on the mimic, and the real sprite
        /// is not moved.
        /// </summary>
        public rSprite Sprite
        {
            get
            {
                if (_mimicSprite != null)
                {
                    return _mimicSprite;
                }
                return _sprite;
            }
        }

        protected abstract int SpriteNo
        {
            get;
            set;
        }

        /// <summary>
        /// 移動イージング
        /// </summary>
        protected rEasing _posXEase = new rEasing();
        protected rEasing _posYEase = new rEasing();

        /// <summary>
        /// ステップスクリプトを実行する
        /// </summary>
        public abstract bool OnStep(CharacterBase chara, bool dash);

        /// <summary>
        /// サーチスクリプトを実行する
        /// </summary>
        public abstract bool OnSearch(CharacterBase chara);

        public MapObjectBase(ObjectType type, int id, MapData map)
        {
            Type = type;
            ID = id;
            _map = map;
            _posXEase.SetEaseType(EasingType.EaseOutSine);
            _posYEase.SetEaseType(EasingType.EaseOutSine);
            IsValid = true;
        }

        public virtual void Dispose()
        {
            UnsetSprite();
        }

        /// <summary>
        /// 座標をセットする
        /// </summary>
        public void SetPosition(TilePos pos)
        {
            Pos = pos;
            RenderPos = _map.GetRenderPos(pos);
        }

        /// <summary>
        /// 向きをセットする
        /// </summary>
        public void SetDirection(Direction dir)
        {
            Dir = dir;
        }

        /// <summary>
        /// 移動
        /// </summary>
        public void Move(TilePos pos, float speed)
        {
            TilePos diff = pos - Pos;

            // The duration is the offset's step number times speed. If GetStepNum returns 2 and
            // speed is 0.1, both tweens run for 0.2.
            float spd = diff.GetStepNum() * speed;
            rVector2 p = _map.GetRenderPos(pos);
            _posXEase.Set(spd, RenderPos.x, p.X);
            _posYEase.Set(spd, RenderPos.y, p.Y);

            // Pos jumps to the target at once while the drawn position catches up in Update, so
            // tile checks see the new tile straight away.
            Pos = pos;
            _move = true;
        }

        public virtual void SetSprite(CutSprite cutsp)
        {
            _iconCut = cutsp;
            // Negative frame numbers mean no sprite, as used by plain events.
            if (0 <= SpriteNo)
            {
                _sprite = _iconCut.GetSprite(SpriteNo, rAnchor.At.CENTER, true);
                // Scale goes only on the diagonal; the translation is set afterwards through
                // SetPosition.
                _sprite.Matrix.M11 = _sprite.Matrix.M22 = _sprite.Matrix.M33 = Scale;

                // Reapplies the stored tile so the new sprite gets its translation and depth.
                SetPosition(Pos);
            }
        }

        public void UnsetSprite()
        {
            // Clearing _iconCut makes any later call, such as Dispose after a Remove, do nothing.
            if (_iconCut != null)
            {
                _iconCut.DeleteSprite(_sprite);
                _iconCut.DeleteSprite(_mimicSprite);
                _iconCut = null;
            }
        }

        public void SetSpriteNo(IconSymbolCut no)
        {
            SpriteNo = (int)no;

            // Before SetSprite the number is only stored and used when the sprite is created.
            // Afterwards the existing sprite's texture rectangle is moved to the new frame.
            if (_iconCut != null && _sprite != null)
            {
                iCutSpriteData data = _iconCut.GetData((int)no);

                _sprite.SetTextureRect(_iconCut.Sprite.Texture,
                     data.Left, data.Width, data.Top, data.Height);

            }
        }

        public virtual void Mimic(IconSymbolCut spriteno)
        {
            // A second Mimic while one is active is ignored, and before SetSprite there is no
            // sheet to cut from, so nothing happens.
            if (_mimicSprite == null && _iconCut != null)
            {
                _mimicSprite = _iconCut.GetSprite((int)spriteno, rAnchor.At.CENTER, true);
                _mimicSprite.Matrix.M41 = RenderPos.x;
                _mimicSprite.Matrix.M42 = RenderPos.y;
                _mimicSprite.Matrix.M43 = -5005.0f + Pos.y;
                // The mimic's scale is fixed at 2 rather than taken from Scale.
                _mimicSprite.Matrix.M11 = _mimicSprite.Matrix.M22 = _mimicSprite.Matrix.M33 = 2.0f;
                if (_sprite != null)
                {
                    _sprite.IsVisible = false;
                }
            }
        }
        
        public virtual void MimicOff()
        {
            if (_mimicSprite != null)
            {
                if (_iconCut != null)
                {
                    _iconCut.DeleteSprite(_mimicSprite);
                }
                _mimicSprite = null;
                if (_sprite != null)
                {
                    _sprite.IsVisible = true;
                }
            }
        }

        public virtual void Update(float delta)
        {
            if (_move)
            {
                // _move stays true only while both Add calls return true. Once it is false, later
                // updates leave the position alone.
                _move &= _posXEase.Add(delta);
                _move &= _posYEase.Add(delta);

                RenderPos = new rVector2(_posXEase.Current, _posYEase.Current);
            }
        }
    }
}
