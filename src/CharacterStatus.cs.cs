/*
 * Describes a character's numbers, equipment, status flags and conditions, with an NPC version
 * that keeps only what it needs. The abstract class sets defaults in its constructor, clamps
 * strength sums to 0–99, and passes condition calls to the ConditionStatus it creates. Its item
 * methods are no-op defaults that derived classes override. NPCharacterStatus keeps items in a
 * list and pins Hp at 1.
 */
using Alvanix.rLib;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldaVel
{
    /// <summary>
    /// キャラクターのステータス（バトルの場合とNPCの場合は少し管理方法が変わる。継承させて分割）
    /// </summary>
    public abstract class CharacterStatus
    {
        /// <summary>
        /// ActionWait starts at this value for every status.
        /// </summary>
        public const int ACTION_POINT_PER_TURN = 100;

        public abstract int Hp { get; set; }
        public abstract int Strength { get; set; }
        public abstract int Satiety { get; set; }
        public abstract int Level { get; set; }
        public abstract int Exp { get; set; }
        public abstract int Gold { get; set; }

        public abstract int MaxHp { get; set; }
        public abstract int MaxStrength { get; set; }
        public abstract int MaxSatiety { get; set; }
        public abstract int Stamina { get; set; }
        public abstract int DefensePt { get; set; }
        public abstract int AttackPt { get; set; }
        public abstract int AttackRange { get; protected set; }
        public abstract ItemSword Sword { get; set; }
        public abstract int SwordPlus { get; set;}
        public abstract ItemShield Shield { get; set; }
        public abstract int ShieldPlus { get; set;}
        public abstract ItemArrow Arrow { get; set; }
        public abstract ItemRing Ring { get; set; }
        public abstract int ItemNum { get; }
        public float StaminaRate { get; set; }
        /// <summary>
        /// The offset is added before clamping. Example: Strength 95 with offset 8 gives 103,
        /// clamped to 99; Strength 2 with offset -5 gives 0.
        /// </summary>
        public int StrengthSum { get { return rMath.Clamp(Strength + StrengthOffset, 0, 99); } }
        public int MaxStrengthSum { get { return rMath.Clamp(MaxStrength + StrengthOffset, 0, 99); } }
        public int StrengthOffset { get; set; }
        public virtual Data.FamilyType FamilyType { get { return Data.FamilyType.Normal; } }

        public bool IsSleep { get; set; }
        public bool IsOutOfControll { get; set; }
        public bool IsSealed { get; set; }
        public bool IsFear { get; set; }
        public bool IsTrip { get; set; }
        public bool IsPause { get; set; }
        public bool CanAttack { get; set; }
        public bool IsFixed { get;set; }
        public bool IsNoisy { get; set; }
        public bool IsSilent { get; set; }
        public bool IsBlind { get; set; }
        public bool IsGoodEye { get; set; }
        public bool IsNoTargeting { get; set; }

        public bool IsVisible { get; set; }
        public bool HasTorch { get; set; }

        public int ActionWait { get; set; }
        public float StomacClockSpeed { get; set; }
        public float GrowSpeed { get; set; }
        public ConditionStatus Condition { get; set; }
        public IEnumerable<ConditionBase> Conditions
        {
            get
            {
                // This and the four condition methods below delegate to Condition, which the
                // constructor creates, so they work as long as Condition is not replaced with
                // null.
                return Condition.Conditions;
            }
        }

        public bool RecoveryCondition(Data.ConditionType type)
        {
            return Condition.RecoveryCondition(type);
        }
        public void SetCondition(ConditionBase cond)
        {
            Condition.SetCondition(cond);
        }
        public bool CheckCondition(Data.ConditionType type)
        {
            return Condition.CheckCondition(type);
        }
        public ConditionBase GetCondition(Data.ConditionType type)
        {
            return Condition.GetCondition(type);
        }

        /// <summary>
        /// アイテムを取得する処理
        /// </summary>
        /// <param name="no">アイテム所持No</param>
        /// <returns>アイテム</returns>
        public virtual IItem GetItem(int no) { return null; }
        /// <summary>
        /// アイテムをセットする処理
        /// </summary>
        /// <param name="no">アイテム所持No</param>
        /// <param name="item">セットするアイテム</param>
        public virtual bool SetItem(int no, IItem item) { return true; }
        /// <summary>
        /// アイテムを追加する処理
        /// </summary>
        /// <param name="item">追加するアイテム</param>
        public virtual bool AddItem(IItem item) { return true; }

        /// <summary>
        /// アイテムを削除する処理
        /// </summary>
        /// <param name="item">削除するアイテム</param>
        public virtual void RemoveItem (IItem item) { }

        /// <summary>
        /// アイテムを検索する処理
        /// </summary>
        /// <param name="item">検索するアイテム</param>
        public virtual int FindItem (IItem item) { return -1; }
		
        /// <summary>
        /// 装備しているか？
        /// </summary>
        /// <param name="item">検索するアイテム</param>
        public bool IsEquip(IItem item)
        {
            // Compares references against the four equipment slots, so a null item counts as
            // equipped whenever any slot is empty.
            return (this.Sword == item || this.Shield == item || this.Arrow == item || this.Ring == item);
        }
		
        public CharacterStatus()
        {
            // Characters start able to attack and visible, with all rates at 1.0 and all other
            // flags false.
            CanAttack = true;
            Condition = new ConditionStatus();
            StomacClockSpeed = 1.0f;
            StaminaRate = 1.0f;
            IsVisible = true;
            ActionWait = ACTION_POINT_PER_TURN;
            GrowSpeed = 1.0f;
        }
    }
    /// <summary>
    /// (1)NPCのステータス用派生クラス　NPCはステータスの最低限のもののみ
    /// </summary>
    public class NPCharacterStatus : CharacterStatus
    {
        /// <summary>
        /// Hp always reads 1 and ignores writes, so an NPC's Hp never drops to 0 through this
        /// property.
        /// </summary>
        public override int Hp { get { return 1; } set { }}
        public override int Strength { get; set; }
        public override int Satiety { get; set; }
        public override int Level { get; set;}
        public override int Exp { get; set; }
        public override int Gold { get; set; }

        public override int MaxHp { get; set;}
        public override int MaxStrength { get; set; }
        public override int MaxSatiety { get; set; }
        public override int Stamina { get; set; }
        public override int DefensePt { get; set;}
        public override int AttackPt { get; set;}
        public override int AttackRange { get; protected set; }
        public override Data.FamilyType FamilyType { get { return Data.FamilyType.Normal; } }

        public override ItemSword Sword { get; set;}
        public override int SwordPlus { get; set; }
        public override ItemShield Shield { get; set;}
        public override int ShieldPlus { get; set; }
        public override ItemArrow Arrow { get; set;}
		public override ItemRing Ring { get; set; }

        /// <summary>
        /// Starts empty with no fixed limit. AddItem grows it without bound.
        /// </summary>
        private List<IItem> _items = new List<IItem>();

        public override int ItemNum { get { return _items.Count; } }

        public override IItem GetItem(int no)
        {
            // An out-of-range slot gives null rather than throwing.
            if (0 <= no && no < _items.Count)
                return _items[no];
            return null;
        }

        /// <summary>
        /// アイテムをセットする（IDの指定が可能）
        /// </summary>
        public override bool SetItem(int no, IItem item)
        {
            // A slot below Count is replaced in place. A slot from Count up to Capacity is
            // appended at the end, not at that index; for example, with Count 2, Capacity 4 and no
            // 3, the item lands at index 2. A negative slot or one at or beyond Capacity stores
            // nothing but still returns true.
            bool ret = true;
            if (0 <= no)
            {
                if (no < _items.Count)
                    _items[no] = item;
                else if (no < _items.Capacity)
                {
                    if (_items.Count < _items.Capacity)
                    {
                        _items.Add(item);
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }

        public override bool AddItem(IItem item)
        {
            _items.Add(item);
            return true;
        }

        public override void RemoveItem(IItem item)
        {
            // Removes only the first matching entry; an item that is not held is ignored.
            _items.Remove(item);
        }
				

        public NPCharacterStatus()
        {
            // The MaxHp write is kept; the Hp write has no effect.
            Hp = MaxHp = 1;
            Strength = MaxStrength = 0;
            Satiety = MaxSatiety = 0;
            AttackPt = 0;
            DefensePt = 0;
            AttackRange = 0;
            Level = 1;
        }
    }
}
