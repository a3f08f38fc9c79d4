/*
 * Keeps the player's stats in the shared PlayerData, clamping most values on write. The level is
 * cached in _level and derived from Exp using HeroDB's per-level thresholds. Writing Exp
 * recomputes the level, and SetLevel applies or removes each level's stat gains step by step.
 * Inventory changes call EquipOff first, so a removed or replaced item cannot stay equipped.
 * Natural recovery and hunger keep fractional counters between calls, and FloorReset zeroes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldaVel.Data;
using Alvanix;
using rLib = Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// プレイヤーステータス
	/// </summary>
	public class PlayerStatus : CharacterStatus
	{
		#region フィールド
		//! 小数単位のHP
		private float _fractionalHP = 0.0f;

		//! 満腹度計算時刻
		private int _stomackClock = 0;

		//! レベル
		//! PlayerData.Level としてsaveされるが、
		//! Expが書き加えられてもsaveされないため、PlayerDataから分離
		private int _level;
		#endregion

		#region プロパティ
		//! プレイヤーデータを参照する
		public PlayerData PlayerData { get; protected set; }

		//! HP
		public override int Hp
		{
			get
			{
				return PlayerData.HP;
			}

			set
			{
				// If Hp is at or below MaxHp, writes are clamped to 0..MaxHp. If Hp is already
				// above the maximum, the current Hp becomes the ceiling. For example, with MaxHp
				// 30 and Hp 35, writing 40 stores 35 and writing 20 stores 20.
				if(Hp <= MaxHp)
					PlayerData.HP = rLib.rMath.Clamp(value, 0, MaxHp);
				else
					PlayerData.HP = rLib.rMath.Clamp(value, 0, Hp);
			}
		}

		/// <summary>
		/// 攻撃力
		/// </summary>
		public override int Strength
		{
			get
			{
				return PlayerData.Strength;
			}

			set
			{
				// Uses the same rule as Hp: a value already above MaxStrength can fall but cannot
				// rise.
				if (Strength <= MaxStrength)
					PlayerData.Strength = rLib.rMath.Clamp(value, 0, MaxStrength);
				else
					PlayerData.Strength = rLib.rMath.Clamp(value, 0, Strength);
			}
		}

		/// <summary>
		/// 満腹度（0以下でHP減少）
		/// </summary>
		public override int Satiety
		{
			get
			{
				return PlayerData.Satiety;
			}

			set
			{
				PlayerData.Satiety = rLib.rMath.Clamp(value, 0, MaxSatiety);
			}
		}

		/// <summary>
		/// レベル
		/// </summary>
		public override int Level
		{
			get
			{ 
				return _level;
			}

			set
			{
				// Exp is reset so that it matches the new level.
				if(_level != value)
					SetLevel(value, true);
			}
		}

		/// <summary>
		/// 経験値
		/// </summary>
		public override int Exp
		{
			get
			{
				return PlayerData.Exp;
			}

			set
			{
				PlayerData.Exp = value;
				
				// SetLevel is called without an Exp reset, because the reset would write Exp and
				// re-enter this setter.
				int lv = GetLevel();
				if(lv != _level)
					SetLevel(lv, false);
			}
		}

		//! 所持金
		public override int Gold
		{
			get
			{
				return PlayerData.Gold;
			}

			set
			{
				PlayerData.Gold = value;
			}
		}

		//! 最大HP
		public override int MaxHp
		{
			get
			{
				return PlayerData.MaxHP;
			}

			set
			{
				PlayerData.MaxHP = rLib.rMath.Clamp(value, 1, 999);
			}
		}

		/// <summary>
		/// 最大攻撃力
		/// </summary>
		public override int MaxStrength
		{
			get
			{
				return PlayerData.MaxStrength;
			}

			set
			{
				PlayerData.MaxStrength = rLib.rMath.Clamp(value, 1, 99);
			}
		}

		/// <summary>
		/// 満腹度
		/// </summary>
		public override int MaxSatiety
		{
			get
			{
				return PlayerData.MaxSatiety;
			}

			set
			{
				PlayerData.MaxSatiety = rLib.rMath.Clamp(value, 0, 999);
			}
		}

		/// <summary>
		/// 体力
		/// </summary>
		public override int Stamina
		{
			get
			{
				return PlayerData.Stamina;
			}

			set
			{
				PlayerData.Stamina = rLib.rMath.Clamp(value, 0, 999);
			}
		}

		/// <summary>
		/// 防御力
		/// </summary>
		public override int DefensePt
		{
			get
			{
				if (Shield == null)
					return 0;

				// Defense comes only from the equipped shield. Writes are ignored.
				return Shield.ItemData.Power + ShieldPlus;
			}

			set
			{
			}
		}

		/// <summary>
		/// 攻撃力
		/// </summary>
		public override int AttackPt
		{
			get
			{
				return PlayerData.AttackPt;
			}

			set
			{
				PlayerData.AttackPt = value;
			}
		}

		/// <summary>
		/// 攻撃範囲
		/// </summary>
		public override int AttackRange
		{
			get
			{
				// The range is always 1, and writes are ignored.
				return 1;
			}

			protected set
			{
			}
		}

		public override ItemSword Sword
		{
			get
			{
				return PlayerData.Sword;
			}

			set
			{
				PlayerData.Sword = value;
			}
		}

		public override int SwordPlus
		{
			get
			{
				if (Sword == null)
					return 0;

				// Write the enhancement value to the equipped sword. The cast to short truncates
				// large values, and the setter does nothing when no sword is equipped.
				return Sword.Performance;
			}

			set
			{
				if (Sword != null)
					Sword.Performance = (short)value;
			}
		}

		public override ItemShield Shield
		{
			get
			{
				return PlayerData.Shield;
			}

			set
			{
				PlayerData.Shield = value;
			}
		}

		public override int ShieldPlus
		{
			get
			{
				if (Shield == null)
					return 0;

				return Shield.Performance;
			}

			set
			{
				if (Shield != null)
					Shield.Performance = (short)value;
			}
		}

		public override ItemArrow Arrow
		{
			get
			{
				return PlayerData.Arrow;
			}

			set
			{
				PlayerData.Arrow = value;
			}
		}

		public override ItemRing Ring
		{
			get
			{
				return PlayerData.Ring;
			}

			set
			{
				PlayerData.Ring = value;
			}
		}

		public override int ItemNum
		{
			get
			{
				return PlayerData.Items.Count;
			}
		}
		#endregion

		#region メソッド
		public override IItem GetItem(int no)
		{
			// Out-of-range slots return null instead of throwing.
			if (0 <= no && no < PlayerData.Items.Count)
				return PlayerData.Items[no];

			return null;
		}

		/// <summary>
		/// A slot below Count is unequipped and then replaced. A slot between Count and Capacity
		/// appends the item at the end, not at that index. A negative slot, or one at or above
		/// Capacity, changes nothing but still returns true.
		/// </summary>
		public override bool SetItem(int no, IItem item)
		{
			bool result = true;
			if (0 <= no)
			{
				if (no < PlayerData.Items.Count)
				{
					EquipOff(PlayerData.Items[no]);
					
					PlayerData.Items[no] = item;
				}
				else if (no < PlayerData.Items.Capacity)
				{
					if (PlayerData.Items.Count < PlayerData.Items.Capacity)
						PlayerData.Items.Add(item);
					else result = false;
				}	
			}
				
			return result;
		}

		/// <summary>
		/// アイテムを加える
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public override bool AddItem(IItem item)
		{
			// 矢の場合jは、既にあるアイテムに加える
			if (item.Type == ItemType.Arrow)
			{
				ItemArrow arrow = item as ItemArrow;

				if (arrow != null)
				{
					foreach (ItemArrow it in PlayerData.Items.Where((IItem i) => { return i.Type == item.Type && i.ID == item.ID; }))
					{
						if (it != null)
						{
							// Arrows of the same ID are merged into existing stacks, up to 99 per
							// stack. For example, adding 20 to a stack of 90 fills it to 99 and
							// carries 11 to the next stack, or the leftover is added as a new
							// item.
							if (it.Quantity + arrow.Quantity <= 99)
							{
								it.Quantity += arrow.Quantity;
								return true;
							}
							else
							{
								arrow.Quantity -= (byte)(99 - it.Quantity);
								it.Quantity = 99;
							}
						}
					}
				}
			}

			// A full inventory rejects the item, even after part of an arrow stack was merged
			// above.
			if (PlayerData.Items.Capacity <= PlayerData.Items.Count)
				return false;

			if (item == null)
				return false;

			PlayerData.Items.Add(item);

			return true;
		}

		public override void RemoveItem(IItem item)
		{
			// The item is unequipped first, so no equipment slot keeps pointing at it.
			EquipOff(item);
			PlayerData.Items.Remove(item);
		}

		//! リストにアイテムがあるか
		public override int FindItem(IItem item)
		{
			return PlayerData.Items.IndexOf(item);
		}
		#endregion

		#region メソッド
		public PlayerStatus(PlayerData data)
		{
			// The cached level starts from the saved Exp.
			PlayerData = data;

			// レベル
			_level = GetLevel();
		}

		//! 自然回復
		public void NaturalRecovery()
		{
			// Adds Stamina × StaminaRate / 10 each call and moves only whole points into Hp. For
			// example, with Stamina 15 and a rate of 1, the first call adds 1 Hp and keeps 0.5,
			// and the second call adds 2.
			_fractionalHP += Stamina * StaminaRate / 10.0f;
			while (1.0f <= _fractionalHP)
			{
				_fractionalHP -= 1.0f;
				Hp += 1;
			}
		}

		//! 空腹度計算
		public bool SetStomackClockAhead()
		{
			bool result = false;
	
			if (0 < Satiety)
			{
				// Satiety drops by 1 every 10 × StomacClockSpeed calls, and the method returns
				// true on that call. For example, at speed 1 it drops every tenth call. At zero
				// Satiety, each call costs 1 Hp instead.
				if (10 * StomacClockSpeed <= ++_stomackClock)
				{
					_stomackClock = 0;
					--Satiety;
					result = true;
				}
			}
			else
			{
				--Hp;
			}

			return result;
		}

		//! フロアが変わった時処理する
		public void FloorReset()
		{
			// Clears conditions, counters, rate modifiers and status flags, and restores
			// visibility and action wait.
			Condition.ClearCondition();

			_fractionalHP = 0.0f;
			_stomackClock = 0;

			StomacClockSpeed = 1.0f;
			StaminaRate = 1.0f;
			StrengthOffset = 0;

			IsSleep = IsOutOfControll = IsSealed = IsFear = IsTrip 
				= IsPause = IsFixed = IsNoisy
				= IsSilent = IsBlind = IsGoodEye = IsNoTargeting = false;

			IsVisible = true;

			ActionWait = 100;
		}
		#endregion

		#region Internalメソッド
		//! レベルのセーブデータをDBから取得して設定する
		protected void SetLevel(int setlv, bool expReset)
		{
			rLib.rDatabase<HeroLevel> lvDB = GameMain.I.Database.HeroDB;
			
			// レベル
			if (_level == 0)
				_level = 1;
			
			// Level n's gains are stored at DB[n]. Going from 3 to 5 adds DB[3] and DB[4]. Going
			// from 5 to 3 subtracts DB[4] and DB[3], and Hp is only capped, not reduced.
			int oldLv = _level;

			// Requested levels above the table length are capped at it.
			if (lvDB.Length < setlv)
				setlv = lvDB.Length;

			int newExp = Exp;
			if(oldLv < setlv)
			{
				// レベルアップ
				for (; oldLv < setlv; ++oldLv)
				{
					MaxHp += lvDB.DB[oldLv].Hp;
					Hp += lvDB.DB[oldLv].Hp;
					Stamina += lvDB.DB[oldLv].Stamina;
					AttackPt += lvDB.DB[oldLv].Power;
				}
				// After a level-up, the reset Exp is the threshold of the new level.
				newExp = lvDB.DB[setlv - 1].Exp;
			}
			else if (setlv < oldLv)
			{
				// レベルダウン
				--oldLv;
				for (; setlv <= oldLv; --oldLv)
				{
					MaxHp -= lvDB.DB[oldLv].Hp;
					Stamina -= lvDB.DB[oldLv].Stamina;
					AttackPt -= lvDB.DB[oldLv].Power;
				}

				if (MaxHp < Hp)
					Hp = MaxHp;

				// After a level-down, the reset Exp is one below the next level's threshold, so
				// GetLevel gives back exactly setlv.
				newExp = lvDB.DB[setlv].Exp - 1;
			}

			_level = setlv;

			if (expReset)
				Exp = newExp;
		}

		//! 経験値からレベルを取得する
		protected int GetLevel()
		{
			rLib.rDatabase<HeroLevel> lvDB = GameMain.I.Database.HeroDB;

			int i = 0;
			// Counts the leading thresholds that the current Exp has reached. For example, with
			// thresholds 0, 10 and 30, an Exp of 15 gives 2. An Exp below the first threshold
			// gives 0, which SetLevel treats as 1.
			for (i = 0; i < lvDB.Length && lvDB.DB[i].Exp <= Exp; ++i)
			{}

			return i;
		}

		//! 装備外す処理
		private void EquipOff(IItem item)
		{
			// Equipment is matched by reference, and every slot is checked.
			if (PlayerData.Sword == item)
				PlayerData.Sword = null;
			if (PlayerData.Shield == item)
				PlayerData.Shield = null;
			if (PlayerData.Arrow == item)
				PlayerData.Arrow = null;
			if (PlayerData.Ring == item)
				PlayerData.Ring = null;
		}
		#endregion
	};

}
