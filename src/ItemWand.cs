/*
 * Charged wand from WandDB whose Quantity counts remaining uses. Each Use spends one charge and
 * aims at the character in front. UseEffect then applies every non-None function of the record to
 * that Target. Price scales with the charge count, and the catalog name shows the count only once
 * the wand is identified. Identification is the wand's own flag: it starts true, Identify clears
 * it, and it is saved together with the charges after the base record.
 */
using System.IO;
using Alvanix.rLib;
using JaldaVel.Data;

//******************************************************************
namespace JaldaVel
{
	//******************************************************************
	public class ItemWand : ItemBase
	{
		/// <summary>
		/// Replaces the base identification check for wands; IsUnknown returns this flag and
		/// ignores the owner.
		/// </summary>
		private bool _isUnknown;

		public override string CatalogName
		{
			get
			{
				// While unidentified the name omits the charges; once identified, for example, a
				// name with three charges left gets " 3" appended.
				if(_isUnknown)
					return base.CatalogName;
				else
					return base.CatalogName + " " + Quantity.ToString();
			}
		}

		//******************************************************************
		public override Data.IItemData CommonData { get { return ItemData; } }
		public Data.Wand ItemData { get; protected set; }
		public byte Quantity { get; set; }
		/// <summary>
		/// For example, a base sale price of 100 with 3 charges gives 300, and an empty wand is
		/// worth 0.
		/// </summary>
		public override int SalePrice { get { return CommonData.SalePrice * Quantity; } }
		public override int PurchasePrice { get { return CommonData.PurchasePrice * Quantity; } }
		public override Data.ResourceID Script { get { return ItemData.Script; } }
		
		//******************************************************************
		/** インスタンスを作成 */
		public ItemWand(int id)
		{
			Type = ItemType.Wand;
			ID = id;
			ItemData = GameMain.I.Database.WandDB.GetData(id);
			Name = GameMain.I.TextManager.GetText(CommonData.Name);
			// A new wand starts with one charge and unidentified.
			Quantity = 1;
			_isUnknown = true;
		}

		//******************************************************************
		/** コピーコンストラクタ */
		public ItemWand(ItemWand src) : base(src)
		{
			Quantity = src.Quantity;
			ItemData = src.ItemData;
			_isUnknown = src._isUnknown;
		}
		
		//******************************************************************
		public override object Clone() 
		{ 
			return new ItemWand(this); 
		}
		
		//******************************************************************
		public override void Serialize(Stream dest)
		{
			Version = 0;
			base.Serialize(dest);
			// Charges and then the identification flag follow the base record; Deserialize must
			// read them in the same order.
			rSerializer.Serialize(dest, Quantity);
			rSerializer.Serialize(dest, _isUnknown);
		}
			
		//******************************************************************
		public override void Deserialize(Stream src)
		{
			base.Deserialize(src);
			// Charges are read as one byte, matching the byte-sized Quantity.
			Quantity = rSerializer.DeserializeUInt8(src);
			_isUnknown = rSerializer.DeserializeBool(src);
		}
		
		//******************************************************************
		public override void Identify()
		{
			// Runs the base identification, then clears the wand's own flag so the charge count
			// appears in the name.
			base.Identify();
			_isUnknown = false;
		}
		
		//******************************************************************
		public override bool IsUnknown(CharacterBase owner)
		{
			return _isUnknown;
		}

		//******************************************************************
		public override TextC[] GetUseOpetion(CharacterBase user)
		{
			TextC[] opt = base.GetUseOpetion(user);
			int ind = System.Array.IndexOf(opt, TextC.MenuItem_Use);
			opt[ind] = TextC.MenuItem_UseWand;
			return opt;
		}

		//******************************************************************
		public override bool Use(CharacterBase user)
		{
			bool isSuccess = false;
			// With no charges left, Use returns false, posts no message and leaves Target
			// unchanged.
			if (0 < Quantity)
			{
				user.Message(TextC.MessageItem_UseWand, user.Name, CatalogName);
				Target = user.ForwardCharacter;
				// The zero check above keeps this byte subtraction from going below 0.
				Quantity -= 1;
				isSuccess = true;
			}
			return isSuccess;
		}
		
		//******************************************************************
		public override bool UseEffect(CharacterBase user, int param)
		{
			foreach (var function in ItemData.Func)
			{
				Data.IFunction func = function;
				if (func.Type == FunctionType.None)
					continue;
		
				// Target is the forward character chosen by Use, so Use must run first. A null
				// Target skips every effect.
				AttackInformation atkInfo = new AttackInformation(user, Target, func, CatalogName);
				if(Target != null)
					Target.Defend(atkInfo);	
			}
			return true;
		}
		
		//******************************************************************
		public override bool Hit(CharacterBase pitcher, CharacterBase catcher)
		{
			foreach (var function in ItemData.Func)
			{
				Data.IFunction func = function;
				if (func.Type == FunctionType.None)
					continue;
		
				// A thrown wand applies its functions to the catcher with the pitcher as source,
				// without spending a charge.
				AttackInformation atkInfo = new AttackInformation(pitcher, catcher, func, CatalogName);
				if(catcher != null)
					catcher.Defend(atkInfo);	
			}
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
			// Agrees with Use, which always aims at the character in front.
			return user.ForwardCharacter;
		}
	}
}
