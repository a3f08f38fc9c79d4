/*
 * Holds the hero's stats, gold, inventory, equipped items, per-type tables of unidentified item
 * names and the current cooking effect. Equipment slots point into Items, so Copy and Deserialize
 * rebuild them from list positions rather than keeping the source references. DeathReset is the
 * shared reset path: Format calls it with false to start a new game, and it banks gold into the
 * town, strips or prunes items and forgets all identification. The name tables drive
 * IsIdentifiedItem, which SortItem uses to put identified items ahead of unidentified ones of the
 * same type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	public class PlayerData : Alvanix.rLib.rISerializable
	{
		#region プロパティ

		public string Name { get; set; }
		public int HP { get; set; }
		public int MaxHP { get; set; }
		public int AttackPt { get; set; }
		public int Strength { get; set; }
		public int MaxStrength { get; set; }
		public int Satiety { get; set; }
		public int MaxSatiety { get; set; }
		public int Stamina { get; set; }
		public int Exp { get; set; }

		private int _gold;
		public int Gold
		{
			get { return _gold; }
			// Caps gold at 99999 on every assignment, including those from Copy, Deserialize and
			// DeathReset; for example, setting 100500 stores 99999. There is no lower bound.
			set { _gold = Math.Min(value, 99999); }
		}

		public List<IItem> Items { get; protected set; }
		public ItemSword Sword { get; set; }
		public ItemShield Shield { get; set; }
		public ItemArrow Arrow { get; set; }
		public ItemRing Ring { get; set; }
		/// <summary>
		/// For each item type, an array indexed by item ID; a non-null entry is the name shown for
		/// an unidentified kind, and null means that kind is identified. Types absent from the
		/// dictionary count as identified.
		/// </summary>
		private Dictionary<ItemType, string[]> UnknownItemNameList { get; set; }
		public RecipeFunctionData CookEffect { get; set; }

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PlayerData()
		{
			this.Items = new List<IItem>(21);
			this.UnknownItemNameList = new Dictionary<ItemType, string[]>();
			// These table sizes fix the valid ID ranges: 0 to 17 for rings and drugs, 0 to 10 for
			// wands and 0 to 20 for scrolls.
			this.UnknownItemNameList.Add(ItemType.Ring, new string[18]);
			this.UnknownItemNameList.Add(ItemType.Wand, new string[11]);
			this.UnknownItemNameList.Add(ItemType.Scroll, new string[21]);
			this.UnknownItemNameList.Add(ItemType.Drug, new string[18]);
		}

		public PlayerData(PlayerData src)
			: this()
		{
			this.Copy(src);
		}

		#region ローカラブルメソッド

		/// <summary>
		/// 完全にコピーする
		/// </summary>
		/// <param name="src"></param>
		public void Copy(PlayerData src)
		{
			// Throws if src.Name is null.
			this.Name = src.Name.Clone() as string;
			this.HP = src.HP;
			this.MaxHP = src.MaxHP;
			this.AttackPt = src.AttackPt;
			this.Strength = src.Strength;
			this.MaxStrength = src.MaxStrength;
			this.Satiety = src.Satiety;
			this.MaxSatiety = src.MaxSatiety;
			this.Stamina = src.Stamina;
			this.Exp = src.Exp;
			this.Gold = src.Gold;
			this.Items.Clear();
			foreach (var item in src.Items)
			{
				this.Items.Add(item.Clone() as IItem);
			}
			this.Sword = null;
			if (src.Sword != null)
			{
				// Equipment is re-pointed to the clone at the same position, which needs src.Sword
				// to be in src.Items; if IndexOf returns -1, the indexer throws.
				this.Sword = this.Items[src.Items.IndexOf(src.Sword)] as ItemSword;
			}
			this.Shield = null;
			if (src.Shield != null)
			{
				this.Shield = this.Items[src.Items.IndexOf(src.Shield)] as ItemShield;
			}
			this.Arrow = null;
			if (src.Arrow != null)
			{
				this.Arrow = this.Items[src.Items.IndexOf(src.Arrow)] as ItemArrow;
			}
			this.Ring = null;
			if (src.Ring != null)
			{
				this.Ring = this.Items[src.Items.IndexOf(src.Ring)] as ItemRing;
			}
			
			// Replaces each of this object's name arrays with copies of the source's; keys present
			// only here stay as they are.
			src.CopyUndefinedItemName(this.UnknownItemNameList);

			this.CookEffect = src.CookEffect;


			this.Version = src.Version;
		}
		#endregion

		#region Serialize関連

		#region rISerializable メンバ

		public short Version { get; set; }

		public void Serialize(Stream dest)
		{
			this.Version = 0;

			Alvanix.rLib.rSerializer.Serialize(dest, this);

			Alvanix.rLib.rSerializer.Serialize(dest, this.HP);
			Alvanix.rLib.rSerializer.Serialize(dest, this.MaxHP);
			Alvanix.rLib.rSerializer.Serialize(dest, this.AttackPt);
			Alvanix.rLib.rSerializer.Serialize(dest, this.Strength);
			Alvanix.rLib.rSerializer.Serialize(dest, this.MaxStrength);
			Alvanix.rLib.rSerializer.Serialize(dest, this.Satiety);
			Alvanix.rLib.rSerializer.Serialize(dest, this.MaxSatiety);
			Alvanix.rLib.rSerializer.Serialize(dest, this.Stamina);
			Alvanix.rLib.rSerializer.Serialize(dest, this.Exp);
			Alvanix.rLib.rSerializer.Serialize(dest, this.Gold);
			Alvanix.rLib.rSerializer.Serialize(dest, this.Items);
			// Equipment is stored as its position in Items, and IndexOf gives -1 for an empty slot
			// or an item not in the list.
			Alvanix.rLib.rSerializer.Serialize(dest, this.Items.IndexOf(this.Sword));
			Alvanix.rLib.rSerializer.Serialize(dest, this.Items.IndexOf(this.Shield));
			Alvanix.rLib.rSerializer.Serialize(dest, this.Items.IndexOf(this.Arrow));
			Alvanix.rLib.rSerializer.Serialize(dest, this.Items.IndexOf(this.Ring));
			// The name tables are written as a short count, followed by a short type key and its
			// array for each entry.
			Alvanix.rLib.rSerializer.Serialize(dest, (short)this.UnknownItemNameList.Count);
			foreach (var item in this.UnknownItemNameList)
			{
				Alvanix.rLib.rSerializer.Serialize(dest, (short)item.Key);
				Alvanix.rLib.rSerializer.Serialize(dest, item.Value);
			}
			Alvanix.rLib.rSerializer.Serialize(dest, (short)this.CookEffect.Type);
			Alvanix.rLib.rSerializer.Serialize(dest, this.CookEffect.Param);
		}

		public void Deserialize(Stream src)
		{
			Alvanix.rLib.rSerializer.Deserialize(src, this);

			this.HP = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.MaxHP = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.AttackPt = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.Strength = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.MaxStrength = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.Satiety = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.MaxSatiety = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.Stamina = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.Exp = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.Gold = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.Items.Clear();
			this.Items.AddRange(Alvanix.rLib.rSerializer.DeserializeList(src, ItemFactory.Create));
			int temp = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			// A negative index means the slot is empty; an index that points at an item of another
			// type also leaves the slot null through the as cast.
			this.Sword = (0 <= temp) ? this.Items[temp] as ItemSword : null;
			temp = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.Shield = (0 <= temp) ? this.Items[temp] as ItemShield : null;
			temp = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.Arrow = (0 <= temp) ? this.Items[temp] as ItemArrow : null;
			temp = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.Ring = (0 <= temp) ? this.Items[temp] as ItemRing : null;
			int count = Alvanix.rLib.rSerializer.DeserializeInt16(src);
			for (int i = 0; i < count; i++)
			{
				ItemType type = (ItemType)Alvanix.rLib.rSerializer.DeserializeInt16(src);
				string[] names = null;
				// An existing array for the type is passed in as the target, and a type not
				// present yet is added with the array that was read.
				if (this.UnknownItemNameList.ContainsKey(type)) names = this.UnknownItemNameList[type];
				names = Alvanix.rLib.rSerializer.Deserialize(src, names);
				if (!this.UnknownItemNameList.ContainsKey(type))
					this.UnknownItemNameList.Add(type, names);
			}
			RecipeFunctionData cookEffect = new RecipeFunctionData();
			cookEffect.Type = (CookFuncType)Alvanix.rLib.rSerializer.DeserializeInt16(src);
			cookEffect.Param = Alvanix.rLib.rSerializer.DeserializeInt16(src);
			this.CookEffect = cookEffect;
		}
		#endregion
		#endregion

		#region システム管理
		/// <summary>
		/// ゲーム開始時の初期状態に戻す
		/// </summary>
		public void Format()
		{
			this.Name = GameMain.I.TextManager.GetText(TextC.HeroInitName);

			this.DeathReset(false);
		}

		/// <summary>
		/// 死亡処理
		/// </summary>
		public void DeathReset(bool alive)
		{
			// Base stats come from hero level entry 0, while strength and satiety use the fixed
			// values 8 and 100.
			HeroLevel lv = GameMain.I.Database.HeroDB.GetData(0);
			this.Exp = 0;
			this.MaxHP = this.HP = lv.Hp;
			this.AttackPt = lv.Power;
			this.MaxStrength = this.Strength = 8;
			this.MaxSatiety = this.Satiety = 100;
			this.Stamina = lv.Stamina;

			// Carried gold moves into town savings, and the new total is mirrored into the
			// GameSavings scenario flag; with 300 carried and 1000 saved, savings and the flag
			// become 1300 and Gold becomes 0.
			GameMain.I.GameData.Town.Savings += this.Gold;
			GameMain.I.GameData.Scenario.Flags[(int)ScenarioFlagID.GameSavings] = GameMain.I.GameData.Town.Savings;
			this.Gold = 0;

			// ロストで落とすのは保険以外
			if (!alive)
			{
				// On a loss, only swords and shields with an Insurance function survive; every
				// other item is removed and every slot is emptied, even when an insured item was
				// equipped.
				this.Items.RemoveAll(item => (item.Type == ItemType.Sword ? !((item as ItemSword).ItemData.Func.Any<Data.Weapon.Function>(func => func.Type == FunctionType.Insurance)) : (item.Type == ItemType.Shield ? !(item as ItemShield).ItemData.Func.Any<Data.Shield.Function>(func => func.Type == FunctionType.Insurance) : true)));
				this.Sword = null;
				this.Shield = null;
				this.Arrow = null;
				this.Ring = null;
			}
			//期限切れを消す
			else
			{
				// On survival, only items whose IsValid is false are dropped, and the equipment
				// slots are not touched here.
				this.Items.RemoveAll(item => !item.IsValid);
			}


			// 未鑑定に戻す
			this.Items.ForEach(item =>
				{
					item.Name = GameMain.I.TextManager.GetText(item.CommonData.Name);
					item.Identify();
				});
			// 呪いも解く
			this.Items.ForEach(item => item.IsCursed = false);
			// 鑑定結果も戻す
			this.UnknownItemNameList.Clear();

			// 料理の効果も戻す
			RecipeFunctionData data = new RecipeFunctionData();
			data.Type = (CookFuncType)(-1);
			this.CookEffect = data;
		}

		/// <summary>
		/// 対象アイテムが鑑定済みかどうか
		/// </summary>
		/// <param name="type"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool IsIdentifiedItem(Data.ItemType type, int id)
		{
			if (!this.UnknownItemNameList.ContainsKey(type))
			{
				return true;
			}
			// id must lie within the type's table, or the indexer throws.
			return (this.UnknownItemNameList[type][id] == null);
		}

		/// <summary>
		/// 特定IDのテキストI/D
		/// </summary>
		/// <param name="type"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public string GetUndefinedItemName(Data.ItemType type, int id)
		{
			if (!this.UnknownItemNameList.ContainsKey(type))
			{
				return null;
			}
			return this.UnknownItemNameList[type][id];
		}

		public bool SetUndefinedItemName(Data.ItemType type, int id, string name)
		{
			if (!this.UnknownItemNameList.ContainsKey(type))
			{
				return false;
			}
			// Rejects ids past the end of the table, but a negative id still throws.
			if (this.UnknownItemNameList[type].Length <= id)
			{
				return false;
			}
			this.UnknownItemNameList[type][id] = name;
			return true;
		}

		public void CopyUndefinedItemName(Dictionary<ItemType, string[]> dst)
		{
			foreach (var item in this.UnknownItemNameList)
			{
				// Each array is deep-copied, so later changes to either side's names do not affect
				// the other.
				string[] temp = new string[item.Value.Length];
				for (int i = 0; i < temp.Length; i++)
				{
					if (item.Value[i] != null)
					{
						temp[i] = item.Value[i].Clone() as string;
					}
				}
				if (dst.ContainsKey(item.Key))
				{
					dst[item.Key] = temp;
				}
				else
				{
					dst.Add(item.Key, temp);
				}
			}
		}

		public void SetUndefinedItemName(Dictionary<ItemType, string[]> data)
		{
			// Stores the given dictionary itself, so later changes made by the caller show up here
			// and the other way round.
			this.UnknownItemNameList = data;
		}

		/// <summary>
		/// インベントリのアイテムをソートする
		/// </summary>
		public void SortItem()
		{
			// The order is: equipped sword, shield, arrow and ring first; then, within one type,
			// identified before unidentified; then the items' own CompareTo.
			this.Items.Sort((x, y) =>
				{
					// 等号判定
					if (x == y)
					{
						return 0;
					}
					// 装備中の武器が優先される
					if (x == this.Sword)
					{
						return -1;
					}
					if (y == this.Sword)
					{
						return 1;
					}
					// 装備中の盾が優先される
					if (x == this.Shield)
					{
						return -1;
					}
					if (y == this.Shield)
					{
						return 1;
					}
					// 装備中の弓が優先される
					if (x == this.Arrow)
					{
						return -1;
					}
					if (y == this.Arrow)
					{
						return 1;
					}
					// 装備中の指輪が優先される
					if (x == this.Ring)
					{
						return -1;
					}
					if (y == this.Ring)
					{
						return 1;
					}

					// 種別が等しいとき
					if (x.Type == y.Type)
					{
						// 片方のみが鑑定済みの時
						if (this.IsIdentifiedItem(x.Type, x.ID) && !this.IsIdentifiedItem(y.Type, y.ID))
						{
							return -1;
						}
						else if (!this.IsIdentifiedItem(x.Type, x.ID) && this.IsIdentifiedItem(y.Type, y.ID))
						{
							return 1;
						}
					}
					return x.CompareTo(y);
				});
		}

		/// <summary>
		/// カウントをデクリメントして料理効果を発生させる
		/// </summary>
		public void ExertCookEffect()
		{
			RecipeFunctionData effect = this.CookEffect;
			// Counts the effect down once per call; with Param 1 it drops to 0 and Type becomes
			// None, and nothing happens when Param is 0 or below.
			if (0 < effect.Param)
			{
				effect.Param--;
				if (effect.Param <= 0)
				{
					effect.Type = CookFuncType.None;
				}

				this.CookEffect = effect;
			}
		}
		#endregion
	}
}
