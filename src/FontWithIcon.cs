/*
 * Extends rFontText so icon sprites can sit in place of chosen characters. On Set, the manager's
 * CreateIcon swaps each icon character for a space and registers a sprite under that character's
 * index; after the base text is laid out, each sprite's quad is fitted to that character's
 * rectangle. Visibility and matrix changes are copied to every sprite, and the text renders itself
 * only when it was not added to the font's list.
 */
using System.Collections.Generic;

using Alvanix.rLib;

namespace JaldaVel
{
    /// <summary>
    /// rFontTextのアイコン付き。LogueFontManager.CreateFontTextで作成して使う。 
    /// </summary>
    public class FontWithIcon : rFontText
    {
        LogueFontManager _manager;
        public bool AddedList { get; protected set; }
        /// <summary>
        /// Live view of the sprites, read by the manager's DestroyIcon.
        /// </summary>
        public Dictionary<int, rSprite>.ValueCollection SpriteList { get { return _indexSpriteDic.Values; } }

        public override bool IsVisible
        {
            get
            {
                return base.IsVisible;
            }
            set
            {
                // Sprites follow the text's visibility before the base value changes.
                foreach (var item in _indexSpriteDic.Values)
                {
                    item.IsVisible = value;
                }
                base.IsVisible = value;
            }
        }

        public override rMatrix4 Matrix
        {
            get
            {
                return base.Matrix;
            }
            set
            {
                // Icons receive the same matrix as the text.
                IconMatrix = value;
                base.Matrix = value;
            }
        }

        /// <summary>
        /// アイコン(スプライト)の変形行列
        /// </summary>
        public rMatrix4 IconMatrix {
            set
            {
                foreach (var item in _indexSpriteDic.Values)
                {
                    item.Matrix = value;
                    // IsUpdate flags each sprite to be rebuilt with the new matrix.
                    item.IsUpdate = true;
                }
            }
        }

        /// <summary>
        /// アイコンの座標を移動させる
        /// </summary>
        public void TranslateIconMatrix(float x, float y, float z)
        {
            foreach (var item in _indexSpriteDic.Values)
            {
                item.Matrix.Translate(x, y, z);
                item.IsUpdate = true;
            }
        }

        /// <summary>
        /// Maps a character index in the laid-out text to the sprite drawn there.
        /// </summary>
        Dictionary<int, rSprite> _indexSpriteDic = new Dictionary<int, rSprite>();


        public FontWithIcon(LogueFontManager manager, bool addedlist, rFontMap fontmap, rShader shader) : base(manager.Font, fontmap, shader)
        {
            _manager = manager;
            AddedList = addedlist;
        }

        public override void Dispose()
        {
            // Sprites are returned to the manager before the dictionary is cleared, because
            // DestroyIcon walks this dictionary's values.
            _manager.DestroyIcon(this);
            _indexSpriteDic.Clear();
            base.Dispose();
        }

        public override void Set(string text, float x, float y, float z, rVector4 color, bool isVisible = true)
        {
            //既存アイコンを消す
            _manager.DestroyIcon(this);
            _indexSpriteDic.Clear();

            //スプライトを作る
            text = _manager.CreateIcon(this, text);

            base.Set(text, x, y, z, color, isVisible);

            //文字位置に合わせてスプライトを変形
            rRect rect = new rRect();
            float f = 0;
            foreach (var item in _indexSpriteDic)
            {
                // Needs base.Set to have run first so the rectangle reflects the new layout.
                GetCharaRect(item.Key,ref rect,ref f);

                rVector3[] p = item.Value.Verticies.Pos;

                // Corners go (x, y), (x, y+h), (x+w, y), (x+w, y+h): a rect at 10, 20 sized 16 by
                // 16 puts p[3] at 26, 36.
                p[0].x = rect.x;
                p[0].y = rect.y;

                p[1].x = rect.x;
                p[1].y = rect.y + rect.height;

                p[2].x = rect.x + rect.width;
                p[2].y = rect.y;

                p[3].x = rect.x + rect.width;
                p[3].y = rect.y + rect.height;

                p[0].z = p[1].z = p[2].z = p[3].z = z;

                item.Value.IsUpdate = true;
            }
        }

        
        public override void Clear()
        {
            _manager.DestroyIcon(this);
            _indexSpriteDic.Clear();
            base.Clear();
        }


        public void AddSprite(int idx, rSprite sp)
        {
            // Dictionary.Add throws on an index already present; Set and Clear empty the
            // dictionary before new sprites arrive.
            _indexSpriteDic.Add(idx, sp);
        }


        public override void Render()
        {
            Render(true);
        }

        public void Render(bool renderFont)
        {
            // Texts added to the font's list draw nothing here, whatever renderFont says.
            if (!AddedList)
            {
                foreach (var item in _indexSpriteDic.Values)
                {
                    item.Render();
                }

                //それ以外の部分はrFontManagerの管理下
                if (renderFont)
                {
                    base.Render();
                }
            }
        }
    }
}
