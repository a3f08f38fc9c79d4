/*
 * Models a sword backed by the weapon table. It adds a signed enhancement, a coating flag and a
 * hidden-until-known state, all saved after the base fields. The catalog name shows the
 * enhancement only once the sword is known, and Script exposes the weapon's script resource. Hit
 * feeds table power plus enhancement into the shared damage formula. Equip reveals the sword, puts
 * it in the user's sword slot and swaps the dungeon renderer's sword texture; a cursed sword in
 * the slot blocks both swapping and removal.
 */
using System;
using System.IO;
using Sce.PlayStation.Core;

using Alvanix;

using Alvanix.rLib;

using JaldaVel ;
using JaldaVel.Data ;
using JaldaVel.Sound ;

/*
 * 剣のidと一致
 * 弓は矢なので無し
 */

namespace JaldaVel
{
    public class ItemSword : ItemBase
    {
        public override String CatalogName 
		{ 
			get 
			{
				// An enhancement of 1 shows "+01", -4 shows "-04", zero adds nothing, and while
				// the sword is unknown only the base name with its type icon appears.
				return _isUnknown ? base.CatalogName : base.CatalogName + ( Performance != 0 ? ( Performance < 0 ? "" : "+" ) + Performance.ToString( "D2" ) : "" ) ;
			} 
		}

        public override IItemData CommonData { get { return ItemData; } }
        public Weapon ItemData { get; protected set; }

        public Int16 Performance { get; set; }
        public override Boolean IsCoating { get; set; }
		
        public override int SalePrice { get { return CommonData.SalePrice; } }
        public override int PurchasePrice { get { return CommonData.PurchasePrice; } }

		/// <summary>
		/// Swords and arrows both read the weapon table, so both take their script from a weapon
		/// record.
		/// </summary>
		public override ResourceID Script { get { return ItemData.Script ; } }
		
        public ItemSword( int id )
        {
            Type = ItemType.Sword;
            ID = id;
            ItemData = GameMain.I.Database.WeaponDB.GetData( id );
            Name = GameMain.I.TextManager.GetText( CommonData.Name );
			// Starts unknown. Only Identify and Equip clear the flag, while the copy constructor
			// and Deserialize carry it over.
			_isUnknown = true ;
        }
        public ItemSword( ItemSword src ) : base( src )
        {
            Performance = src.Performance;
            IsCoating = src.IsCoating;
            ItemData = src.ItemData;
			_isUnknown = src._isUnknown ;
        }
        public override object Clone() { return new ItemSword( this ); }

		#region rSerializer 実装
		
        public override void Serialize( Stream dest )
        {
			Version = 0 ;
            base.Serialize( dest );
            rSerializer.Serialize( dest, Performance );
            rSerializer.Serialize( dest, IsCoating );
			// Serialize and Deserialize use the same order after the base fields: enhancement,
			// coating, then the unknown flag.
			rSerializer.Serialize( dest, _isUnknown );
        }
        public override void Deserialize( Stream src )
        {
            base.Deserialize( src );
            Performance = rSerializer.DeserializeInt16( src );
            IsCoating = rSerializer.DeserializeBool( src );
			_isUnknown = rSerializer.DeserializeBool( src );
        }
		
		#endregion
		

        private bool _isUnknown ;
		
		public override void Identify()  { base.Identify() ; _isUnknown = false ; }
        /// <summary>
        /// The owner argument is ignored; the stored flag alone decides.
        /// </summary>
        public override Boolean IsUnknown( CharacterBase owner ) { return _isUnknown ; }

		public override TextC [] GetUseOpetion( CharacterBase user ) 
		{
			TextC [] s = base.GetUseOpetion( user ) ;
			// Index 0 holds use or pick up depending on the base menu and is replaced with the
			// equip toggle. A sword that is neither equipped nor in the user's status gets only
			// pick up and throw.
			if( user.Status.Sword == this ) {
				s[ 0 ] = TextC.MenuItem_EquipOff ;
			}
			else if( user.Status.FindItem( this ) >= 0 ) {
				s[ 0 ] = TextC.MenuItem_Equip ;
			}
			else {
				s = new TextC[] { TextC.MenuItem_Pickup,TextC.MenuItem_Throw, } ;
			}
			return s ;
		}
	
        public override Boolean Use( CharacterBase user ) { return false; }
        public override Boolean UseEffect( CharacterBase user, Int32 param ) { return false; }
        public override Boolean Hit( CharacterBase pitcher, CharacterBase catcher )
        {
			// The damage input is table power plus enhancement, so power 8 with -2 passes 6.
			int damagePt = DungeonExpression.PlayerBowAttack( pitcher.Status.AttackPt, ItemData.Power + Performance, pitcher.Status.StrengthSum, catcher.Status.DefensePt ) ;
			Data.IFunction func = new FunctionInfo( FunctionType.NormalAttack, ( short )damagePt ) ;
			IFunction i = new FunctionForCharacter( pitcher, CatalogName, catcher ) ;
			i.Execute( func ) ;

			return true ;
		}
        public override Boolean Equip( CharacterBase user, Boolean equip )
        {
			if( equip ) {
				// Only a different sword that is cursed blocks equipping; otherwise the slot is
				// overwritten without calling Equip on the old sword.
				if( user.Status.Sword != null && user.Status.Sword != this && user.Status.Sword.IsCursed == true  ) {
					user.Message( TextC.MessageItem_CurseOff, user.Name, user.Status.Sword.Name ) ;
					user.PlaySound( SeID.se43 ) ;
					return false ;
				}
				// The flag is cleared before the message so the shown name already includes the
				// enhancement.
				_isUnknown = false ;
				user.Message( TextC.MessageItem_Equip, user.Name, CatalogName ) ;
				user.Status.Sword = this ;
				if( user.CurrentRenderer is DungeonPlayerRenderer )
				{
					( user.CurrentRenderer as DungeonPlayerRenderer ).SwordTexture = ItemData.Image ;
				}
			}
			else if( user.Status.Sword == this ) {
				// A cursed sword stays in the slot and keeps its texture.
				if( user.Status.Sword.IsCursed == true  ) {
					user.Message( TextC.MessageItem_CurseOff, user.Name, CatalogName ) ;
					user.PlaySound( SeID.se43 ) ;
					return false ;
				}
				user.Message( TextC.MessageItem_EquipOff, user.Name, CatalogName ) ;
				user.Status.Sword = null ;	
				if( user.CurrentRenderer is DungeonPlayerRenderer )
				{
					(user.CurrentRenderer as DungeonPlayerRenderer).SwordTexture = ResourceID.__NONE__ ;
				}
			}
			// Runs after either branch, even for an unequip call on a sword not in the slot, which
			// changes nothing but still returns true.
			if( ! IsCursed ) {
				user.PlaySound( SeID.se29 ) ;
			}
			else {
				user.PlaySound( SeID.se43 ) ;
				user.Message( TextC.MessageItem_Curse, user.Name, CatalogName ) ;
			}

			return true ;
		}
    }
}
