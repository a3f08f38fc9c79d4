/*
 * Builds concrete items from a type and database id, from a random pick, or from a serialized
 * stream. Create maps each type to its item class, then returns null when the built item's record
 * kind disagrees with the type. It reroutes Drug ids whose record is not a drug to ItemFood, and
 * Sword ids whose record is not a sword to ItemArrow. CreateRandom retries with fresh ids until
 * Create succeeds. The stream overload peeks at the header, then lets the item read the whole
 * record.
 */
using System.IO;
using Alvanix.rLib;
using JaldaVel.Data;

//****************************************************
namespace JaldaVel
{
	//****************************************************
	public static class ItemFactory
	{
		
		/** 通常排出アイテム */
		public static readonly Data.ItemType[] sNormalItemType = new Data.ItemType[]{
			ItemType.Sword, 
			ItemType.Arrow,
			ItemType.Shield,
			ItemType.Ring,
			ItemType.Scroll,
			ItemType.Wand,
			ItemType.Drug, 
			ItemType.Food, 
		};
		
		//****************************************************
		public static IItem CreateRandom()
		{
			return CreateRandom(sNormalItemType);
		}
		
		//****************************************************
		public static IItem CreateRandom(Data.ItemType[] typelist)
		{
			// The type is drawn once outside the loop, so retries only draw new ids within that
			// type.
			ItemType type = typelist[GameMain.I.Random.Next(0, typelist.Length - 1)];
			IItem item;
			do
			{
				// Ids are drawn from the count that GetNumberOfItemKind reports for the type, and
				// the loop repeats while Create rejects the id.
				item = Create(type, GameMain.I.Random.Next(0, ItemBase.GetNumberOfItemKind(type) - 1));
			} while(item == null);
			
			return item;
		}
		
		//****************************************************
		public static IItem Create(ItemType type, int id)
		{
			ItemBase item = null;
			switch(type)
			{
			case ItemType.Arrow:
				item = new ItemArrow(id);
				break;
			case ItemType.Drug:
				{
					// The record's Kind picks the class. For example, a DrugDB id whose Kind is
					// Food becomes an ItemFood, and type is set to Food so the check below
					// compares against Food.
					if(GameMain.I.Database.DrugDB.GetData(id).Kind == ItemType.Drug) {
						item = new ItemDrug(id);
					}else{
						type = ItemType.Food;
						item = new ItemFood(id);
					}
				} break; 
			case ItemType.Food:
				item = new ItemFood(id);
				break;
			case ItemType.Money:
				// Money bypasses the kind check, and the id argument becomes the coin quantity.
				return new ItemMoney(id);
			case ItemType.Ring:
				item = new ItemRing(id);
				break;
			case ItemType.Scroll:
				item = new ItemScroll(id);
				break;
			case ItemType.Shield:
				item = new ItemShield(id);
				break;
			case ItemType.Sword:
				{
					if(GameMain.I.Database.WeaponDB.GetData(id).Kind == ItemType.Sword) {
						item = new ItemSword(id);
					}else{
						type = ItemType.Arrow;
						item = new ItemArrow(id);
					}
				} break; 
			case ItemType.Wand: 
				item = new ItemWand(id);
				break;
			case ItemType.FoodStuff:
				item = new ItemFoodStuff(id);
				break;
			} //switch(type)
			
			// Rejects an id whose record belongs to a different kind than the one requested, which
			// makes CreateRandom draw again.
			if(item.CommonData.Kind == type)
				return item;
			else
				return null;
		}
		
		//****************************************************
		public static IItem Create(Stream src)
		{
			ItemType type = (ItemType)rBytesConverter.ToInt8(src);
			int id = rBytesConverter.ToInt16(src);
			// Rewinds over the type byte and 16-bit id just read, so the item's Deserialize starts
			// at the beginning of the record.
			src.Seek(-3, SeekOrigin.Current);
			IItem item = Create(type, id);
			item.Deserialize(src);
			return item;
		}
	}
}
