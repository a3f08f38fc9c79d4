/*
 * Edible item read from the same DrugDB table as ItemDrug. Eating posts a message and clears
 * IsValid. UseEffect then applies each non-None function of the record to the eater. A thrown food
 * ignores those functions and instead deals plain damage from the thrower's attack and strength
 * against the target's defense. The Use menu entry reads Eat, and Equip always declines.
 */
using Alvanix.rLib;
using JaldaVel.Data;

//******************************************************************
namespace JaldaVel
{
	public class ItemFood : ItemBase
	{
		//******************************************************************
		public override Data.IItemData CommonData { get { return ItemData; } }
		public Data.Drug ItemData { get; protected set; }
		public override int SalePrice { get { return CommonData.SalePrice; } }
		public override int PurchasePrice { get { return CommonData.PurchasePrice; } }
		public override Data.ResourceID Script { get { return ItemData.Script; } }
		
		//******************************************************************
		/** インスタンスを作成 */
		public ItemFood(int id)
		{
			Type = ItemType.Food;
			ID = id;
			// Food records live in DrugDB; ItemFactory sends DrugDB ids whose Kind is Food to this
			// class.
			ItemData = GameMain.I.Database.DrugDB.GetData(id);
			Name = GameMain.I.TextManager.GetText(CommonData.Name);
		}
		
		//******************************************************************
		/** コピーコンストラクタ */
		public ItemFood(ItemFood src) : base(src)
		{
			ItemData = src.ItemData;
		}
		
		//******************************************************************
		public override object Clone() 
		{ 
			return new ItemFood(this); 
		}
	
		//******************************************************************
		public override TextC[] GetUseOpetion(CharacterBase user)
		{
			TextC[] opt = base.GetUseOpetion(user);
			int ind = System.Array.IndexOf(opt, TextC.MenuItem_Use);
			opt[ind] = TextC.MenuItem_Eat;
			return opt;
		}

		//******************************************************************
		public override bool Use(CharacterBase user)
		{
			// Unlike ItemDrug, Use leaves Target unset, because UseEffect applies effects to the
			// user argument directly.
			user.Message(TextC.MessageItem_Eat, user.Name, CatalogName);
			IsValid = false;
			return true;
		}

		//******************************************************************
		public override bool UseEffect(CharacterBase user, int param)
		{
			foreach (var function in ItemData.Func)
			{
				Data.IFunction func = function;
				if (func.Type == FunctionType.None)
					continue;
		
				// The eater is both source and target of each effect, and a null user gets
				// nothing.
				AttackInformation atkInfo = new AttackInformation(user, user, func, CatalogName);
				if(user != null)
					user.Defend(atkInfo);	
			}
			return true;
		}	
		
		//******************************************************************
		public override bool Hit(CharacterBase pitcher, CharacterBase catcher)
		{
			// Damage comes from the bow formula with 1 as its second argument, the thrower's
			// attack and strength sum, and the catcher's defense.
			int Dmg = DungeonExpression.PlayerBowAttack(pitcher.Status.AttackPt, 1, pitcher.Status.StrengthSum, catcher.Status.DefensePt);
			Data.IFunction fi = new Data.FunctionInfo(Data.FunctionType.NormalAttack, (short)Dmg);
			// The hit is executed as a normal attack from the pitcher on the catcher, labelled
			// with the catalog name.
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
