/*
 * Models a stack of arrows whose shared stats come from the weapon table. The stack carries its
 * own count, which feeds the catalog name and the prices. The count is the only state added to
 * ItemBase, and it is written after the base fields when saved. The menu turns throwing into
 * shooting, and Hit turns the arrow's power and the shooter's stats into one attack on the target.
 * Equip puts the stack into the user's arrow slot and updates the dungeon renderer's arrow
 * texture; a cursed stack in the slot blocks both swapping and removal.
 */
using System;
using System.IO;
using Sce.PlayStation.Core;

using Alvanix;
using Alvanix.rLib;

using JaldaVel;
using JaldaVel.Data ;
using JaldaVel.Sound ;

/*
 * 剣のidと一致
 * 弓は矢なので無し
 */

namespace JaldaVel
{
    public class ItemArrow : ItemBase
    {
        /// <summary>
        /// Appends the count padded to two digits: 5 arrows give " x05", 12 give " x12", and counts
        /// above 99 show all three digits.
        /// </summary>
        public override String CatalogName 
		{ 
			get 
			{
				String quantity = " x" + Quantity.ToString( "D2" ) ;
				return base.CatalogName + quantity ;
			} 
		}

        public override IItemData CommonData { get { return ItemData; } }
        public Weapon ItemData { get; protected set; }

        public Byte Quantity { get; set; }
		
        /// <summary>
        /// Prices scale with the stack: a unit sale price of 10 with 5 arrows yields 50, and a
        /// count of 0 yields 0.
        /// </summary>
        public override int SalePrice { get { return CommonData.SalePrice * Quantity; } }
        public override int PurchasePrice { get { return CommonData.PurchasePrice * Quantity; } }

		public override ResourceID Script { get { return ItemData.Script ; } }

        public ItemArrow( int id )
        {
            Type = ItemType.Arrow;
            ID = id;
            ItemData = GameMain.I.Database.WeaponDB.GetData( id );
            Name = GameMain.I.TextManager.GetText( CommonData.Name );
            Quantity = 1;
        }
        /// <summary>
        /// Copies the count and takes the same weapon data reference as the source.
        /// </summary>
        public ItemArrow( ItemArrow src ) : base( src )
        {
            Quantity = src.Quantity;
            ItemData = src.ItemData;
        }
        public override object Clone() { return new ItemArrow( this ); }

		#region rSerializer 実装
		
        public override void Serialize( Stream dest )
        {
			// Version is set before base.Serialize so the base write sees it; the count byte then
			// follows the base fields, in the order Deserialize reads.
			Version = 0 ;
            base.Serialize( dest );
            rSerializer.Serialize( dest, Quantity );
        }
        public override void Deserialize( Stream src )
        {
            // ItemData and Name are not read back here; they keep whatever the constructor loaded.
            base.Deserialize( src );
            Quantity = rSerializer.DeserializeUInt8( src );
        }

		#endregion
		
        public override TextC [] GetUseOpetion( CharacterBase user ) 
		{
			// Every branch below leaves MenuItem_Throw in the array, since both base arrays and
			// the fallback contain it, so the IndexOf in the last step always finds a slot.
			TextC [] s = base.GetUseOpetion( user ) ;
			// Slot 0 becomes unequip when this stack is the equipped one, equip when the user's
			// status holds it, and otherwise the menu shrinks to pick up and throw.
			if( user.Status.Arrow == this ) {
				s[ 0 ] = TextC.MenuItem_EquipOff ;
			}
			else if( user.Status.FindItem( this ) >= 0 ) {
				s[ 0 ] = TextC.MenuItem_Equip ;
			}
			else {
				s = new TextC[] { TextC.MenuItem_Pickup,TextC.MenuItem_Throw, } ;
			}
			s[ Array.IndexOf( s, TextC.MenuItem_Throw ) ] = TextC.MenuItem_Shot ;
			return s ;
		}
	
        public override Boolean Use( CharacterBase user ) { return false; }
        public override Boolean UseEffect( CharacterBase user, Int32 param ) { return false; }
        public override Boolean Hit( CharacterBase pitcher, CharacterBase catcher )
        {
			// Damage comes from the shooter's attack and strength, the arrow's weapon power and
			// the target's defence, and is narrowed to short for the attack function.
			int damagePt = DungeonExpression.PlayerBowAttack( pitcher.Status.AttackPt, ItemData.Power, pitcher.Status.StrengthSum, catcher.Status.DefensePt ) ;
			Data.IFunction func = new FunctionInfo( FunctionType.NormalAttack, ( short )damagePt ) ;
			IFunction i = new FunctionForCharacter( pitcher, CatalogName, catcher ) ;
			i.Execute( func ) ;

			return true ;
		}
        public override Boolean Equip( CharacterBase user, Boolean equip )
        {
			if( equip ) {
				// Only a different stack that is cursed blocks equipping; the check skips the case
				// where the slot already holds this stack.
				if( user.Status.Arrow != null && user.Status.Arrow != this && user.Status.Arrow.IsCursed == true  ) {
					user.Message( TextC.MessageItem_CurseOff, user.Name, user.Status.Arrow.Name ) ;
					user.PlaySound( SeID.se43 ) ;
					return false ;
				}
				user.Message( TextC.MessageItem_Equip, user.Name, CatalogName ) ;
				user.Status.Arrow = this ;
				if( user.CurrentRenderer is DungeonPlayerRenderer )
				{
					( user.CurrentRenderer as DungeonPlayerRenderer ).ArrowTexture = ItemData.Image ;
				}
			}
			else if( user.Status.Arrow == this ) {
				// Taking off a cursed stack fails with a message and the curse sound, and the slot
				// and texture stay as they were.
				if( user.Status.Arrow.IsCursed == true  ) {
					user.Message( TextC.MessageItem_CurseOff, user.Name, CatalogName ) ;
					user.PlaySound( SeID.se43 ) ;
					return false ;
				}
				user.Message( TextC.MessageItem_EquipOff, user.Name, CatalogName ) ;
				user.Status.Arrow = null ;	
				if( user.CurrentRenderer is DungeonPlayerRenderer )
				{
					( user.CurrentRenderer as DungeonPlayerRenderer ).ArrowTexture = ResourceID.__NONE__ ;
				}
			}
			
			// This tail runs after either branch. It also runs when unequipping a stack that is
			// not in the slot, where nothing changed but true is still returned.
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
