/*
 * Models a shield with a signed enhancement value, a coating flag and a hidden-until-known state.
 * All three are kept alongside the table data and saved after the base fields. The enhancement
 * shows in the catalog name only once the shield is known, and it also adds to the table power
 * when the shield is thrown. Identify or equipping reveals the shield. Equipping also puts it into
 * the user's shield slot and updates the dungeon renderer's shield texture, while a cursed shield
 * already worn blocks a swap or its own removal.
 */
using System ;
using System.IO ;

using Alvanix ;
using Alvanix.rLib ;

using JaldaVel ;
using JaldaVel.Data ;
using JaldaVel.Sound ;
using Sce.PlayStation.Core;


namespace JaldaVel
{
	public class ItemShield : ItemBase
	{
        public override String CatalogName { 
			get { 
				// Performance 3 appends "+03", -2 appends "-02" because the sign comes from the
				// formatting, 0 appends nothing, and an unknown shield hides the value entirely.
				return _isUnknown ? base.CatalogName : base.CatalogName + ( Performance != 0 ? ( Performance < 0 ? "" : "+" ) + Performance.ToString( "D2" ) : "" ) ;
			} 
		}

        public override IItemData CommonData { get { return ItemData; } }
		public Shield ItemData { get ; protected set ; }
        public Int16 Performance { get; set; }
        /// <summary>
        /// Overrides the base no-op property with a real stored flag.
        /// </summary>
        public override Boolean IsCoating { get; set; }

        public override int SalePrice { get { return CommonData.SalePrice; } }
        public override int PurchasePrice { get { return CommonData.PurchasePrice; } }
		
        public ItemShield( int id )
		{
			Type = ItemType.Shield;
			ID = id;
			ItemData = GameMain.I.Database.ShieldDB.GetData( id );
			Name = GameMain.I.TextManager.GetText( CommonData.Name );
			// A newly built shield starts unknown; copies and loaded shields take the flag from
			// their source instead.
			_isUnknown = true ;
		}

        public ItemShield( ItemShield src ) : base( src )
		{
			Performance = src.Performance ;
			IsCoating = src.IsCoating ;
			ItemData = src.ItemData ;
			_isUnknown = src._isUnknown ;
		}
        public override object Clone() { return new ItemShield( this ) ; }

		#region rSerializer 実装
		
        public override void Serialize( Stream dest )
        {
			Version = 0 ;
            base.Serialize( dest ) ;
            rSerializer.Serialize( dest, Performance ) ;
            rSerializer.Serialize( dest, IsCoating );
			// After the base fields the order is enhancement, coating, then the unknown flag, and
			// Deserialize reads them back in that order.
			rSerializer.Serialize( dest, _isUnknown ) ;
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
		
		public override void Identify() { base.Identify() ; _isUnknown = false ; }
        /// <summary>
        /// Unlike rings, the owner is ignored and only the stored flag decides.
        /// </summary>
        public override Boolean IsUnknown( CharacterBase owner ) { return _isUnknown ; }
		
		public override TextC [] GetUseOpetion( CharacterBase user ) 
		{
			TextC [] s = base.GetUseOpetion( user ) ;
			// Slot 0 holds use or pick up depending on the base menu and is replaced by the equip
			// toggle. A shield that is neither worn nor held falls back to pick up and throw.
			if( user.Status.Shield == this ) {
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
			// A thrown shield hits with its table power plus its enhancement, so +2 on power 5
			// feeds 7 into the damage formula.
			int damagePt = DungeonExpression.PlayerBowAttack( pitcher.Status.AttackPt, ItemData.Power + Performance, pitcher.Status.StrengthSum, catcher.Status.DefensePt ) ;
			Data.IFunction func = new FunctionInfo( FunctionType.NormalAttack, ( short )damagePt ) ;
			IFunction i = new FunctionForCharacter( pitcher, CatalogName, catcher ) ;
			i.Execute( func ) ;

			return true ;
		}
        public override Boolean Equip( CharacterBase user, Boolean equip )
        {
			if( equip ) {
				if( user.Status.Shield != null && user.Status.Shield != this && user.Status.Shield.IsCursed == true  ) {
					user.Message( TextC.MessageItem_CurseOff, user.Name, user.Status.Shield.Name ) ;
					user.PlaySound( SeID.se43 ) ;
					return false ;
				}
				// Equipping reveals the shield before the message is built, so the message already
				// shows the enhancement.
				_isUnknown = false ;
				user.Message( TextC.MessageItem_Equip, user.Name, CatalogName  ) ;
				user.Status.Shield = this ;
				if( user.CurrentRenderer is DungeonPlayerRenderer )
				{
					( user.CurrentRenderer as DungeonPlayerRenderer ).ShieldTexture = ItemData.Image ;
				}
			}
			else if( user.Status.Shield == this ) {
				// A cursed shield cannot be taken off; the slot and texture stay unchanged.
				if( user.Status.Shield.IsCursed == true  ) {
					user.Message( TextC.MessageItem_CurseOff, user.Name, CatalogName  ) ;
					user.PlaySound( SeID.se43 ) ;
					return false ;
				}
				user.Message( TextC.MessageItem_EquipOff, user.Name, CatalogName  ) ;
				user.Status.Shield = null ;	
				if( user.CurrentRenderer is DungeonPlayerRenderer )
				{
					( user.CurrentRenderer as DungeonPlayerRenderer ).ShieldTexture = ResourceID.__NONE__ ;
				}
			}
			
			// Runs after either branch. This includes unequip calls for a shield not in the slot,
			// which change nothing but still return true.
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
