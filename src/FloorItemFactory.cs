/*
 * Generates random items for a dungeon floor from per-floor weighted spread tables. A single
 * shared instance is created from a DB set and a map by CreateInstance and cleared by
 * DestroyInstance. FloorRank must be set so that the floor's data can be looked up.
 * CreateRandomItem first draws an item category by weight, then draws a concrete item from the
 * matching table using the floor's SpreadIndex column, then rolls extras such as enhancement,
 * curse or stack size. CreateRandomObject wraps the result in an ItemObject on the stored map.
 */
using System;
using JaldaVel.Data;

namespace JaldaVel
{
	public class FloorItemFactory
	{
		#region singleton
		public static FloorItemFactory I
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// Does nothing if an instance already exists, so the arguments of a second call are
		/// ignored until DestroyInstance runs.
		/// </summary>
		static public void CreateInstance( DungeonDBSet dbset, MapData map)
		{
			if ( I == null ){
				I = new FloorItemFactory( dbset, map );
			}
		}
		static public void DestroyInstance()
		{
			if ( I != null ){
				I.Dispose();
				I = null;
			}
		}
		#endregion

		/// <summary>
		/// Selects the FloorData entry whose SpreadIndex chooses which column of each spread
		/// entry's odds is used.
		/// </summary>
		public int FloorRank
		{
			get;
			set;
		}

		DungeonDBSet _dbset;
		MapData _map;
		public ItemObject CreateRandomObject()
		{
			IItem item = this.CreateRandomItem();
			if ( item != null ){
				return new ItemObject( item, _map );
			}
			return null;
		}
		public IItem CreateRandomItem()
		{
			FloorData data = _dbset.Floor.GetData(FloorRank);
			// The index drawn from SpreadItemType is cast directly to ItemType, so that array's
			// order must follow the enum's order.
			ItemType type = (ItemType)GetRandomIndexFrom(data.SpreadItemType);
			int spreadIdx = data.SpreadIndex;

			// sum and value are captured by the lambdas below. Only one branch runs, so each of
			// them accumulates for a single table.
			int sum=0;
			int weponId =0;
			int param = 0;
			int value = 0;

			IItem item = null;
			switch ( type )
			{
			case ItemType.Sword:
			case ItemType.Shield:
			case ItemType.Arrow:
			case ItemType.Wand:
				SpreadDataParam[] spreads;
				// Swords and arrows share the weapon table. Entries whose WeaponDB kind differs
				// from type are skipped both when summing and when walking, so they can never be
				// picked.
				if ( type == ItemType.Sword || type == ItemType.Arrow )
				{
					spreads = _dbset.SpreadWeapon.DB;
					Array.ForEach( spreads, d =>{
		                if ( GameMain.I.Database.WeaponDB.GetData((int)d.Item).Kind == type ){
							sum += d.Spread[spreadIdx].Odds;
		                }
					} );
					// Random.Next includes its upper bound, so value lies in 0..sum-1. If no entry
					// of this kind has odds, sum is 0 and Next(0,-1) gives 0.
					value = GameMain.I.Random.Next(0, sum-1);
					// Walks the entries, subtracting each entry's odds from value, and stops at
					// the first entry that drives value negative. For example, with odds 10 and 20
					// and value 15, the walk goes 15-10=5, then 5-20=-15, giving index 1.
					weponId = Array.FindIndex( spreads, d =>{
		                if ( GameMain.I.Database.WeaponDB.GetData((int)d.Item).Kind == type ){
							return (value -= d.Spread[spreadIdx].Odds) < 0;
		                }
						return false;
					} );
				}
				else if ( type == ItemType.Shield )
				{
					spreads = _dbset.SpreadShield.DB;
					Array.ForEach( spreads, d =>{
						sum += d.Spread[spreadIdx].Odds;
					} );
					value = GameMain.I.Random.Next(0, sum-1);
					weponId = Array.FindIndex( spreads, d =>{
						return (value -= d.Spread[spreadIdx].Odds) < 0;
					} );
				}
				else
				{
					spreads = _dbset.SpreadWand.DB;
					Array.ForEach( spreads, d =>{
						sum += d.Spread[spreadIdx].Odds;
					} );
					value = GameMain.I.Random.Next(0, sum-1);
					weponId = Array.FindIndex( spreads, d =>{
						return (value -= d.Spread[spreadIdx].Odds) < 0;
					} );
				}
				// param is an index drawn from the chosen entry's Parameters weights for this
				// floor.
				param = GetRandomIndexFrom(spreads[weponId].Spread[spreadIdx].Parameters);
				item = ItemFactory.Create(type, (int)spreads[weponId].Item);
				// Performance is param minus one, so index 0 gives -1 and a curse; for example,
				// index 3 gives +2 and no curse.
				if ( type == ItemType.Sword )
				{
					(item as ItemSword).Performance = (short)(param-1);
					if (param <= 0){
						item.IsCursed = true;
					}
				}
				else if ( type == ItemType.Shield )
				{
					(item as ItemShield).Performance = (short)(param-1);
					if (param <= 0){
						item.IsCursed = true;
					}
				}
				else if ( type == ItemType.Arrow )
				{
					// param picks the stack size from this table; for example, index 2 gives 8
					// arrows.
					int[] oneStack = {3,5,8,12,16};
					(item as ItemArrow).Quantity = (byte)oneStack[param];
				}
				else if ( type == ItemType.Wand )
				{
					int[] oneStack = {1,3,5,8,10};
					(item as ItemWand).Quantity = (byte)oneStack[param];
				}
				break;
			
			case ItemType.Ring:
				SpreadDataCurse[] ring = _dbset.SpreadRing.DB;
				Array.ForEach( ring, d =>{
					sum += d.Spread[spreadIdx].Odds;
				} );
				value = GameMain.I.Random.Next(0, sum-1);
				int ringCurse = Array.FindIndex( ring, d =>{
					return (value -= d.Spread[spreadIdx].Odds) < 0;
				} );
				item = ItemFactory.Create(type, (int)ring[ringCurse].Item);
				// The ring is cursed when a draw from Next(0, 99) falls below the entry's Curse
				// value for this floor.
				if ( GameMain.I.Random.Next(0, 99) < ring[ringCurse].Spread[spreadIdx].Curse ){
					item.IsCursed = true;
				}
				break;
				
			case ItemType.Scroll:
			case ItemType.Drug:
			case ItemType.Food:
			case ItemType.FoodStuff:
				SpreadData[] potions;
				// Drugs and food share the drug table and are filtered by DrugDB kind, in the same
				// way as swords and arrows.
				if ( type == ItemType.Drug || type == ItemType.Food )
				{
					potions = _dbset.SpreadDrug.DB;
					Array.ForEach( potions, d =>{
		                if ( GameMain.I.Database.DrugDB.GetData((int)d.Item).Kind == type ){
							sum += d.Spread[spreadIdx].Odds;
		                }
					} );
					value = GameMain.I.Random.Next(0, sum-1);
					weponId = Array.FindIndex( potions, d =>{
		                if ( GameMain.I.Database.DrugDB.GetData((int)d.Item).Kind == type ){
							return (value -= d.Spread[spreadIdx].Odds) < 0;
		                }
						return false;
					} );
				}
				else if ( type == ItemType.Scroll )
				{
					potions = _dbset.SpreadScroll.DB;
					Array.ForEach( potions, d =>{
						sum += d.Spread[spreadIdx].Odds;
					} );
					value = GameMain.I.Random.Next(0, sum-1);
					weponId = Array.FindIndex( potions, d =>{
						return (value -= d.Spread[spreadIdx].Odds) < 0;
					} );
				}
				else
				{
					potions = _dbset.SpreadFoodStuff.DB;
					Array.ForEach( potions, d =>{
						sum += d.Spread[spreadIdx].Odds;
					} );
					value = GameMain.I.Random.Next(0, sum-1);
					weponId = Array.FindIndex( potions, d =>{
						return (value -= d.Spread[spreadIdx].Odds) < 0;
					} );
				}
				item = ItemFactory.Create(type, (int)potions[weponId].Item);
				break;

			case ItemType.Money:
				// The amount comes from the floor's money range through CreateItem.
				item = CreateItem( ItemType.Money, 0 );
				break;
			}
			return item;
		}


		
		/// <summary>
		/// For money, id is ignored and replaced by an amount drawn between the floor's MoneyMin
		/// and MoneyMax; every other type passes id straight to ItemFactory.Create.
		/// </summary>
		public IItem CreateItem( ItemType type, int id )
		{
			IItem item = null;
			switch ( type )
			{
			case ItemType.Money:
				{
					FloorData data = _dbset.Floor.GetData(FloorRank);
					int money = GameMain.I.Random.Next((int)data.MoneyMin, (int)data.MoneyMax);
					item = ItemFactory.Create( ItemType.Money, money );
				}
				break;
				
			default:
				item = ItemFactory.Create(type, id);
				break;
			}
			return item;
		}


		/// <summary>
		/// Picks an index with probability proportional to its byte weight, e.g. {50,30,20} gives
		/// index 0 for draws 0..49.
		/// </summary>
		int GetRandomIndexFrom( byte[] percents )
		{
			int sum = 0;
			int value = 0;
			Array.ForEach( percents, p => sum += p );
			value = GameMain.I.Random.Next(0, sum-1);
			return Array.FindIndex( percents, p => (value -= p) < 0 );
		}


		/// <summary>
		/// Protected, so instances are created only through CreateInstance.
		/// </summary>
		protected FloorItemFactory( DungeonDBSet dbset, MapData map )
		{
			_map = map;
			_dbset = dbset;
		}
		protected void Dispose()
		{
			_dbset = null;
			_map = null;
		}

	}
}
