/*
 * Applies an equipment effect to an attack in progress by reading and rewriting the shared
 * AttackInformation, so later steps see the changed attack. Execute looks up the effect's database
 * entry and returns false once an earlier effect has marked the attack invalid. Otherwise,
 * depending on the effect kind, it may cancel the attack, turn a normal attack into an accurate
 * one, or scale the attack's power. Check repeats only the hit-guarantee upgrades, without
 * messages. An instance stays bound to one item, owner and attack, while each call replaces the
 * stored effect.
 */
using JaldaVel.Data;

namespace JaldaVel
{
	/// <summary>
	/// 装備が攻撃に及ぼす場合の情報
	/// </summary>
	public class FunctionForAttack : IFunction
	{
		public FunctionForAttack(IItem item, CharacterBase owner, AttackInformation target)
		{
			Initialize(item, owner, target);
		}

		private void Initialize(IItem item, CharacterBase owner, AttackInformation target)
		{
			Item = item;
			Owner = owner;
			Target = target;
		}

		/// <summary>
		/// Returns true when this effect changed or cancelled the attack.
		/// </summary>
		public bool Execute(Data.IFunction effect)
		{
			FuncData = effect;
			short param = FuncData.Param;
			FunctionData funcData = GameMain.I.Database.FunctionDB.GetData((int)FuncData.Type);

			// An invalid attack was already cancelled by another effect, so nothing more is
			// applied or reported.
			if (!Target.IsValid)
			{
				return false;
			}

			bool inhibition = false;
			bool isExecute = false;
			TextD message = funcData.Message;
			string addObject = param.ToString();

			// 追加効果
			switch (FuncData.Type)
			{
			// Cancelling sets IsValid false, which makes every later Execute on the same attack
			// return false at its first check; inhibition asks for the database message at the
			// end.
			case FunctionType.ShieldRustDefense:
				if (Target.Function.Type == FunctionType.Rust)
				{
					Target.IsValid = false;
					isExecute = inhibition = true;
				}

				break;
			case FunctionType.ShieldConditionBlock:
			case FunctionType.RingConditionBlock:
			case FunctionType.CookingConditionBlock:
				// Condition blocks cancel only the exact condition: a block with param 3 stops a
				// bad-condition or food-poison attack whose param is 3 and lets any other value
				// through.
				if (Target.Function.Type == FunctionType.BadCondition || Target.Function.Type == FunctionType.FoodPoison)
				{
					// 追加効果と攻撃のパラメータ値が等しい場合
					if (Target.Function.Param == param)
					{
						Target.IsValid = false;
						isExecute = inhibition = true;
					}
				}

				break;
			case FunctionType.ShieldFunctionBlock:
			case FunctionType.RingFunctionBlock:
			case FunctionType.CookingFunctionBlock:
				// Here param names the effect kind to stop, compared after casting it to
				// FunctionType.
				if (Target.Function.Type == (FunctionType)param)
				{
					Target.IsValid = false;
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.RingRustDefense: // 錆びの指輪(錆防止＋所有装備情報)
				if (Target.Function.Type == FunctionType.Rust)
				{
					Target.IsValid = false;
					isExecute = inhibition = true;

					// The rust attack's param picks the piece, 0 for sword and 1 for shield, and
					// the defender's matching equipment name replaces the number in the message;
					// with no defender or no such piece the text stays the param.
					if (Target.Function.Param == 0)
					{
						if (Target.Target != null)
						{
							if (Target.Target.Status.Sword != null)
							{
								addObject = Target.Target.Status.Sword.CatalogName;
							}
						}
					}
					else if (Target.Function.Param == 1)
					{
						if (Target.Target != null)
						{
							if (Target.Target.Status.Shield != null)
							{
								addObject = Target.Target.Status.Shield.CatalogName;
							}
						}
					}
				}
				break;
			case FunctionType.CertainHit: // 必中
				if (Target.Function.Type == FunctionType.NormalAttack)
				{
					// Only the attacker's own item turns a normal attack into an accurate one.
					if (Owner == Target.Attacker)
					{
						Target.Function.Type = FunctionType.AccurateAttack;
						isExecute = inhibition = true;
					}
				}

				break;
			case FunctionType.Unavoidable: // 避弾(襲撃者が敵で、ターゲット＝プレイヤの場合のみ避弾）
				if (Target.Function.Type == FunctionType.NormalAttack)
				{
					// Here the owner must be the defender, the opposite side from CertainHit.
					if (Owner == Target.Target)
					{
						Target.Function.Type = FunctionType.AccurateAttack;
						isExecute = inhibition = true;
					}
				}

				break;
			case FunctionType.FamilyKiller: // 仇敵：攻撃者が防御者の仇敵か普遍敵である時、効果を2倍にする
				// As defender, the owner halves a normal attack from an enemy whose family matches
				// param; as attacker, the owner doubles a normal attack against such an enemy.
				// With integer math, a power of 7 becomes 3 or 14.
				if (Owner == Target.Target)
				{
					if (Target.Function.Type == FunctionType.NormalAttack)
					{
						if (Target.Attacker is EnemyCharacter && param == (int)(Target.Attacker as EnemyCharacter).Status.FamilyType)
						{
							Target.Function.Param /= 2;
							inhibition = isExecute = true;
						}
					}
				}
				else if (Owner == Target.Attacker)
				{
					if (Target.Function.Type == FunctionType.NormalAttack)
					{
						if (Target.Target is EnemyCharacter && param == (int)(Target.Target as EnemyCharacter).Status.FamilyType)
						{
							Target.Function.Param *= 2;
							inhibition = isExecute = true;
						}
					}
				}
				break;
			case FunctionType.FunctionHalf: // 威力半減：指定された種類の攻撃時、効果を半減する
				// Halving truncates, so an attack of 5 becomes 2 and one of 1 becomes 0.
				if ((int)Target.Function.Type == param)
				{
					Target.Function.Param /= 2;
					isExecute = inhibition = true;
				}
				break;
			// These kinds have no attack-time behaviour and return false here.
			case FunctionType.HungerRate: // 満腹度低下速度アップ
				break;
			case FunctionType.AddStrength: // パワーアップ
				break;
			case FunctionType.SeeingThrough: // 見通し
				break;
			case FunctionType.NoiseRING: // 忍び足の指輪はずし
				break;
			case FunctionType.VisibleGhost: // 封じられた千里眼
				break;
			case FunctionType.Atiptoe: // 忍び足の指輪
				break;
			case FunctionType.RecoveryUP: // メダルやサークレット
				break;
			case FunctionType.Rust: // 錆びの杖：錆びつかせる（剣か盾か指定）
				break;
			case FunctionType.StealIMoney: // 金奪うアイテム
				break;
			case FunctionType.StealItem: // アイテム奪うアイテム
				break;
			default:
				break;
			}

			// Check-only passes may change the attack but stay silent, and a message value of zero
			// or below means no text is shown.
			if (!Target.IsCheckOnly)
			{
				if (inhibition && (0 < (int)message))
				{
					// The message goes through the defender, with an empty item name when no item
					// is attached.
					Target.Target.Message(funcData.Message, Owner.Name, Item != null ? Item.Name : "", Target.Name, addObject);
				}
			}

			return isExecute;
		}

		/// <summary>
		/// Mirrors the two hit-guarantee cases of Execute without messages; it returns false only
		/// when no attack is bound, and true otherwise.
		/// </summary>
		public bool Check(Data.IFunction effect)
		{
			if (Target == null)
			{
				return false;
			}

			FuncData = effect;
			short param = FuncData.Param;

			bool retBool = true;

			switch (FuncData.Type)
			{
			case FunctionType.CertainHit: // 必中
				if (Target.Function.Type == FunctionType.NormalAttack)
				{
					if (Owner == Target.Attacker)
					{
						Target.Function.Type = FunctionType.AccurateAttack;
					}
				}

				break;
			case FunctionType.Unavoidable: // 避弾(襲撃者が敵で、ターゲット＝プレイヤの場合のみ避弾）
				if (Target.Function.Type == FunctionType.NormalAttack)
				{
					if (Owner == Target.Target)
					{
						Target.Function.Type = FunctionType.AccurateAttack;
						retBool = true;
					}
				}

				break;
			default:
				break;
			}

			return retBool;
		}

		/// <summary>
		/// 効果
		/// </summary>
		private Data.IFunction FuncData { get; set; }

		/// <summary>
		/// 効果を付加するオブジェクト
		/// </summary>
		private IItem Item { get; set; }

		/// <summary>
		/// 効果付加オブジェクトの所有者
		/// </summary>
		private CharacterBase Owner { get; set; }

		/// <summary>
		/// 攻撃情報
		/// </summary>
		private AttackInformation Target { get; set; }

		/// <summary>
		/// 使用する剣
		/// </summary>
		private ItemSword ItemSword
		{
			// Each typed view returns null when the item is of another type or absent.
			get
			{
				return Item as ItemSword;
			}
		}

		/// <summary>
		/// 使用する盾
		/// </summary>
		private ItemShield ItemShield
		{
			get
			{
				return Item as ItemShield;
			}
		}

		/// <summary>
		/// 使用する矢
		/// </summary>
		private ItemArrow ItemArrow
		{
			get
			{
				return Item as ItemArrow;
			}
		}

		/// <summary>
		/// 使用する指輪
		/// </summary>
		private ItemRing ItemRing
		{
			get
			{
				return Item as ItemRing;
			}
		}

		/// <summary>
		/// 使用するワンド
		/// </summary>
		private ItemWand ItemWand
		{
			get
			{
				return Item as ItemWand;
			}
		}
	}
}
