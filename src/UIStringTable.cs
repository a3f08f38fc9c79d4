/*
 * Looks up UI text for the active Language: the static constructor picks English, UILanguage swaps
 * the active row, and Get indexes that row by UIStringID.
 */
using JaldaVel.Data;

namespace JaldaVel
{
	public static class UIStringTable
	{
		private static string[] currentTable;
		private static Language currentLanguageId;
		private static Language defaultLanguageId;
		
        /// <summary>
        /// Rows follow the numeric Language values and columns follow the numeric UIStringID
        /// values, so every row must list its strings in the same order.
        /// </summary>
        private static string[][] textTable = new string[][]{
			new string[] {
				"Cancel",
				"OK",
				"Tweet",
				"Please input PIN.",
				"Please input message.",
				"#AdventureBarLabyrinth",
			},
			new string[] {
				"Cancel",
				"OK",
				"Tweet",
				"PINを入力してください",
				"ツイートを入力してください",
				"#不思議の国のラビリンス",
			},
		};
		
        public static string Get(UIStringID id)
		{
			return currentTable[(int)id];
		}
		
		public static Language UILanguage
		{
			get
			{
				return currentLanguageId;
			}
			
			set
			{
				if(currentLanguageId != value){
					currentLanguageId = value;
					currentTable = textTable[(int)currentLanguageId];
				}
			}
		}
		
		static UIStringTable()
		{
			defaultLanguageId = Language.English;
			currentLanguageId = defaultLanguageId;
			currentTable = textTable[(int)currentLanguageId];
		}
	}
}
