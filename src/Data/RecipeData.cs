/*
 * Decodes the recipe table from an rDataBuffer into RecipeData records. Each record holds name and
 * explanation keys, an icon, a cooking method, ingredient IDs, hint flags, effects, experience and
 * an appearance flag. The buffer holds a header, a record count and then three sizes that fix how
 * many ingredients, hints and effects every record has, followed by the records with their fields
 * in order.
 */
using System;
using Sce.PlayStation.Core;
using Alvanix.rLib;

namespace JaldaVel.Data
{
	/// <summary>データ：レシピ</summary>
	public struct RecipeData : IRecipeData
	{
		public TextEC				Name{ get; set; }			/// <summary>名前</summary>
		public IconType				Icon{ get; set; }			/// <summary>表示アイコン</summary>
		public CookMethodType		Method{ get; set; }			/// <summary>料理法　煮る／焼く ： CookMethod enum参照</summary>
		public FoodStuffID[]		Ingredient{ get; set; }		/// <summary>材料</summary>
		public bool[]				Hint{ get; set; }			/// <summary>材料/時限ヒント</summary>
		public TextEC				Explain{ get; set; }		/// <summary>説明文</summary>
		public RecipeFunctionData[]	Function{ get; set; }		/// <summary>効果</summary>
		public short				Exp{ get; set; }				/// <summary>取得経験値</summary>
		public ScenarioLabel        AppearFlag { get; set; }	/// <summary>出現制御フラグ</summary>

		public static RecipeData[] CreateDB( rDataBuffer data){
			rBytesConverter bytesConverter = new rBytesConverter(data);
			bytesConverter.Seek(4);

			int count = bytesConverter.ToInt32();

			RecipeData[] datas = new RecipeData[ count ];

			// These three sizes are read once, before any record, and apply to every record, so
			// all recipes get arrays of equal length. For example, an ingreCount of 4 makes each
			// record read four Int32 ingredient IDs.
			int ingreCount		= bytesConverter.ToInt16();
			int hintCount		= bytesConverter.ToInt16();
			int funcCount		= bytesConverter.ToInt16();

			for( int i=0;i<count; i++){
				datas[i].Name			= (TextEC)bytesConverter.ToInt32();
				datas[i].Icon			= (IconType)bytesConverter.ToInt32();
				datas[i].Method			= (CookMethodType)bytesConverter.ToInt32();
				datas[i].Ingredient		= new FoodStuffID[ ingreCount ];
				for( int j=0;j<ingreCount;j++){
					datas[i].Ingredient[j]	= (FoodStuffID)bytesConverter.ToInt32();
				}
				datas[i].Hint			= new bool[ hintCount ];
				for( int j=0;j<hintCount;j++){
					datas[i].Hint[j]		= bytesConverter.ToBoolean();
				}
				datas[i].Explain		= (TextEC)bytesConverter.ToInt32();
				datas[i].Function		= new RecipeFunctionData[ funcCount ];
				// Each effect is read as an Int32 type followed by an Int16 parameter.
				RecipeFunctionData func = new RecipeFunctionData();
				for( int j=0;j<funcCount;j++){
					func.Type					= (CookFuncType)bytesConverter.ToInt32();
					func.Param					= bytesConverter.ToInt16();
					datas[i].Function[j]	= func;
				}

				datas[i].Exp            = bytesConverter.ToInt16();

				// The reads must follow the file layout exactly, because moving any one of them
				// shifts every later field and every later record.
				datas[i].AppearFlag     = (ScenarioLabel)bytesConverter.ToInt32();

			}
			return datas;
		}

	}
}
