/*
 * Coin pile whose value is its Quantity. Both prices equal the quantity, and the display name is
 * formatted text that includes it. Its ID is fixed at 0 and the constructor loads no database
 * record. It is saved as the base record followed by a 32-bit quantity, and read back in the same
 * order. It can only be picked up or thrown, and a throw deals a tenth of the quantity as damage.
 */
using System.IO;
using Alvanix.rLib;
using JaldaVel.Data;

//******************************************************************
namespace JaldaVel
{
	//******************************************************************
	public class ItemMoney : ItemBase
	{
		/// <summary>
		/// The name is formatted on every read, so it always reflects the current Quantity.
		/// </summary>
		public override string Name { get { return GameMain.I.TextManager.GetText(TextC.Money_001, Quantity); } }
		public override string CatalogName { get { return base.CatalogName; } }

		//******************************************************************
		public override Data.IItemData CommonData { get { return ItemData; } }
		public Data.Weapon ItemData { get; protected set; }
		public int Quantity { get; set; }
		public override int SalePrice { get { return Quantity; } }
		public override int PurchasePrice { get { return Quantity; } }
		
		//******************************************************************
		/** インスタンスを作成 */
		public ItemMoney(int quantity)
		{
			Type = ItemType.Money;
			// Every money item shares ID 0; the amount lives only in Quantity.
			ID = 0;
			Quantity = quantity;
		}
		
		//******************************************************************
		/** コピーコンストラクタ */
		public ItemMoney(ItemMoney src) : base(src)
		{
			Quantity = src.Quantity;
			ItemData = src.ItemData;
		}
		
		//******************************************************************
		public override object Clone() 
		{ 
			return new ItemMoney(this); 
		}
		
		//******************************************************************
		public override void Serialize(Stream dest)
		{
			// Version is set before base.Serialize runs, and the quantity is written after the
			// base record.
			Version = 0;
			base.Serialize(dest);
			rSerializer.Serialize(dest, Quantity);
		}
			
		//******************************************************************
		public override void Deserialize(Stream src)
		{
			base.Deserialize(src);
			// Reads in the same order Serialize writes: the base record first, then the 32-bit
			// quantity.
			Quantity = rSerializer.DeserializeInt32(src);
		}
		
		//******************************************************************
		public override TextC[] GetUseOpetion(CharacterBase user)
		{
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
			// Integer division: a pile of 95 deals 9 damage, and anything under 10 deals 0.
			int Dmg = Quantity / 10;
			Data.IFunction fi = new Data.FunctionInfo(Data.FunctionType.NormalAttack, (short)Dmg);
			IFunction FuncATK = new FunctionForCharacter(pitcher, CatalogName, catcher);
			FuncATK.Execute(fi);
			return true;
		}
		
		//******************************************************************
		public override bool Equip(CharacterBase user, bool equip)
		{
			return false;
		}
	}
}
