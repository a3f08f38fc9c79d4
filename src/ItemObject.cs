/*
 * Places an item on the map as an object that is picked up when a character walks onto its tile
 * without dashing. Food goes into the town's food stock, but only for the player. Money is added
 * to the character's gold, and any other item goes through the character's AddItem. A successful
 * pickup clears IsValid, so later steps do nothing. SetPosition can shift the drop to a free
 * neighbouring land tile when the target tile is taken.
 */
using System;
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    /// <summary>
    /// アイテムを扱うMapObject
    /// </summary>
    public class ItemObject : MapObjectBase, IDisposable
    {
        /// <summary>
        /// アイテム
        /// </summary>
        public IItem Item
        {
            get;
            protected set;
        }

        /// <summary>
        /// 名前
        /// </summary>
        public override string Name
        {
            get
            {
                return Item.CatalogName;
            }
        }

        /// <summary>
        /// マップでの色
        /// </summary>
        public override rVector4 MapColor
        {
            get { return Data.DungeonData.MapItemColor; }
        }

        IconSymbolCut _spriteNo;
        protected override int SpriteNo
        {
            get { return (int)_spriteNo; }
            set { _spriteNo = (IconSymbolCut)value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ItemObject(IItem item, MapData map)
            : base(ObjectType.Item, item.ID, map)
        {
            Item = item;
            Scale = 2.0f;
            _spriteNo = Item.Symbol;
        }


        /// <summary>
        /// ステップスクリプトを実行する
        /// </summary>
        public override bool OnStep(CharacterBase chara, bool dash)
        {
            if (IsValid && !dash)
            {
                // Food is counted by item id in the town stock rather than stored in the
                // inventory. A non-player stepping on it leaves it in place, yet the step still
                // returns true.
                if(Item.Type == ItemType.FoodStuff)
                {
                    if (chara is DungeonPlayerCharacter)
                    {
                        chara.Message(TextC.Item_Pickup, chara.Name, this.Name);
                        GameMain.I.GameData.Town.FoodStocks[Item.ID]++;
                        IsValid = false;
                        chara.PlaySound(Sound.SeID.se24);
                    }
                }
                else if (Item.Type == ItemType.Money)
                {
                    if (Item is ItemMoney)
                    {
                        chara.Status.Gold += (Item as ItemMoney).Quantity;
                        chara.Message(TextC.Item_Pickup, chara.Name, this.Name);
                        chara.PlaySound(Sound.SeID.se24);
                    }
                    // Cleared even when Item is not an ItemMoney, in which case no gold is added.
                    IsValid = false;
                }
                else
                {
                    // When AddItem fails, the item stays valid on the map and the cannot-pickup
                    // message is shown instead.
                    if (chara.Status.AddItem(Item))
                    {
                        chara.Message(TextC.Item_Pickup, chara.Name, this.Name);
                        IsValid = false;
                        chara.PlaySound(Sound.SeID.se24);
                    }
                    else
                    {
                        chara.Message(TextC.Item_CanNotPickup, chara.Name, this.Name);
                    }
                }
                // Returns true for any valid item on a non-dash step, whether or not it was picked
                // up.
                return true;
            }
            return false;
        }

        /// <summary>
        /// サーチスクリプトを実行する
        /// </summary>
        public override bool OnSearch(CharacterBase chara)
        {
            // Items react only to steps, never to searches.
            return false;
        }

        /// <summary>
        /// Uses pos when it is empty or already holds this object. Otherwise it tries the offsets
        /// in CharacterBase.AROUND_STEP in order, takes the first empty land tile, and returns
        /// false when none is free.
        /// </summary>
        public bool SetPosition(CharacterBase owner, TilePos pos)
        {
            iMapObject o = owner.MapObjectManager.GetObjectAtPos(pos);
            if (o == null || o == this)
            {
                SetPosition(pos);
                return true;
            }
            else
            {
                foreach (TilePos around in CharacterBase.AROUND_STEP)
                {
                    if (owner.MapObjectManager.GetObjectAtPos(pos + around) == null
                        && _map.IsLand(pos + around))
                    {
                        SetPosition(pos + around);
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
