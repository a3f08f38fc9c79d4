/*
 * Pairs an rFont with a cut-sprite sheet so chosen characters can be drawn as icons.
 * SetIconCharacter maps a character to an icon number, CreateFontText builds FontWithIcon texts
 * and may register them with the font, and CreateIcon turns each mapped character in a text into a
 * sprite plus a full-width space. Render draws the icon sprites and then the font with the UI
 * camera. CreateIconSprite is the only place the sprite sheet is set, so it must run before Render
 * and before CreateIcon meets a mapped character.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    /// <summary>
    /// フォント管理クラスを拡張。
    /// </summary>
    public class LogueFontManager : rIActor ,rIRenderer , IDisposable
    {
        CutSprite IconCutSprite { get; set; }
        public rFont Font { get { return _font;}}

        rFont _font;
        Dictionary<char, int> _iconCharacterDic = new Dictionary<char, int>();

        public LogueFontManager(rFont font)
        {
            _font = font;
        }

        public void Dispose()
        {
            _iconCharacterDic.Clear();
            IconCutSprite = null;
        }

        public bool SetIconCharacter(char c, int iconNo)
        {
            // An existing mapping for the character is replaced; the method always returns true.
            if(_iconCharacterDic.ContainsKey(c))
                _iconCharacterDic.Remove(c);

            _iconCharacterDic.Add(c, iconNo);

            return true;
        }
        /// <summary>
        /// 機種依存  ステータスのアイコンに使っている
        /// </summary>
        public void CreateIconSprite(rTexture tex, rDataBuffer buffer)
        {
            IconCutSprite = new CutSprite("LogueFontManager");
            IconCutSprite.Initialize(tex,buffer,false );
        }

        /// <summary>
        /// FontTextのアイコン付き版を作る
        /// </summary>
        /// <param name="addlist">テキストリストに追加するか</param>
        /// <returns>アイコン付きフォントテキスト</returns>
        public FontWithIcon CreateFontText(bool addlist)
        {
            var t = new FontWithIcon(this ,addlist, _font.FontMap, rFont.FontShader );
            
            // Only listed texts are drawn by the font; the others draw themselves in
            // FontWithIcon.Render.
            if (addlist)
            {
                _font.AddFontText(t);
            }

            return t;
        }


        public void RemoveFontText(rFontText text)
        {
            _font.RemoveFontText(text);
        }

        /// <summary>
        /// FontWithIcon.Set用のテキストにアイコン(スプライト)を設定。
        /// </summary>
        public string CreateIcon(FontWithIcon font, string text)
        {
            // Null text is returned as is, with no sprites made.
            if (text == null)  return text;

            StringBuilder sb = new StringBuilder(text);
            foreach (KeyValuePair<char, int> pair in _iconCharacterDic)
            {
                int index = 0;
                while (0 <= (index = text.IndexOf(pair.Key, index)))
                {
                    var sp = IconCutSprite.GetSprite(pair.Value, rAnchor.At.LeftMiddle, font.AddedList);
                    // Each sprite starts with the text's current matrix.
                    sp.Matrix = font.Matrix;

                    font.AddSprite(index, sp);

                    sb[index] = '　';
                    index++; //インデックスを更新しないと抜けられないので
                }
            }

            return sb.ToString();
        }


        #region rIActor, rRender
        /// <summary>
        /// FontManager.RemoveAndDisposeActorで呼ばれる
        /// </summary>
        public void DestroyIcon(FontWithIcon font)
        {
            // Hands every sprite of the text back to the sheet; the text clears its own dictionary
            // afterwards.
            foreach (var item in font.SpriteList)
            {
                IconCutSprite.DeleteSprite(item);
            }
        }

        public void Update(float delta)
        {
        }

        public void Render()
        {
            // Sets the UI camera so icons and text share it; icons are drawn before the font.
            rGraphics.I.Camera = GameMain.I.UICamera;
            IconCutSprite.Render();

            _font.Render();
        }
        
        #endregion


    }
}
