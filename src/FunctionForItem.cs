/*
 * Applies one effect from a user character to a single item: identification, strengthening and
 * coating of swords and shields, curse toggling, turning an item into food, and adding wand
 * charges. Execute looks up the effect's database entry and runs the case for its kind. It shows
 * that message at the end only when the case set inhibition; identification prints its own text
 * instead. Check accepts every effect.
 */
using JaldaVel.Data;

namespace JaldaVel
{
	/// <summary>
	/// アイテムが効果を及ぼす場合の情報
	/// </summary>
	public class FunctionForItem : IFunction
	{
		public FunctionForItem(CharacterBase user, string useObject, IItem target)
		{
			Initialize(user, useObject, target);
		}

		private void Initialize(CharacterBase user, string useObject, IItem target)
		{
			User = user;
			Target = target;
			ObjectName = useObject;
		}

		public bool Execute(Data.IFunction effect)
		{
			FuncData = effect;
			short param = FuncData.Param;
			FunctionData funcData = GameMain.I.Database.FunctionDB.GetData((int)FuncData.Type);

			bool inhibition = false;
			bool isExecute = false;
			string addObject = param.ToString();

			// 効果
			switch (FuncData.Type)
			{
			case FunctionType.FindOut: // 鑑定
				// addObject takes the catalog name before IdentifyItemName runs, and the last
				// message argument reads it again afterwards.
				addObject = Target.CatalogName;
				User.IdentifyItemName(Target);
				User.Message(funcData.Message, User.Name, ObjectName, addObject, Target.CatalogName);
				isExecute = true;
				break;
			case FunctionType.BuildupSword: // 剣強化
				if (TargetSword != null)
				{
					// 最大値より小さい場合
					if (TargetSword.Performance < TargetSword.ItemData.Limit)
					{
						// Only the starting performance is compared with the limit, so performance
						// 4, limit 5 and param 3 end at 7; a positive param also lifts a curse.
						TargetSword.Performance += param;

						// 呪いのかかった装備に強化の指輪は設定不可、仕様変更に伴い外す処理を追加
						if (Target.IsCursed && (0 < param))
						{
							Target.IsCursed = false;
						}

						isExecute = inhibition = true;
					}
				}

				break;
			case FunctionType.BuildupShield: // 盾強化
				if (TargetShield != null)
				{
					// 最大値より小さい場合
					if (TargetShield.Performance < TargetShield.ItemData.Limit)
					{
						TargetShield.Performance += param;
						// 呪いのかかった装備に強化の指輪は設定不可、仕様変更に伴い外す処理を追加
						if (Target.IsCursed && (0 < param))
						{
							TargetShield.IsCursed = false;
						}

						isExecute = inhibition = true;
					}
				}
				break;
			case FunctionType.LimitOverSword: // 剣超強化
				if (TargetSword != null)
				{
					if (TargetSword.Performance < 99)
					{
						// Over-limit strengthening is capped at 99: 97 plus 5 ends at 99.
						TargetSword.Performance += param;
						if (99 < TargetSword.Performance)
						{
							TargetSword.Performance = 99;
						}
						isExecute = inhibition = true;
					}
				}
				break;
			case FunctionType.LimitOverShield: // 盾超強化
				if (TargetShield != null)
				{
					if (TargetShield.Performance < 99)
					{
						TargetShield.Performance += param;
						if (99 < TargetShield.Performance)
						{
							TargetShield.Performance = 99;
						}
						isExecute = inhibition = true;
					}
				}

				break;
			case FunctionType.Coating: // コーティング
				if (TargetShield != null)
				{
					// Coating applies only to shields: a positive param coats and also lifts a
					// curse, while zero or a negative value removes the coating.
					TargetShield.IsCoating = (0 < param);

					// 呪いのかかった装備に強化の指輪は設定不可、仕様変更に伴い外す処理を追加
					if (Target.IsCursed && (0 < param))
					{
						TargetShield.IsCursed = false;
					}

					isExecute = inhibition = true;
				}
				break;
			case FunctionType.Untie: // 封印解除
				// 呪いが設定済みと異なる場合のみ設定
				if (Target.IsCursed != (0 < param))
				{
					// Here a positive param curses and zero or a negative value lifts the curse,
					// the reverse sign of the character version of Untie.
					Target.IsCursed = (0 < param);
					isExecute = inhibition = true;
				}
				break;
			case FunctionType.BreadChange: // コロッケパン変化
				// The target must be in the user's inventory; it is removed and replaced by a new
				// food item created with the value 1.
				for (int itemnum = 0; itemnum < User.Status.ItemNum; itemnum++)
				{
					if (Target == User.Status.GetItem(itemnum))
					{
						User.LoseItem(Target);
						User.Status.AddItem(ItemFactory.Create(ItemType.Food, 1));
						isExecute = inhibition = true;
					}
				}
				break;
			// Wand charges wrap within a byte: 250 charges plus param 10 end at 4.
			case FunctionType.StickIncrease: // ワンド残弾数増加

				// 対象がワンド
				if (TargetWand != null)
				{
					// Adds param to the charge count, and the byte cast
					// keeps only the low 8 bits.
					TargetWand.Quantity = (byte)(TargetWand.Quantity + param);
					isExecute = inhibition = true;
				}
				break;
			default:
				break;
			}

			// The final message names the item through its Name, and a message value of zero or
			// below means no text.
			if (inhibition && (0 < (int)funcData.Message))
			{
				User.Message(funcData.Message, User.Name, ObjectName, Target.Name, addObject);
			}

			return isExecute;
		}

		/// <summary>
		/// Every effect passes, so only Execute decides the outcome.
		/// </summary>
		public bool Check(Data.IFunction effect)
		{
			return true;
		}

		/// <summary>
		/// 効果
		/// </summary>
		private Data.IFunction FuncData { get; set; }

		/// <summary>
		/// 使用者
		/// </summary>
		private CharacterBase User { get; set; }

		/// <summary>
		/// 効果を受けるオブジェクト
		/// </summary>
		private IItem Target { get; set; }

		/// <summary>
		/// 使用する剣
		/// </summary>
		private ItemSword TargetSword
		{
			// The typed views return null when the target item is of another type.
			get
			{
				return Target as ItemSword;
			}
		}

		/// <summary>
		/// 使用する盾
		/// </summary>
		private ItemShield TargetShield
		{
			get
			{
				return Target as ItemShield;
			}
		}

		/// <summary>
		/// 使用する矢
		/// </summary>
		private ItemArrow TargetArrow
		{
			get
			{
				return Target as ItemArrow;
			}
		}

		/// <summary>
		/// 使用する指輪
		/// </summary>
		private ItemRing TargetRing
		{
			get
			{
				return Target as ItemRing;
			}
		}

		/// <summary>
		/// 使用するワンド
		/// </summary>
		private ItemWand TargetWand
		{
			get
			{
				return Target as ItemWand;
			}
		}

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

		/// <summary>
		/// 使用オブジェクトの名前
		/// </summary>
		private string ObjectName { get; set; }
	}
}
