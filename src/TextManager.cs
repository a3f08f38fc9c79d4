/*
 * Keeps one text database per TextResourceID and the font for the current language. SetLanguage
 * unloads all databases, loads the common one for the new language and starts reading that
 * language's character file; CreateFont, called once that file is ready, builds the rFont and the
 * LogueFontManager exposed as Font. Load maps a language and resource id to a database file path,
 * and the GetText overloads check the enum range, look up an entry by index and can format it with
 * arguments.
 */
using System;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	public class TextManager : IDisposable
	{
        /// <summary>
        /// Texture width passed to rFont when the font is built.
        /// </summary>
        private const int TEXTURE_X_LEN = 1024;

        private rFont _font;
        /// <summary>
        /// Starts at -1 so the first SetLanguage call does not take the early return unless a
        /// language has the value -1.
        /// </summary>
        private Language _language = (Language)(-1);
        /// <summary>
        /// Set by SetLanguage and consumed by CreateFont, which closes it and clears the field.
        /// </summary>
        private rFile _LangCharaFile;

        /// <summary>
        /// Indexed by (int)TextResourceID; Max gives the slot count.
        /// </summary>
        private rDatabase<TextData>[] _db = new rDatabase<TextData>[(int)TextResourceID.Max];

        public bool IsReady
        {
            get
            {
                // True only when no database is loading; a database that was never loaded counts
                // as ready if it does not report loading.
                bool is_ready = true;
                for (int i = 0; i < _db.Length; i++)
                {
                    is_ready &= !(_db[i].IsLoading);
                }
                return is_ready;
            }
        }
		public Language Language
		{
			get{ return _language; }
		}
		public LogueFontManager Font
        {
            get;
            private set;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TextManager()
		{
            // Every slot gets a database here, so the index lookups below never meet a null slot.
            for( int t=0 ; t<_db.Length ; t++ )
            {
                _db[t] = new rDatabase<TextData>(TextData.CreateDB);
            }
		}

		/// <summary>
		/// 終了処理
		/// </summary>
        public void Dispose()
        {
            // Both are null until CreateFont has run.
            Font?.Dispose();
            _font?.Dispose();
            Unload();
        }

        /// <summary>
        /// 言語設定
        /// </summary>
        /// <param name="lang">言語</param>
        public bool SetLanguage( Language lang )
        {
			// The same language returns at once: no database is reloaded and Font is kept.
			if( _language == lang )
			{
                return true;
			}
			// All databases are unloaded but only Common is loaded again, so callers must reload
			// any other resource they need after a change.
			Unload();
			_language = lang;
			Load( TextResourceID.Common );

			// 文字データ作成
			var charaFileName = "";
			switch( lang )
			{
			case Language.Japanese:
				charaFileName = "Resources/JLang.txt";
				break;
			case Language.English:
				charaFileName = "Resources/ELang.txt";
				break;
			}

			// (爆誕で作ったファイルを使用するかチャレンジ！！)
			var file = new rFile( charaFileName );
			// The old Font is dropped so CreateFont builds a new one from the new character file.
			if( Font != null )
            {
                Font.Dispose();
            }
            Font = null;

			file.ReadAll();
			_LangCharaFile = file;

            return true;
        }

        /// <summary>
        /// Returns true only on the call that builds the font; it returns false both when Font
        /// already exists and when the character file is not ready yet.
        /// </summary>
        public bool CreateFont()
        {
            bool result = false;
			if (Font == null )
            {
				if( _LangCharaFile != null && _LangCharaFile.isReady == true )
				{
					// Size 32, built from the characters in the language file's text.
					_font = new rFont(32, _LangCharaFile.text, rFontStyle.Normal, TEXTURE_X_LEN);
					Font = new LogueFontManager(_font);
					_LangCharaFile.Close();
					_LangCharaFile = null;
					result = true;
				}
			}
			return result;
        }


        /// <summary>
        /// 指定したリソースIDのデータをロード
        /// </summary>
        public void Load(TextResourceID resourceID)
        {
			// The path is the folder, a language letter and the resource's file name; English with
			// Dungeon gives "Resources/DB/EtextDungeon.dat".
			string langTag = "Resources/DB/";
			switch( _language )
			{
			case Language.Japanese:
				langTag += "J";
				break;
			case Language.English:
				langTag += "E";
				break;
			}

            //各ID毎のデータベースをロード
            switch (resourceID)
            {
                case TextResourceID.Common:
                    langTag += "text.dat";
                    break;
                case TextResourceID.Dungeon:
                    langTag += "textDungeon.dat";
                    break;
                case TextResourceID.Event1:
                    langTag += "textEvent1.dat";
                    break;
                case TextResourceID.EventCommon:
                    langTag += "textEventCommon.dat";
                    break;
                case TextResourceID.Staffroll:
                    langTag += "textStaffroll.dat";
                    break;
            }
            // Loads into the slot for that id, which IsLoading and IsLoaded then report on.
            _db[(int)resourceID].LoadData(langTag);
        }

		/// <summary>
        /// 指定したリソースIDのデータをアンロード
		/// 何度行ってもOK
        /// </summary>
        public void Unload(TextResourceID resourceID)
        {
            _db[(int)resourceID].UnloadData();
        }

		/// <summary>
		/// 登録されている全てのデータをアンロード
		/// </summary>
		public void Unload()
		{
            for (int i = 0; i < _db.Length; i++)
            {
                _db[i].UnloadData();
            }
		}

		/// <summary>
		/// 指定したリソースIDのデータをロード成否チェック
		/// </summary>
		/// <returns>The loading.</returns>
		/// <param name="resourceID">Resource ID.</param>
		public bool IsLoading(TextResourceID resourceID)
		{
			return _db[(int)resourceID].IsLoading;
		}

		/// <summary>
		/// 指定したリソースIDのデータをロード成否チェック
		/// </summary>
		/// <returns>The loading.</returns>
		/// <param name="resourceID">Resource ID.</param>
		public bool IsLoaded(TextResourceID resourceID)
		{
			return _db[(int)resourceID].IsLoaded;
		}

		/// <summary>
		/// 文字列を取得
		/// [注意！] 参照をローカルに内部保持して参照しています
		/// 長い時間残ってしまうとメモリ太りの原因となります
		/// </summary>
		public string GetText(TextC text)
		{
			// Max is an exclusive bound; a negative or too-large value returns an empty string
			// without touching the database.
			if ((int)text < 0 || (int)TextC.Max <= (int)text)
			{
				return "";
			}
			return GetText(TextResourceID.Common, (int)text);
		}
		public string GetText(TextC text, params object[] args)
		{
			string ans = GetText(text);
			// The stored text is a format string; "{0} gold" with 5 gives "5 gold".
			return string.Format(ans, args);
		}
		public string GetText(TextD text)
		{
			if ((int)text < 0 || (int)TextD.Max <= (int)text)
			{
				return "";
			}
			return GetText(TextResourceID.Dungeon, (int)text);
		}
		public string GetText(TextD text, params object[] args)
		{
			string ans = GetText(text);
			return string.Format(ans, args);
		}
		
		public string GetText(TextEC text)
		{
			if ((int)text < 0 || (int)TextEC.Max <= (int)text)
			{
				return "";
			}
			return GetText(TextResourceID.EventCommon, (int)text);
		}
		public string GetText(TextEC text, params object[] args)
		{
			string ans = GetText(text);
			return string.Format(ans, args);
		}
		public string GetText(TextE1 text)
		{
			if ((int)text < 0 || (int)TextE1.Max <= (int)text)
			{
				return "";
			}
			return GetText(TextResourceID.Event1, (int)text);
		}
		public string GetText(TextE1 text, params object[] args)
		{
			string ans = GetText(text);
			return string.Format(ans, args);
		}
		
		
		public string GetText(TextSR text)
		{
			// The value goes to the staff roll database as an index with no range check here.
			return GetText(TextResourceID.Staffroll, (int)text);
		}

		public string GetText(TextResourceID resID, int text)
		{
			// The entry is looked up by the enum value cast to int, so enum order must match the
			// database order.
			return _db[(int)resID].GetData( text ).Text;
		}
		public string GetText(TextResourceID resID, int text, params object[] args)
		{
			string ans = GetText(resID, text);
			return string.Format(ans, args);
		}
	}
}
