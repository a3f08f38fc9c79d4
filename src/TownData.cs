/*
 * Holds town-side state: banked savings, a sorted storage list, food stocks, recipe mastery and
 * the storage extensions owned. Storage capacity is not stored; it is summed on each read from the
 * extension tables for every enabled flag, so AddStorageItem reflects CheckStorageFlag and
 * purchases at once. Serialize and Deserialize move the fields in the same fixed order after the
 * version header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	public class TownData : Alvanix.rLib.rISerializable
	{
		#region プロパティ
		public int Savings { get; set; }
		public List<IItem> StorageItems { get; set; }
		public short[] FoodStocks;

		/// <summary>
		/// 現在の倉庫最大容量
		/// </summary>
		public int StorageCapacity
		{
			get
			{
				// Entry i of each flag array pairs with entry i of its table; for example, enabled
				// extensions of 10 and 20 give 30, and with none enabled the capacity is 0 and
				// every add is refused.
				int result = 0;
				for (int i = 0; i < SavingsStorages.Length; i++)
				{
					if (this.SavingsStorages[i])
					{
						result += StorageExtendMoneyData.sData[i].Capacity;
					}
				}
				for (int i = 0; i < PurchaseStorages.Length; i++)
				{
					if (this.PurchaseStorages[i])
					{
						result += StorageExtendJewelData.sData[i].Capacity;
					}
				}
				return result;
			}
		}

		public enum RecipeLevel
		{
			Known,
			Master,
		}
		/// <summary>
		/// Indexed by RecipeID; 0 means Known and any other value means Master.
		/// </summary>
		private sbyte[] RecipeLevels { get; set; }

		public bool[] SavingsStorages { get; set; }
		public bool[] PurchaseStorages { get; set; }
		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TownData()
		{
			Version = 0;
			this.StorageItems = new List<IItem>();
			this.FoodStocks = new short[60];
			this.RecipeLevels = new sbyte[107];
			this.PurchaseStorages = new bool[StorageExtendJewelData.sData.Length];
			this.SavingsStorages = new bool[StorageExtendMoneyData.sData.Length];
		}

		public void Format()
		{

		}

		/// <summary>
		/// 銀行口座Flagの状況に合わせてボーナス倉庫を利用可能にする
		/// </summary>
		public void CheckStorageFlag()
		{
			for (int i = 0; i < this.SavingsStorages.Length; i++)
			{
				// Scenario flags from index 14 onward map one-to-one to the savings extensions, so
				// a nonzero flag 15 enables extension 1.
				if (GameMain.I.GameData.Scenario.Flags[14 + i] != 0)
				{
					this.SavingsStorages[i] = true;
				}
				else
				{
					this.SavingsStorages[i] = false;
				}
			}
		}

		#region アクセサ
		public bool AddStorageItem(IItem item)
		{
			if (this.StorageCapacity <= this.StorageItems.Count)
			{
				return false;
			}

			// Assumes StorageItems is already sorted by the items' comparison; a negative result
			// is the complement of the insertion point, and an equal item is inserted at the found
			// index, which keeps the list sorted.
			int index = this.StorageItems.BinarySearch(item);
			if (index < 0)
			{
				this.StorageItems.Insert(~index, item);
			}
			else
			{
				this.StorageItems.Insert(index, item);
			}
			return true;
		}
		public void DeleteStorageItem(int no)
		{
			this.StorageItems.RemoveAt(no);
		}

		public void SetRecipeLevel(RecipeID id)
		{
			this.RecipeLevels[(int)id] = 1;
		}
		public RecipeLevel GetRecipeLevel(RecipeID id)
		{
			if (this.RecipeLevels[(int)id] == 0)
			{
				return RecipeLevel.Known;
			}
			return RecipeLevel.Master;
		}
				
		#endregion

		#region Serialize関連

		#region rISerializable メンバ

		public short Version { get; set; }
		public void Serialize(Stream dest)
		{
			Version = 0;
			Alvanix.rLib.rSerializer.Serialize(dest, this);
			Alvanix.rLib.rSerializer.Serialize(dest, this.Savings);
			Alvanix.rLib.rSerializer.Serialize(dest, this.StorageItems);
			Alvanix.rLib.rSerializer.Serialize(dest, this.FoodStocks);
			Alvanix.rLib.rSerializer.Serialize(dest, this.RecipeLevels);
			Alvanix.rLib.rSerializer.Serialize(dest, this.PurchaseStorages);
			Alvanix.rLib.rSerializer.Serialize(dest, this.SavingsStorages);
		}
		public void Deserialize(Stream src)
		{
			Alvanix.rLib.rSerializer.Deserialize(src, this);
			this.Savings = Alvanix.rLib.rSerializer.DeserializeInt32(src);
			this.StorageItems.Clear();
			foreach (var item in Alvanix.rLib.rSerializer.DeserializeList(src, ItemFactory.Create))
			{
				this.StorageItems.Add(item);
			}
			// The current arrays are passed in as targets, and the returned arrays replace them.
			this.FoodStocks = Alvanix.rLib.rSerializer.Deserialize(src, this.FoodStocks);
			this.RecipeLevels = Alvanix.rLib.rSerializer.Deserialize(src, this.RecipeLevels);
			this.PurchaseStorages = Alvanix.rLib.rSerializer.Deserialize(src, this.PurchaseStorages);
			this.SavingsStorages = Alvanix.rLib.rSerializer.Deserialize(src, this.SavingsStorages);
		}

		#endregion
		#endregion
	}
}
