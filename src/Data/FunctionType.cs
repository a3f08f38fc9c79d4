namespace JaldaVel.Data
{
	/// <summary>
	/// 機能の種類
	/// </summary>
	public enum FunctionType
	{
		/// <summary>
		/// None is zero, the default for an unset function. Values are positional, so insert new
		/// kinds only before Max to keep existing data IDs.
		/// </summary>
		None,                        // なし
		NormalAttack,                // 通常攻撃
		MissAttack,                  // ミスなし
		AccurateAttack,              // 百発百中
		PoisonDamage,				 // 毒ダメージ
		HpUp,                        // HP回復
		HpDown,                      // HP減少
		/// <summary>
		/// This increase and the matching strength entry apply only when the character is full, per
		/// their names.
		/// </summary>
		HpMaxUpIfFull,               // 最大HPアップ満腹時のみ
		HpMaxDown,                   // 最大HPダウン
		StrengthRecovery,            // 腕力回復
		StrengthDown,                // 腕力減少
		StrengthMaxUp,               // 腕力限界アップ
		StrengthMaxDown,             // 腕力限界ダウン
		StrengthMaxUpIfFull,         // 腕力限界アップ満腹時のみ
		HungerUp,                    // 満腹度増加
		/// <summary>
		/// LevelUp and LevelDown are separate kinds, so Param can stay a plain amount.
		/// </summary>
		LevelUp,                     // LV増減
		LevelDown,                   // LV増減
		BadCondition,                // 悪い状態
		FoodPoison,                  // 食中毒
		GoodCondition,               // よい状態
		FindOut,                     // 診断
		BuildupSword,                // 錆付き強化武器
		BuildupShield,               // 錆付き強化盾
		LimitOverSword,              // 限界突破武器
		LimitOverShield,             // 限界突破盾
		Coating,                     // 錆付き防御コーティング
		Untie,                       // 解放
		MapGrasp,					 // マップ把握
		EnemyGrasp,					 // 敵把握
		ItemGrasp,					 // アイテム把握
		SafeReturn,					 // 帰還石
		/// <summary>
		/// The item changes into bread types and finally disappears.
		/// </summary>
		BreadChange,                 // パン類に変化→最終的には消滅
		StickIncrease,               // 杖残量増加
		ShieldRustDefense,           // 錆防御(盾)
		ShieldConditionBlock,        // 悪い状態防止
		ShieldFunctionBlock,         // 機能停止防止
		HungerRate,					 // お腹の減りが変わります
		AddStrength,                 // 追加腕力
		SeeingThrough,               // 透視
		NoiseRING,                   // 耳栓
		RingConditionBlock,          // 悪い状態防止
		RingFunctionBlock,           // 機能停止防止
		CookingConditionBlock,       // 悪い状態防止
		CookingFunctionBlock,        // 機能停止防止
		VisibleGhost,                // 姿なき者
		Atiptoe,                     // 抜き足排水
		RingRustDefense,             // 錆防御(リング)
		RecoveryUP,                  // 回復限界突破
		CertainHit,                  // 振りむいたらダイボ
		Unavoidable,                 // 連続ダイスボム
		Rust,						 // 錆付かせ
		StealIMoney,				 // 所持金盗み
		StealItem,					 // アイテム盗み
		/// <summary>
		/// Members from here on are labelled by item name rather than by effect.
		/// </summary>
		FamilyKiller,                // ひみつ兵器
		Insurance,					 // 火災保険
		FixDamage,                   // ダイスボーイ
		RateDamage,					 // 驚きオイル
		FlameDamage,                 // フリークオイル
		FamilyDamage,                // 邪悪な光
		Warp,                        // 立つ鳥跡を濁さず
		EnemyChange,                 // パッチ浴
		EnemySplit,                  // 減るもんじゃない
		FallFloor,					 // 縁の下の力持ち
		CreateSanctuary,             // 守護者召喚
		PhoenixRandom,               // 転職リセットオイル
		Sanctuary,                   // 古代の聖約
		FunctionHalf,				 // ハーフリング
		WakeUp,						 // モーニングコーヒー
		HungerDamage,				 // 捨て身の段取り

		/// <summary>
		/// Max equals the number of function kinds, 69.
		/// </summary>
		Max,
	}
}
