/*
 * Applies one effect from a user character to a target character: damage, healing, stat and limit
 * changes, conditions, equipment curses and rust, theft, map reveals, warps, spawns and
 * sanctuaries. Execute records itself as the target's LastFunction, looks up the effect's database
 * message, and runs the case for the effect kind. It shows that message at the end only when the
 * case set inhibition. Cases that print their own message leave inhibition false, so the text is
 * not shown twice. Check decides whether a normal attack lands and passes every other kind.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using JaldaVel.Data;

namespace JaldaVel
{
	/// <summary>
	/// キャラクターが効果を及ぼす場合の情報
	/// </summary>
	public class FunctionForCharacter : IFunction
	{
		public FunctionForCharacter(CharacterBase user, string useObject, CharacterBase target)
		{
			Initialize(user, useObject, target);
		}
		public FunctionForCharacter(CharacterBase user, object obj, CharacterBase target)
		{
			Initialize(user, obj, target);
		}
		/// <summary>
		/// Self-targeted form with an empty object name; FuncData starts as the given kind with
		/// param 0, but Execute replaces it with the effect it is passed.
		/// </summary>
		public FunctionForCharacter(CharacterBase user, FunctionType type)
		{
			Initialize(user, "", user);
			FuncData = new FunctionInfo(type, 0);
		}

		private void Initialize(CharacterBase user, string useObject, CharacterBase target)
		{
			User = user;
			Target = target;
			ObjectName = useObject;
		}

		/// <summary>
		/// A string argument binds to the string overload, so Object is set only for other objects;
		/// obj must be non-null because ToString is called on it.
		/// </summary>
		private void Initialize(CharacterBase user, object obj, CharacterBase target)
		{
			User = user;
			Target = target;
			ObjectName = obj.ToString();
			Object = obj;
		}

		public bool Execute(Data.IFunction effect)
		{
			// ターゲットがいないとダメ
			if (Target == null)
			{
				return false;
			}

			// Recorded before any case runs, so it holds even when the effect then does nothing.
			Target.LastFunction = this;
			FuncData = effect;
			short param = FuncData.Param;

			FunctionData funcData = GameMain.I.Database.FunctionDB.GetData((int)FuncData.Type);

			bool inhibition = false;
			bool isExecute = false;
			TextD message = funcData.Message;
			string useObject = ObjectName;
			string addObject = param.ToString();

			// 効果を発揮する
			switch (FuncData.Type)
			{
			// Damage takes a signed amount: a negated param hurts and a positive one heals, so
			// param 12 here removes 12 HP.
			case FunctionType.NormalAttack: // 通常攻撃
				User.Message(message, User.Name, useObject, Target.Name, addObject);
				Target.Damage(-param, User);
				isExecute = true;
				break;
			// A miss changes nothing but still shows the database message.
			case FunctionType.MissAttack: // ミス
				isExecute = inhibition = true;
				break;
			case FunctionType.AccurateAttack: // 確実攻撃
				Target.Damage(-param, User);
				isExecute = inhibition = true;
				break;
			case FunctionType.PoisonDamage: // 毒
				User.Message(message, User.Name, useObject, Target.Name, addObject);
				Target.Damage(-param, User);
				isExecute = true;
				break;
			case FunctionType.HpUp: // ＨＰ回復
				User.Message(message, User.Name, useObject, Target.Name, addObject);
				Target.Damage(param, User);
				isExecute = true;
				break;
			case FunctionType.HpDown: // ＨＰ減らす
				User.Message(message, User.Name, useObject, Target.Name, addObject);
				isExecute = true;
				Target.Damage(-param, User);
				break;
			case FunctionType.HpMaxUpIfFull: // ＨＰ満タン時、ＨＰ上限＋
				// ＨＰ満タン
				if (Target.Status.Hp == Target.Status.MaxHp)
				{
					// Only a full HP bar grows: at 30 of 30 with param 5, both MaxHp and Hp become
					// 35; otherwise nothing happens and false is returned.
					Target.Status.MaxHp += param;
					Target.Status.Hp = Target.Status.MaxHp;
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.HpMaxDown: // ＨＰ上限－
				Target.Status.MaxHp -= param;
				// Hp is written back to itself so its setter runs after MaxHp has been lowered.
				Target.Status.Hp = Target.Status.Hp;
				isExecute = inhibition = true;
				break;
			case FunctionType.StrengthRecovery: // 空腹度回復
				Target.Status.Strength = Target.Status.MaxStrength;
				isExecute = inhibition = true;
				break;
			case FunctionType.StrengthDown: // 空腹度ダウン
				Target.Status.Strength -= param;
				isExecute = inhibition = true;
				break;
			case FunctionType.StrengthMaxUp: // 満腹度上限＋
				Target.Status.MaxStrength += param;
				Target.Status.Strength += param;
				// Only a positive param counts as executed, so zero or a negative value raises no
				// message.
				isExecute = inhibition = (0 < param);
				break;
			case FunctionType.StrengthMaxDown: // 満腹度上限－
				// 現在の満腹度が上限より上
				if (Target.Status.MaxStrength < Target.Status.Strength)
				{
					// Strength above the limit drops by the same amount as the limit.
					Target.Status.Strength -= param;
					Target.Status.MaxStrength -= param;
				}
				// 上限以下
				else
				{
					// Otherwise the limit drops and strength is capped to it: max 100, strength 80
					// and param 30 give max 70 and strength 70.
					Target.Status.MaxStrength -= param;
					Target.Status.Strength = Math.Min(Target.Status.MaxStrength, Target.Status.Strength);
				}

				isExecute = inhibition = (0 < param);
				break;
			case FunctionType.StrengthMaxUpIfFull: // 満腹度満タン時、上限＋
				// 満腹度満タン
				if (Target.Status.MaxStrength <= Target.Status.Strength)
				{
					// Full means strength at or above the limit; strength itself is not raised.
					Target.Status.MaxStrength += param;
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.HungerUp: // 空腹度回復
				Target.Status.Satiety += param;
				isExecute = inhibition = true;
				break;
			case FunctionType.LevelUp: // レベル＋
				Target.Status.Level += param;
				isExecute = inhibition = true;
				break;
			case FunctionType.LevelDown: // レベル－
				Target.Status.Level -= param;
				isExecute = inhibition = true;
				break;
			case FunctionType.BadCondition: // 悪いバッドステータス
			case FunctionType.FoodPoison: // 食中毒
				if (Target.IsValid)
				{
					// The condition's display text is found by offset from Condition_001, so param
					// 2 uses the text two entries after it.
					Target.Status.SetCondition(ConditionFactory.Create((ConditionType)param, Target,User));
					isExecute = inhibition = true;
					addObject = GameMain.I.TextManager.GetText((TextD)((int)TextD.Condition_001 + param));
				}
				break;
			case FunctionType.GoodCondition: // 良いバッドステータス
				// 特定のステータスを処理
				if (0 <= param)
				{
					// A non-negative param clears one condition; a negative one clears every
					// ConditionType value.
					Target.Status.RecoveryCondition((ConditionType)param);
					addObject = GameMain.I.TextManager.GetText((TextD)((int)TextD.Condition_001 + param));
				}
				// 全て処理
				else
				{
					foreach (ConditionType statusData in Enum.GetValues(typeof(ConditionType)))
					{
						Target.Status.RecoveryCondition(statusData);
					}

					addObject = GameMain.I.TextManager.GetText(TextD.Condition_All);
				}

				isExecute = inhibition = true;
				break;
			case FunctionType.Untie: // 封印解除
				if (Target.Status.Sword != null)
				{
					// A negative param curses and zero or a positive value lifts the curse; only
					// pieces whose state actually changes make the call report success.
					if (Target.Status.Sword.IsCursed != (param < 0))
					{
						Target.Status.Sword.IsCursed = (param < 0);
						isExecute = inhibition = true;
					}
				}

				if (Target.Status.Shield != null)
				{
					if (Target.Status.Shield.IsCursed != (param < 0))
					{
						Target.Status.Shield.IsCursed = (param < 0);
						isExecute = inhibition = true;
					}
				}

				if (Target.Status.Arrow != null)
				{
					if (Target.Status.Arrow.IsCursed != (param < 0))
					{
						Target.Status.Arrow.IsCursed = (param < 0);
						isExecute = inhibition = true;
					}
				}

				if (Target.Status.Ring != null)
				{
					if (Target.Status.Ring.IsCursed != (param < 0))
					{
						Target.Status.Ring.IsCursed = (param < 0);
						isExecute = inhibition = true;
					}
				}

				break;
			case FunctionType.MapGrasp: // 現在位置表示
				if (TargetPlayer != null)
				{
					// Map, enemy and item reveals and the safe return apply only to a player
					// target; for any other target nothing happens.
					TargetPlayer.DungeonMap.IsGraspMap = true;
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.EnemyGrasp: // 敵探知
				if (TargetPlayer != null)
				{
					TargetPlayer.DungeonMap.IsGraspEnemy = true;
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.ItemGrasp: // アイテム探知
				if (TargetPlayer != null)
				{
					TargetPlayer.DungeonMap.IsGraspItem = true;
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.SafeReturn: // 帰還
				if (TargetPlayer != null)
				{
					TargetPlayer.BreakOut();
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.HungerRate: // 満腹度低下速度アップ
				// The rate is scaled by two to the power param: 1 doubles it, -1 halves it, and 0
				// leaves it unchanged.
				Target.Status.StomacClockSpeed *= (float)Math.Pow(2, param);
				isExecute = inhibition = true;
				break;
			case FunctionType.AddStrength: // パワーアップ
				Target.Status.StrengthOffset += param;
				isExecute = inhibition = true;
				break;
			case FunctionType.SeeingThrough: // 見通し
				// These passive toggles set their flag from the sign of param and leave isExecute
				// false, so no message appears.
				foreach (TrapObject trap in Target.MapObjectManager.GetEnumerable(ObjectType.Trap))
				{
					trap.IsFound = (0 < param);
				}

				break;
			case FunctionType.NoiseRING: // 忍び足の指輪はずし
				Target.Status.IsNoisy = (0 < param);
				break;
			case FunctionType.VisibleGhost: // 封じられた千里眼
				Target.Status.IsGoodEye = (0 < param);
				break;
			case FunctionType.Atiptoe: // 忍び足の指輪
				Target.Status.IsSilent = (0 < param);
				break;
			case FunctionType.RecoveryUP: // メダルやサークレット
				if (0 < param)
				{
					// A positive param multiplies and a negative one divides by its magnitude, so
					// -2 halves the rate; 0 changes nothing yet still reports success.
					Target.Status.StaminaRate *= param;
				}
				else if (param < 0)
				{
					Target.Status.StaminaRate /= -param;
				}

				isExecute = inhibition = true;
				break;
			case FunctionType.Rust: // 錆びの杖：錆びつかせる（剣か盾か指定）
				// 剣
				if (param == 0)
				{
					// Param 0 targets the sword and 1 the shield; other values do nothing.
					if (Target.Status.Sword != null)
					{
						// 相手の剣がコーティング済みじゃない場合
						if (!Target.Status.Sword.IsCoating)
						{
							// Rust stops once base power plus performance reaches 0: with power 3
							// and performance -3 nothing more is taken.
							if (0 < Target.Status.Sword.ItemData.Power + Target.Status.Sword.Performance)
							{
								Target.Status.Sword.Performance -= 1;
								isExecute = inhibition = true;
							}
						}
						// 防がれた
						else
						{
							// A coated piece blocks the rust; the message switches to the blocked
							// text, naming the piece.
							message = TextD.Effect_025;
							useObject = Target.Status.Sword.CatalogName;
							isExecute = inhibition = true;
						}
					}
				}
				// 盾
				else if (param == 1)
				{
					if (Target.Status.Shield != null)
					{
						// 相手の盾がコーティング済みじゃない場合
						if (!Target.Status.Shield.IsCoating)
						{
							if (0 < Target.Status.Shield.ItemData.Power + Target.Status.Shield.Performance)
							{
								Target.Status.Shield.Performance -= 1;
								isExecute = inhibition = true;
							}
						}
						// 防がれた
						else
						{
							message = TextD.Effect_025;
							useObject = Target.Status.Shield.CatalogName;
							isExecute = inhibition = true;
						}
					}
				}
				break;
			case FunctionType.StealIMoney: // 金奪うアイテム
				// ゲーム内通貨を持っていることが条件
				if (0 < Target.Status.Gold)
				{
					// 指定値を超える場合は指定値にする
					param = (short)Math.Min(param, Target.Status.Gold);
					// Param has been capped by the target's gold, so param 500 against 120 gold
					// takes 120.
					addObject = param.ToString();
					Target.Status.Gold -= param;
					isExecute = inhibition = true;
					// 敵の場合は奪った金額分アイテムを出す
					if (UserEnemy != null)
					{
						// A thieving enemy turns fearful, starts fleeing and carries the stolen
						// sum as a money item.
						UserEnemy.Status.IsFear = true;
						UserEnemy.Behavior = Behavior.Escape;
						UserEnemy.Status.AddItem(ItemFactory.Create(ItemType.Money, param));
					}
				}
				break;
			case FunctionType.StealItem: // アイテム奪うアイテム
				List<IItem> stealableItems = new List<IItem>();
				// The equipped sword, shield, arrow and ring are left out of the candidates.
				for (int itemnum = 0; itemnum < Target.Status.ItemNum; itemnum++)
				{
					IItem targetItem = Target.Status.GetItem(itemnum);
					if (targetItem != Target.Status.Sword &&
						targetItem != Target.Status.Shield &&
						targetItem != Target.Status.Arrow &&
						targetItem != Target.Status.Ring)
					{
						stealableItems.Add(targetItem);
					}
				}

				if (0 < stealableItems.Count)
				{
					IItem victim = stealableItems[GameMain.I.Random.Next(0, stealableItems.Count - 1)];
					// The item leaves the target before it is added to the user.
					Target.LoseItem(victim);
					User.Status.AddItem(victim);
					isExecute = inhibition = true;

					if (UserEnemy != null)
					{
						UserEnemy.Status.IsFear = true;
						UserEnemy.Behavior = Behavior.Escape;
					}

					addObject = victim.CatalogName;
				}

				break;
			case FunctionType.RateDamage: // 敵HPパーセントダメージ
				// Only a target on a different team takes percentage damage, and never a neutral
				// one.
				if ((User.Team != Target.Team) && (Target.Team != Team.Neutral))
				{
					// Percent of maximum HP, truncated: MaxHp 80 and param 33 give 26.
					int damage = (int)(Target.Status.MaxHp * param / 100f);
					User.Message(message, User.Name, useObject, Target.Name, damage.ToString());
					Target.Damage(-damage, User);
					isExecute = true;
				}
				break;
			case FunctionType.Warp: // ワープ
				DungeonMapData mapData = Target.Map as DungeonMapData;
				if (mapData != null)
				{
					// A random room is picked, then random tiles in it are drawn until one is land
					// with no character on it; the loop ends only when such a tile is drawn.
					int roomIndex = GameMain.I.Random.Next(0, mapData.RoomNum - 1);
					HashSet<TilePos> roomData = mapData.GetRoomPosList(roomIndex);
					TilePos pos;
					do
					{
						pos = roomData.ElementAt(GameMain.I.Random.Next(0, roomData.Count - 1));
					}
					while ((Target.CharaManager.GetObjectAtPos(pos) != null) ||
						!Target.Map.IsLand(pos));

					Target.SetPosition(pos);
				}
				break;
			case FunctionType.EnemyChange: // 敵懐柔
				// The old character is invalidated, loses its first item and dies; AddRandomEnemy
				// is then given its ID, and the result is placed on its tile.
				Target.IsValid = false;
				if (Target.CharaManager is DungeonCharacterManager)
				{
					Target.Status.RemoveItem(Target.Status.GetItem(0));
					Target.Die();

					EnemyCharacter newEnemy = (Target.CharaManager as DungeonCharacterManager).AddRandomEnemy((EnemyID)Target.ID);
					newEnemy.SetPosition(Target.Pos);
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.EnemySplit: // 増殖
				if (TargetEnemy != null)
				{
					// Neighbours are tried in AROUND_STEP order; the first tile that is not a
					// wall, holds no character and is not the user's tile gets one copy of the
					// target.
					foreach (TilePos around in CharacterBase.AROUND_STEP)
					{
						TilePos pos = Target.Pos + around;
						if (!Target.Map.IsWall(pos) && (Target.CharaManager.GetObjectAtPos(pos) == null) && (User.Pos != pos))
						{
							EnemyCharacter newEnemy = new EnemyCharacter(TargetEnemy);
							// The copy is added, positioned and started before RegistPos records
							// it at its tile, and the loop stops after one copy.
							Target.CharaManager.Add(newEnemy);
							newEnemy.SetPosition(pos);
							newEnemy.StartTurn();
							Target.CharaManager.RegistPos(newEnemy);
							break;
						}
						else
						{
							isExecute = inhibition = true;
						}
					}
				}
				break;
			case FunctionType.FallFloor: // 落とし穴
				if (TargetPlayer != null)
				{
					// A player drops to the next floor; any other target is only invalidated.
					DungeonManager.I.NextFloor();
					isExecute = inhibition = true;
				}
				else
				{
					Target.IsValid = false;
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.CreateSanctuary: // 避難所
				iMapObject footUsing = User.FootObject;
				// Placing is allowed when nothing is underfoot, or when the object underfoot is
				// the very item being used, matched by the stored Object.
				if (footUsing == null || (Object != null && (footUsing is ItemObject && (footUsing as ItemObject).Item == Object)))
				{
					// 足元のバリア削除
					iMapObject tmpObj = Target.MapObjectManager.Find(ObjectType.Trap, 7);
					// A trap found by the value 7 is invalidated before the new barrier is laid.
					if (tmpObj != null)
					{
						tmpObj.IsValid = false;
					}

					// The barrier goes on the user's tile and is marked found, while IsNoTargeting
					// is set on the target.
					TrapObject trap = TrapObjectFactory.I.Create(TrapID.Barrier);
					trap.SetPosition(User.Pos);
					Target.MapObjectManager.Add(trap);
					trap.IsFound = true;
					// 避難している間はターゲットされない
					Target.Status.IsNoTargeting = true;

					isExecute = inhibition = true;
				}
				// アイテムがあっていたら設置しない（無くて設置したかどうかわからない）
				else
				{
					User.Message(TextD.SanctuaryNG, User.Name, useObject, Target.Name, addObject);
				}
				break;
			case FunctionType.PhoenixRandom: // 不死鳥演出
				// Only a target at 0 HP or less, on a roll below 50 from Next(0, 99), revives with
				// half of MaxHp; for example, 45 gives 22.
				if (Target.Status.Hp <= 0 && GameMain.I.Random.Next(0, 99) < 50)
				{
					Target.Status.Hp = Target.Status.MaxHp * 50 / 100;
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.Sanctuary: // 避難中
				Target.Status.IsNoTargeting = true;
				break;
			case FunctionType.FlameDamage: // 炎
				User.Message(message, User.Name, useObject, Target.Name, addObject);
				Target.Damage(-param, User);
				isExecute = true;
				break;
			case FunctionType.WakeUp: // 睡眠解除
				// Both the sleep condition and the IsSleep flag are cleared.
				Target.Status.RecoveryCondition(ConditionType.Sleep);
				Target.Status.IsSleep = false;
				isExecute = inhibition = true;
				break;
			default:
				break;
			}

			// A message value of zero or below means no text.
			if (inhibition && (0 < (int)message))
			{
				User.Message(message, User.Name, useObject, Target.Name, addObject);
			}

			return isExecute;
		}

		/// <summary>
		/// 効果処理の確認
		/// </summary>
		public bool Check(Data.IFunction effect)
		{
			if (Target == null)
			{
				return false;
			}

			FuncData = effect;
			short param = FuncData.Param;
			// Only normal attacks can fail here; every other kind passes.
			bool retBool = true;

			switch (FuncData.Type)
			{
			case FunctionType.NormalAttack: // 通常攻撃
				// A normal attack hits when the roll is below 8750 of 0..9999, so 87.5% of the
				// time.
				retBool = (GameMain.I.Random.Next(0, 9999) < 8750);
				break;
			default:
				break;
			}

			return retBool;
		}

		/// <summary>
		/// 効果情報
		/// </summary>
		public Data.IFunction FuncData { get; protected set; }

		/// <summary>
		/// 使用者
		/// </summary>
		public CharacterBase User { get; protected set; }

		/// <summary>
		/// 受け手
		/// </summary>
		public CharacterBase Target { get; protected set; }

		/// <summary>
		/// The typed views return null when the character is of another type.
		/// </summary>
		private DungeonPlayerCharacter UserPlayer
		{
			get
			{
				return User as DungeonPlayerCharacter;
			}
		}

		private EnemyCharacter UserEnemy
		{
			get
			{
				return User as EnemyCharacter;
			}
		}

		private DungeonPlayerCharacter TargetPlayer
		{
			get
			{
				return Target as DungeonPlayerCharacter;
			}
		}

		private EnemyCharacter TargetEnemy
		{
			get
			{
				return Target as EnemyCharacter;
			}
		}

		/// <summary>
		/// 使用オブジェクトの名前
		/// </summary>
		public string ObjectName { get; protected set; }

		/// <summary>
		/// 効果付加オブジェクト
		/// </summary>
		public object Object { get; protected set; }
	}
}
