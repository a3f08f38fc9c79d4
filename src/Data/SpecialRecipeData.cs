/*
 * Decodes the special-recipe table, whose records share the name, icon, method, explanation,
 * effect, experience and appearance fields with RecipeData. In place of ingredients and hints,
 * each record carries a jewel price. After a header and a record count, one effect count fixes the
 * length of every record's effect array.
 */
using System;
using Sce.PlayStation.Core;
using Alvanix.rLib;

namespace JaldaVel.Data
{
	/// <summary>データ：専用レシピ</summary>
	public struct SpecialRecipeData : IRecipeData
	{
		public TextEC				Name{ get; set; }			/// <summary>名前</summary>
		public IconType				Icon{ get; set; }			/// <summary>表示アイコン</summary>
		public CookMethodType		Method{ get; set; }			/// <summary>料理法　煮る／焼く ： CookMethod enum参照</summary>
		public short				Jewel{ get; set; }			/// <summary>値段</summary>
		public TextEC				Explain{ get; set; }		/// <summary>説明文</summary>
		public RecipeFunctionData[]	Function{ get; set; }		/// <summary>効果</summary>
		public short				Exp{ get; set; }				/// <summary>取得経験値</summary>
		public ScenarioLabel        AppearFlag { get; set; }	/// <summary>出現制御フラグ</summary>

		public static SpecialRecipeData[] CreateDB( rDataBuffer data){
			rBytesConverter bytesConverter = new rBytesConverter(data);
			bytesConverter.Seek(4);

			int count = bytesConverter.ToInt32();

			SpecialRecipeData[] datas = new SpecialRecipeData[ count ];

			// Only the effect count is stored before the records. For example, a funcCount of 2
			// makes each record read two pairs of Int32 type and Int16 parameter.
			int funcCount		= bytesConverter.ToInt16();

			for( int i=0;i<count; i++){
				datas[i].Name			= (TextEC)bytesConverter.ToInt32();
				datas[i].Icon			= (IconType)bytesConverter.ToInt32();
				datas[i].Method			= (CookMethodType)bytesConverter.ToInt32();
				// The price is read between the method and the explanation, the point at which
				// RecipeData reads its ingredients and hints.
				datas[i].Jewel			= bytesConverter.ToInt16();
				datas[i].Explain		= (TextEC)bytesConverter.ToInt32();
				datas[i].Function		= new RecipeFunctionData[ funcCount ];

				RecipeFunctionData func = new RecipeFunctionData();
				for( int j=0;j<funcCount;j++){
					func.Type					= (CookFuncType)bytesConverter.ToInt32();
					func.Param					= bytesConverter.ToInt16();
					datas[i].Function[j]	= func;
				}

				datas[i].Exp            = bytesConverter.ToInt16();

				datas[i].AppearFlag     = (ScenarioLabel)bytesConverter.ToInt32();

			}
			return datas;
		}

	}
}
