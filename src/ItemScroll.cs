/*
 * Readable scroll from ScrollDB whose record's Target type decides who its functions reach. Use
 * only announces the read and clears IsValid. UseEffect then picks the recipients: the user, an
 * inventory item chosen by param, the forward character, each neighbor or each roommate. It sets
 * Target to each recipient in turn and delivers every non-None function through an executor bound
 * to that recipient. GetTarget answers who is aimed at, returning only the first candidate. A
 * thrown scroll ignores its functions and deals bow-formula damage.
 */
using System.IO;
using Alvanix.rLib;
using JaldaVel.Data;

//******************************************************************
namespace JaldaVel
{
	//******************************************************************
	public class ItemScroll : ItemBase
	{
		public override string CatalogName { get { return base.CatalogName; } }
		
		//******************************************************************
		public override Data.IItemData CommonData { get { return ItemData; } }
		public Data.Scroll ItemData { get; protected set; }
		public override int SalePrice { get { return CommonData.SalePrice; } }
		public override int PurchasePrice { get { return CommonData.PurchasePrice; } }
		public override Data.ResourceID Script { get { return ItemData.Script; } }
		
		//******************************************************************
		/** インスタンスを作成 */
		public ItemScroll(int id)
		{
			Type = ItemType.Scroll;
			ID = id;
			ItemData = GameMain.I.Database.ScrollDB.GetData(id);
			Name = GameMain.I.TextManager.GetText(CommonData.Name);
		}
		
		//******************************************************************
		/** コピーコンストラクタ */
		public ItemScroll(ItemScroll src) : base(src)
		{
			ItemData = src.ItemData;
		}
		
		//******************************************************************
		public override object Clone() 
		{ 
			return new ItemScroll(this); 
		}
		
		//******************************************************************
		public override void Serialize(Stream dest)
		{
			Version = 0;
			// Version is set to 0 before the base record is written, and nothing else follows it.
			base.Serialize(dest);
		}
			
		//******************************************************************
		public override void Deserialize(Stream src)
		{
			// A scroll stores nothing beyond the base record.
			base.Deserialize(src);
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
			int ind = System.Array.IndexOf(opt, TextC.MenuItem_Use);
			opt[ind] = TextC.MenuItem_Read;
			return opt;
		}
		
		//******************************************************************
		/** ターゲットにする必要があるかどうか */
		public override bool IsTargetItem
		{
			get
			{
				// True only for Item-target scrolls, whose UseEffect reads param as an inventory
				// index.
				return ItemData.Target == UseTargetType.Item;
			}
		}

		//******************************************************************
		/** アイテムを使用する */
		public override bool Use(CharacterBase user)
		{
			// Target is not set here; UseEffect assigns it for each recipient.
			user.Message(TextC.MessageItem_Read, user.Name, CatalogName);
			IsValid = false;
			return true;
		}

		//******************************************************************
		public override bool UseEffect(CharacterBase user, int param)
		{
			// Every function except None is delivered to the current Target through the
			// given executor; a null Target skips delivery.
			System.Action<IFunction> executeEffect = (func) =>
			{
				// The lambda reads Target when it is called, not when it is created, so each case
				// must assign Target before invoking it.
				foreach(var function in ItemData.Func)
				{
					Data.IFunction funcForReal = function;
					if (funcForReal.Type == FunctionType.None)
						continue;
					
					// The attack information is still built when Target is null, but delivery to
					// Defend is skipped.
					AttackInformation atkInfo = new AttackInformation(user, Target, funcForReal, CatalogName);
					if (Target != null)
						Target.Defend(atkInfo, func);	
				}
			};
			
			switch(ItemData.Target)
			{
			case UseTargetType.Item:
				Target = user;
				// param indexes the user's inventory through GetItem. Target stays the user, who
				// receives the effects through an item executor built with Name rather than this.
				executeEffect(new FunctionForItem(user, Name, user.Status.GetItem(param)));
				break;
			case UseTargetType.User:
				Target = user;
				executeEffect(new FunctionForCharacter(user, this, user));
				break;
			case UseTargetType.Forward:
				// If nobody stands in front, Target becomes null and no effect is delivered.
				Target = user.ForwardCharacter;
				executeEffect(new FunctionForCharacter(user, this, Target));
				break;
			case UseTargetType.Neighbor:
				// Each neighbor gets its own executor. After the loop, Target is left at the last
				// neighbor, or unchanged if there are none.
				foreach(var roomate in user.NeighborCharacter) 
				{
					Target = roomate;
					executeEffect(new FunctionForCharacter(user, this, roomate));
				}
				break;
			case UseTargetType.All:
				// Same pattern as Neighbor, applied to every character in the user's room.
				foreach(var roomate in user.RoommateCharacter)
				{ 
					Target = roomate;
					executeEffect(new FunctionForCharacter(user, this, roomate));
				}
				break;
			}
			// Returns true whatever the target type, even when no recipient was found.
			return true;
		}
		
		//******************************************************************
		public override bool Hit(CharacterBase pitcher, CharacterBase catcher)
		{
			// Throwing a scroll deals normal bow-formula damage with 1 as its second argument, and
			// its functions are not applied.
			int Dmg = DungeonExpression.PlayerBowAttack(pitcher.Status.AttackPt, 1, pitcher.Status.StrengthSum, catcher.Status.DefensePt);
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
		
		//******************************************************************
		public override CharacterBase GetTarget(CharacterBase user)
		{
			switch(ItemData.Target) 
			{
			case UseTargetType.Item:
			// Item-target and User-target scrolls both aim at the user.
			case UseTargetType.User: return user;
			case UseTargetType.Forward: return user.ForwardCharacter;
			case UseTargetType.Neighbor: 
				// Returns the first neighbor. If there are none, the case breaks and falls through
				// to null.
				foreach(var roomate in user.NeighborCharacter) { return roomate; } 
				break;
			case UseTargetType.All: 
				foreach(var roomate in user.RoommateCharacter) { return roomate; } 
				break;
			}
			// Reached by empty Neighbor or All lists and by any target type not listed.
			return null;
		}
	}
}
