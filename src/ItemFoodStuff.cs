/*
 * Ingredient item read from FoodStuffDB, whose icon comes from a per-type table indexed by the
 * record's Type. Its menu offers only Pickup and Throw, without consulting the base menu. Use,
 * UseEffect, Hit and Equip all return false, so the item has no effect of its own when used or
 * thrown.
 */
using Alvanix.rLib;
using JaldaVel.Data;

//******************************************************************
namespace JaldaVel
{
	//******************************************************************
	public class ItemFoodStuff : ItemBase
	{
		public override string CatalogName { get { return base.CatalogName; } }
		
		//******************************************************************
		public override Data.IItemData CommonData { get { return ItemData; } }
		public Data.FoodStuff ItemData { get; protected set; }
		public override int SalePrice { get { return CommonData.SalePrice; } }
		public override int PurchasePrice { get { return CommonData.PurchasePrice; } }
		/// <summary>
		/// The record's Type is cast to int and used as an index into FoodStuffTypeData.sData, so
		/// every Type value must be a valid index into that table.
		/// </summary>
		public override IconSymbolCut Symbol { get { return FoodStuffTypeData.sData[(int)ItemData.Type].Symbol; } }
		
		//******************************************************************
		/** インスタンスを作成 */
		public ItemFoodStuff(int id)
		{
			Type = ItemType.FoodStuff;
			ID = id;
			ItemData = GameMain.I.Database.FoodStuffDB.GetData(id);
			Name = GameMain.I.TextManager.GetText(CommonData.Name);
		}
		
		//******************************************************************
		/** コピーコンストラクタ */
		public ItemFoodStuff(ItemFoodStuff src) : base(src)
		{
			ItemData = src.ItemData;
		}
		
		//******************************************************************
		public override object Clone() 
		{ 
			return new ItemFoodStuff(this); 
		}
	
		//******************************************************************
		public override TextC[] GetUseOpetion(CharacterBase user)
		{
			// A fixed two-entry list, so no Use or equip option ever appears for ingredients.
			return new TextC[]{ TextC.MenuItem_Pickup, TextC.MenuItem_Throw };
		}
		
		//******************************************************************
		public override bool Use(CharacterBase user)
		{
			return false;
		}

		//******************************************************************
		public override bool UseEffect(CharacterBase user, int param)
		{
			return false;
		}	
		
		//******************************************************************
		public override bool Hit(CharacterBase pitcher, CharacterBase catcher)
		{
			// A thrown ingredient deals no damage and reports false.
			return false;
		}
		
		//******************************************************************
		public override bool Equip(CharacterBase user, bool equip)
		{
			return false;
		}
	}
}
