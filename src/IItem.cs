/*
 * Contract shared by every item kind: it can be saved, sorted and cloned, and it exposes naming,
 * curse and identification state, prices, icon and script, and the use, hit and equip actions,
 * each measured against a CharacterBase.
 */
using System;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	/// <summary>
	/// An item in a bag, a storage or on the floor (ItemBase and its kinds).
	/// </summary>
	public interface IItem : rISerializable, IComparable, ICloneable
	{
		String Name { get; set; }
		String CatalogName { get; }
		ItemType Type { get; }
		int ID { get; }
		Boolean IsCursed { get; set; }
		Boolean IsValid { get; }
		Boolean IsCoating { get; }
		IItemData CommonData { get; }
		int SalePrice { get; }
		int PurchasePrice { get; }
		IconSymbolCut Symbol { get; }
		ResourceID Script { get; }
		Boolean IsTargetItem { get; }

		void Identify();
		/// <summary>
		/// Identification takes the holder, so whether an item counts as known can depend on who
		/// owns it.
		/// </summary>
		Boolean IsIdentified(CharacterBase owner);
		Boolean IsUnknown(CharacterBase owner);
		TextC[] GetUseOpetion(CharacterBase user);
		CharacterBase GetTarget(CharacterBase user);
		Boolean Use(CharacterBase user);
		Boolean UseEffect(CharacterBase user, Int32 param);
		Boolean Hit(CharacterBase pitcher, CharacterBase catcher);
		Boolean Equip(CharacterBase user, Boolean equip);
	}
}
