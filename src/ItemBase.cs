/*
 * Supplies the shared state and behaviour of the item classes: type, id, display name, curse and
 * validity flags, and the save format the subclasses extend. Subclasses fill Type, ID and Name in
 * their constructors from the game database. They override pricing, use, hit and equip, and append
 * their own fields after the base fields in Serialize and Deserialize. The base menu depends on
 * whether a dungeon player's inventory holds the item, and subclasses patch that array in place.
 * Identification is split between IsIdentified, which asks the owner, and IsUnknown, which
 * subclasses override with their own rule.
 */
using System;
using System.IO;
using Alvanix;

using Alvanix.rLib;

using JaldaVel.Data;
using JaldaVel.Sound ;
using Sce.PlayStation.Core;

/*
 * アイテム
 * 	・装備品
 * 	・魔法道具
 * 	・薬
 * 	・食べ物
 * 	・魔法巻物
 * 
 * クラス
 * 	・アイテムクラス
 * 	・小型魔法システム
 * 
 */

namespace JaldaVel
{
    public abstract class ItemBase : IItem
    {
        public virtual String Name { get; set; }
        public virtual String CatalogName 
		{ 
			get 
			{
				// The icon character is found through the type table's Icon entry, so both tables
				// need an entry for each ItemType value in use.
				return UIIconType.sData[ (int)ItemTypeData.sItemTypeData[ (int)Type ].Icon ].IconCharacter + Name ;
			}
		}

		
        public ItemType Type { get; protected set; }
        public int ID { get; protected set; }

        public virtual Boolean IsCoating { get { return false; } set { } }
        public Boolean IsCursed { get; set; }
		public Boolean IsValid { get; set ; }
	
        /// <summary>
        /// Only this constructor sets the item valid outright; the copy constructor takes IsValid
        /// from the source instead.
        /// </summary>
        public ItemBase() { IsValid = true ; }
        public ItemBase(ItemBase src)
        {
            Name = (String)src.Name.Clone();
            Type = src.Type;
            ID = src.ID;
            IsCursed = src.IsCursed ;
			IsValid = src.IsValid ;
        }
		
		#region rSerializer 実装

		//	バージョン
		public short Version
		{
			get;
			set;
		}
		
        /// <summary>
        /// Writes the type as one byte, then the id as a 16-bit value, then the rSerializer record
        /// for this object, then the curse flag. Subclasses set Version before calling and append
        /// their own fields afterwards, so Deserialize must read in exactly this order.
        /// </summary>
        public virtual void Serialize( Stream dest )
        {
            rSerializer.Serialize( dest, (Byte)Type );
            rSerializer.Serialize( dest, (Int16)ID );
			rSerializer.Serialize( dest, this ) ;
			rSerializer.Serialize( dest, IsCursed ) ;
        }
        public virtual void Deserialize( Stream src ) 
		{
            Type = (ItemType)rSerializer.DeserializeUInt8( src );
            ID = rSerializer.DeserializeInt16( src ); ;
		
			rSerializer.Deserialize( src, this ) ;		
			IsCursed = rSerializer.DeserializeBool( src );

			// A loaded item is always marked valid, since IsValid is not part of the stream.
			IsValid = true ;
		}

		#endregion
		
		/// <summary>
		/// 未識別.
		/// 売却価格用
		/// </summary>
		public virtual void Identify()
		{}
		/// <summary>
		/// 自分のIDが使われているか.
		/// 売値算出用.
		/// 未識別判定
		/// 
		/// このアイテムが誰のものか知らないので,プレイヤー,敵を確認しないといけない.
		/// </summary>
		/// <returns></returns>
		public Boolean IsIdentified( CharacterBase owner ) 
		{
			// Any PlayerCharacter counts as knowing the item. A DungeonPlayerCharacter depends on
			// its player data having recorded this type and id, and every other owner gets false.
			if( ( owner is PlayerCharacter )
				) {
				return true ;
			}
			if( ( owner is DungeonPlayerCharacter )
				&& ( owner as DungeonPlayerCharacter ).PlayerData.IsIdentifiedItem( Type, ID ) 
				) {
				return true ;
			}
			
			
			return false ;
		}
		
		/// <summary>
		/// 未識別.
		/// 名前表示用
		/// </summary>
		/// <returns></returns>	
		public virtual Boolean IsUnknown( CharacterBase owner ) { return false ; }

	
		/// <summary>
		/// 所持状況により表示を変更する.
		/// </summary>
		/// <returns></returns>	
		public virtual TextC [] GetUseOpetion( CharacterBase user ) 
		{
			if( user is DungeonPlayerCharacter ) {
				DungeonPlayerCharacter player = user as DungeonPlayerCharacter ;
				// An item not in the dungeon player's inventory gets pick up first, with use at
				// index 1; otherwise use is at index 0. This is why subclasses find entries either
				// at index 0 or by IndexOf.
				if( ! player.PlayerData.Items.Contains( this as IItem ) ) {
					return new TextC[] 
			               	{
								TextC.MenuItem_Pickup,
								TextC.MenuItem_Use,
								TextC.MenuItem_Throw 
			                } ;
				}
			}

			return new TextC[] 
			                {
								TextC.MenuItem_Use,
								TextC.MenuItem_Throw,
								TextC.MenuItem_Put
			                } ;
		}
		
		
		public virtual Boolean IsTargetItem { get { return false ; } }
		/// <summary>
		/// ターゲットは何遍もほしくない。
		/// </summary>
		/// <returns></returns>
		public virtual CharacterBase GetTarget( CharacterBase user ) 
		{
			// Returns the stored Target; ItemBase only reads it, and the protected setter is the
			// way to change it.
			return Target ;
		}
		protected CharacterBase Target { get ; set ; }
		

        public override String ToString()
        {
            return Name;
        }

		public int CompareTo( Object obj )
		{
			// Anything that is not an IItem sorts before this item.
			if( ! ( obj is IItem ) ) {
				return -1 ;
			}
			IItem item = obj as IItem ;
			// The type difference is shifted 16 bits so it dominates. A type difference of 1 with
			// ids 3 and 10 gives 65536 + 3 - 10 = 65529, still positive, so the id only orders
			// same-type items while id gaps stay under 65536.
			return ( ( (int)Type - (int)item.Type ) << 16 ) + ID - item.ID ;
		}

        public abstract IItemData CommonData { get; }
        public abstract int SalePrice { get; }
        public abstract int PurchasePrice { get; }

        public abstract Object Clone();
        public abstract Boolean Use( CharacterBase user );
        public abstract Boolean UseEffect( CharacterBase user, Int32 param );
        public abstract Boolean Hit( CharacterBase pitcher, CharacterBase catcher );
        public abstract Boolean Equip( CharacterBase user, Boolean equip );

        /// <summary>
        /// Like CatalogName, this indexes the type table directly by Type.
        /// </summary>
        public virtual IconSymbolCut Symbol { get { return ItemTypeData.sItemTypeData[ (int)Type ].Symbol ; } }
        public virtual ResourceID Script { get { return ResourceID.__NONE__ ; } }

		public static int GetNumberOfItemKind( ItemType type )
		{
			switch( type ) {
			// Counts per kind; Money and any type not listed give 0.
			case ItemType.Arrow: return 18 ;
			case ItemType.Drug: return 18 ;
			case ItemType.Money: return 0 ;	// 無し
			case ItemType.Ring: return 18 ;
			case ItemType.Wand: return 11 ;
			case ItemType.Scroll: return 21 ;
			case ItemType.Sword: return 18 ;
			case ItemType.Shield: return 10 ;
			case ItemType.Food: return 18 ;
				
			}//case ItemType
	
			return 0 ;
		}
    }
}
