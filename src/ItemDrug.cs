/*
 * Potion item built from the DrugDB record for its id. Drinking it names the drinker as Target,
 * posts a message and clears IsValid. UseEffect then applies each non-None function of the record
 * to the drinker, who is both source and target. When thrown, the same functions reach whoever is
 * hit, with the thrower as source. The Use menu entry reads Drink, and Equip always declines.
 */
using Alvanix.rLib;
using JaldaVel.Data;

//******************************************************************
namespace JaldaVel
{
	//******************************************************************
	public class ItemDrug : ItemBase
	{
		public override string CatalogName { get { return base.CatalogName; } }
		
		//******************************************************************
		public override Data.IItemData CommonData { get { return ItemData; } }
		public Data.Drug ItemData { get; protected set; }
		public override int SalePrice { get { return CommonData.SalePrice; } }
		public override int PurchasePrice { get { return CommonData.PurchasePrice; } }
		public override Data.ResourceID Script { get { return ItemData.Script; } }
		
		//******************************************************************
		/** インスタンスを作成 */
		public ItemDrug(int id)
		{
			Type = ItemType.Drug;
			ID = id;
			// CommonData returns ItemData, so this assignment must come before the Name lookup on
			// the next line.
			ItemData = GameMain.I.Database.DrugDB.GetData(id);
			Name = GameMain.I.TextManager.GetText(CommonData.Name);
		}
		
		//******************************************************************
		/** コピーコンストラクタ */
		public ItemDrug(ItemDrug src) : base(src)
		{
			ItemData = src.ItemData;
		}
		
		//******************************************************************
		public override object Clone() 
		{ 
			return new ItemDrug(this); 
		}
		
		//******************************************************************
		/** この装備品が未識別かどうか */
		public override bool IsUnknown(CharacterBase owner)
		{
			// Identification is decided by the base IsIdentified check for this owner.
			return !IsIdentified(owner);
		}
		
		//******************************************************************
		public override TextC[] GetUseOpetion(CharacterBase user)
		{
			TextC[] opt = base.GetUseOpetion(user);
			// Only the Use entry is replaced, in place, so the base list's other entries and their
			// order stay as the base class built them.
			int ind = System.Array.IndexOf(opt, TextC.MenuItem_Use);
			opt[ind] = TextC.MenuItem_Drink;
			return opt;
		}
		
		//******************************************************************
		public override bool Use(CharacterBase user)
		{
			// Use only records the drinker as Target, announces the action and clears IsValid. The
			// record's functions are applied separately by UseEffect.
			Target = user;
			user.Message(TextC.MessageItem_Drink, user.Name, CatalogName);
			IsValid = false;
			return true;
		}

		//******************************************************************
		public override bool UseEffect(CharacterBase user, int param)
		{
			// Every function except None is applied to the user as both the source and
			// the target.
			foreach (var function in ItemData.Func)
			{
				Data.IFunction func = function;
				if (func.Type == FunctionType.None)
					continue;
		
				// The user is passed as both attacker and defender, so every effect lands on the
				// drinker.
				AttackInformation atkInfo = new AttackInformation(user, user, func, CatalogName);
				if(user != null)
					user.Defend(atkInfo);	
			}
			return true;
		}	
		
		//******************************************************************
		public override bool Hit(CharacterBase pitcher, CharacterBase catcher)
		{
			// Each non-None function is sent to the catcher with the pitcher as source. A null
			// catcher receives nothing, but the loop still runs to the end.
			foreach (var function in ItemData.Func)
			{
				Data.IFunction func = function;
				if (func.Type == FunctionType.None)
					continue;
		
				AttackInformation atkInfo = new AttackInformation(pitcher, catcher, func, CatalogName);
				if(catcher != null)
					catcher.Defend(atkInfo);	
			}
			return true;
		}
		
		//******************************************************************
		public override bool Equip(CharacterBase user, bool equip)
		{
			// Drugs can never be equipped.
			return false;
		}
	}
}
