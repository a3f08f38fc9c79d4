/*
 * Models a ring whose stat changes come from the function list of its table entry. The functions
 * are applied when the ring is put on and reversed when it is taken off. Equip first takes off any
 * ring already worn, then applies this ring's functions with a factor of 1; unequipping applies
 * them with -1, so the two cancel. Whether the name is hidden depends on the owner through
 * IsIdentified rather than on stored state, and only the base fields are saved.
 */
using System;
using System.IO;

using Alvanix.rLib;

using JaldaVel.Data ;

namespace JaldaVel
{
    public class ItemRing : ItemBase
    {
        public override String CatalogName { get { return base.CatalogName ; } }
        public override IItemData CommonData { get { return ItemData; } }
		public Ring ItemData { get ; protected set ; }

        public override int SalePrice { get { return CommonData.SalePrice; } }
        public override int PurchasePrice { get { return CommonData.PurchasePrice; } }
		
        public ItemRing( int id )
		{
			Type = ItemType.Ring;
			ID = id;
			ItemData = GameMain.I.Database.RingDB.GetData( id );
			Name = GameMain.I.TextManager.GetText( CommonData.Name );
		}

        public ItemRing( ItemRing src ) : base( src )
		{
			ItemData = src.ItemData ;
		}
        public override object Clone() { return new ItemRing( this ) ; }
		
		#region rSerializer 実装
		
        public override void Serialize( Stream dest )
        {
			Version = 0 ;
            base.Serialize( dest ) ;
        }
		
        public override void Deserialize( Stream src )
        {
            base.Deserialize( src ) ;
        }
		
		#endregion
		
		
        /// <summary>
        /// Unlike swords and shields, no flag is stored here; the answer comes from the owner on
        /// each call.
        /// </summary>
        public override Boolean IsUnknown( CharacterBase owner  ) { return ! IsIdentified( owner ) ; }
		
		public override TextC [] GetUseOpetion( CharacterBase user ) 
		{
			TextC [] s = base.GetUseOpetion( user ) ;
			// Use sits at index 0 or 1 depending on which base menu came back, so it is found by
			// value rather than by position.
			int index = Array.IndexOf( s, TextC.MenuItem_Use ) ;
			if( user.Status.Ring == this ) {
				s[ index ] = TextC.MenuItem_EquipOff ;
			}
			else if( user.Status.FindItem( this ) >= 0 ) {
				s[ index ] = TextC.MenuItem_Equip ;
			}
			else {
				s = new TextC[] { TextC.MenuItem_Pickup,TextC.MenuItem_Throw, } ;
			}
			return s ;
		}
	
        public override Boolean Use( CharacterBase user ) { return false; }
        public override Boolean UseEffect( CharacterBase user, Int32 param ) 
		{
			Data.IFunction func ;
			
			Ring ring = ItemData ;
			foreach( Ring.Function rFunc in ring.Func ) {
				func = ( Data.IFunction )rFunc ;
				if( func.Type != FunctionType.None ) {

					// A zero parameter is treated as 1 before scaling, so Param 0 yields 1 on
					// equip and -1 on unequip, while Param 5 yields 5 and -5.
					if( func.Param == 0 ) {
						func.Param = 1 ;
					}
			        func.Param *= ( Int16 )param ;
					
			        // The wearer is both source and target, and the plain name rather than the
			        // catalog name is the label.
			        IFunction i = new FunctionForCharacter( user, Name, user ) ;
			        i.Execute( func ) ;
				}
			}

			return true ;
		}
        public override Boolean Hit( CharacterBase pitcher, CharacterBase catcher )
        {
			// A thrown ring uses a fixed power of 1 in the same damage formula the other items
			// use.
			int damagePt = DungeonExpression.PlayerBowAttack( pitcher.Status.AttackPt, 1, pitcher.Status.StrengthSum, catcher.Status.DefensePt ) ;
			Data.IFunction func = new FunctionInfo( FunctionType.NormalAttack, ( short )damagePt ) ;
			IFunction i = new FunctionForCharacter( pitcher, CatalogName, catcher ) ;
			i.Execute( func ) ;

			return true ;
		}
        public override Boolean Equip( CharacterBase user, Boolean equip )
        {
			if( equip ) {
				if( user.Status.Ring != null ) {
					// A cursed ring other than this one blocks the change before anything is taken
					// off.
					if( user.Status.Ring != null && user.Status.Ring != this && user.Status.Ring.IsCursed == true  ) {
						user.Message( TextC.MessageItem_CurseOff, user.Name, user.Status.Ring.Name ) ;
						user.PlaySound( Sound.SeID.se43 ) ;
						return false ;
					}
					// The worn ring, which may be this one, is taken off through its own Equip.
					// Its effects are reversed with -1 before the new ring applies +1, and silent
					// mode is set only for that call.
					user.IsSilentMode = true ;
					user.Status.Ring.Equip( user, false ) ; 
					user.IsSilentMode = false ;
				}
				user.Message( TextC.MessageItem_Equip, user.Name, CatalogName ) ;
				user.Status.Ring = this ;
				UseEffect( user, 1 ) ;
			}
			else if( user.Status.Ring == this ) {
				if( user.Status.Ring.IsCursed == true  ) {
					user.Message( TextC.MessageItem_CurseOff, user.Name, CatalogName ) ;
					user.PlaySound( Sound.SeID.se43 ) ;
					return false ;
				}
				user.Message( TextC.MessageItem_EquipOff, user.Name, CatalogName ) ;
				user.Status.Ring = null ;
				// Reverses the +1 that was applied on equip.
				UseEffect( user, -1 ) ;
			}
			
			// Runs after either branch. This includes unequip calls for a ring that is not worn,
			// which change nothing but still return true.
			if( ! IsCursed ) {
				user.PlaySound( Sound.SeID.se29 ) ;
			}
			else {
				user.PlaySound( Sound.SeID.se43 ) ;
				user.Message( TextC.MessageItem_Curse, user.Name, CatalogName ) ;
			}
			
			return true ;
		}
    }
}
