namespace JaldaVel.Data
{	
	/// <summary>
	/// Trap kinds; Max counts the traps and is not a trap.
	/// </summary>
	public enum TrapID
	{
		Hole,		// ワナ_落し穴
		Rust,		// ワナ_武器破壊
		Sleep,		// ワナ_睡眠
		Poizon,		// ワナ_毒
		Warp,		// ワナ_ワープ
		Damage,		// ワナ_ダメージ
		PowerDown,	// ワナ_ちから吸収
		Barrier,	// ワナ_魔法反射
		
		Max,
	};

	/// <summary>
	/// Wand identifiers, in the order the wand data is indexed; Max counts the wands.
	/// </summary>
	public enum WandID
	{

		Wand_001,	// 攻撃力+５のワンド
		Wand_002,	// ターン-２０のワンド
		Wand_003,	// 障害物はぜんぶ破壊したぜ！のワンド
		Wand_004,	// 事象の地平のワンド
		Wand_005,	// 周囲のゴミ一斉クリーニングのワンド
		Wand_006,	// かわる・んです！のワンド
		Wand_007,	// デビルのワンド
		Wand_008,	// 神速のワンド
		Wand_009,	// 空間のワンド
		Wand_010,	// ☆ル　ビ　デ　ン　さ　え　い　れ　ば☆のワンド
		Wand_011,	// こっちむいて１のワンド

		Max,

	}

	/// <summary>
	/// Weapon identifiers, Weapon_001 to Weapon_018; Max is 18 and serves as the count.
	/// </summary>
	public enum WeaponID
	{

		Weapon_001,	// 無名の剣
		Weapon_002,	// アーク×1000
		Weapon_003,	// High-Frex
		Weapon_004,	// 激・穿光角
		Weapon_005,	// スパイラルランス
		Weapon_006,	// エアガイツ
		Weapon_007,	// オ・デ・マ
		Weapon_008,	// 大海の杖
		Weapon_009,	// 古矢
		Weapon_010,	// パイソン・ムチ
		Weapon_011,	// エクスカビウム
		Weapon_012,	// クリミセテスの牙
		Weapon_013,	// 地底の顎
		Weapon_014,	// 鎖鎌
		Weapon_015,	// ハーリカラス
		Weapon_016,	// ガブリエール
		Weapon_017,	// 銀剣ティルング
		Weapon_018,	// 天舞鎌
		Max,

	}
	
}
