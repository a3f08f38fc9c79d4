/*
 * Holds an enemy's battle stats, passing maximum HP, attack, experience and family through to its
 * Enemy record, while current HP, level and gear live in plain properties. It carries at most one
 * item.
 */
using JaldaVel.Data;
using Alvanix.rLib;

namespace JaldaVel {
	public class EnemyStatus : CharacterStatus {
		public Enemy EnemyData;
		public SkillData SkillData;
		IItem _item = null;

		public override int Hp { get; set; }
		/// <summary>
		/// Strength and MaxStrength share Attack, clamped to 0–99 before the byte cast; e.g.
		/// setting 150 stores 99.
		/// </summary>
		public override int Strength {
			get { return EnemyData.Attack; }
			set { EnemyData.Attack = (byte)rMath.Clamp(value, 0, 99); }
		}
		public override int Satiety { get; set; }
		public override int Level { get; set; }
		public override int Exp {
			get { return EnemyData.Exp; }
			set { EnemyData.Exp = (ushort)value; }
		}
		public override int Gold { get; set; }

		public override int MaxHp {
			get { return EnemyData.Hp; }
			set { EnemyData.Hp = (ushort)value; }
		}
		public override int MaxStrength {
			get { return EnemyData.Attack; }
			set { EnemyData.Attack = (byte)rMath.Clamp(value, 0, 99); }
		}
		public override int MaxSatiety { get; set; }
		public override int Stamina { get; set; }

		public override int DefensePt { get; set; }
		public override int AttackPt { get; set; }
		public override int AttackRange { get; protected set; }

		public override FamilyType FamilyType { get { return EnemyData.Family; } }
		public override ItemSword Sword { get; set; }
		public override int SwordPlus { get; set; }
		public override ItemShield Shield { get; set; }
		public override int ShieldPlus { get; set; }
		public override ItemArrow Arrow { get; set; }
		public override ItemRing Ring { get; set; }
		public override int ItemNum { get { return null == _item ? 0 : 1; } }
		/// <summary>
		/// The slot index is ignored. SetItem and AddItem replace any held item, and RemoveItem
		/// clears it only for the same reference.
		/// </summary>
		public override IItem GetItem(int no) {
			return _item;
		}
		public override bool SetItem(int no, IItem item) {
			_item = item;
			return true;
		}

		public override bool AddItem(IItem item) {
			_item = item;
			return true;
		}
		public override void RemoveItem(IItem item) {
			if (_item == item) {
				_item = null;
			}
		}

		public EnemyStatus(Enemy data, SkillData skill) {
			EnemyData = data;
			SkillData = skill;
			// Starts at full HP; assigning Strength from MaxStrength writes Attack back, clamped
			// to 0–99.
			Hp = MaxHp;
			Strength = MaxStrength;
			Satiety = MaxSatiety;
			AttackPt = EnemyData.Attack;
			DefensePt = EnemyData.Defence;
			AttackRange = EnemyData.AttackRange;
			Level = 1;
		}
	}
}
