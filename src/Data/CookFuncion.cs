/*
 * Holds a fixed table of twenty cooking-effect entries, each carrying only a text key for its
 * explanation; callers reach an entry by its position in sCookFunc.
 */
using Alvanix.rLib;

namespace JaldaVel.Data
{
	/// <summary>データ；料理が持つ効果</summary>
	public struct CookFuncion
	{
		/// <summary>
		/// Stores a TextEC key, not the string itself, so the table holds no text of its own.
		/// </summary>
		public TextEC	Explain{ get; set;}		/// <summary>効果説明文 ※料理の部位で表示させない。literallystringと同じ扱い。</summary>

		/// <summary>
		/// Entries are identified by position: index 1 holds RecipeFunction_002 and index 19 holds
		/// RecipeFunction_020, so for indices 1 to 19 the key number is the index plus one. Only
		/// the array reference is readonly, so its elements can still be replaced.
		/// </summary>
		public static readonly CookFuncion[] sCookFunc = new CookFuncion[20]{
			new CookFuncion(){ Explain = TextEC.Name_Lidia },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_002 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_003 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_004 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_005 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_006 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_007 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_008 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_009 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_010 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_011 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_012 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_013 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_014 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_015 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_016 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_017 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_018 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_019 },
			new CookFuncion(){ Explain = TextEC.RecipeFunction_020 },
		};
	}
}
