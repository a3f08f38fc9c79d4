namespace JaldaVel.Data
{
	/// <summary>
	/// 敵の種類を示すID
	/// </summary>
	public enum EnemyID
	{
		/// <summary>
		/// Values count from zero, Slime is 0. Max is 36, the enemy count. Reordering changes every
		/// stored ID after the change.
		/// </summary>
		Slime,						//スライム
		Rat,						//ねずみ
		Bird,						//ピヨピヨ
		Boa,						//ボウボウ
		Goblin,						//ゴブゴブ
		Fungus,						//キノピー
		CaveBat,					//ケムケム
		Merman,						//リンリン
		Dryad,						//ドリドリ
		Zombi,						//ゾンビンビン
		ThiefRat,                   //ねずみ泥棒
		HellHound,                  //ヘルハウンド
		Club,						//こんぼう
		Rafflesiales,				//ラフレシアス系
		Sylph,						//シルフ系
		Bison,						//バイソンバンS
		MadPlant,					//まどはち
		Troll,						//トロル
		Skeleton,					//スケルトン
		Ghost,						//ゴースト
		Mimic,						//タカラバコ
		KingFungus,					//キングポプルス系
		Succubus,					//サキュバス
		Vampire,					//ヴァンパイア
		Daemon,						//ディーモン
		LandWorm,					//ランドワーム
		Drake,						//ゲガル系
		IronClub,					//メテオバスター
		Bloｂ,						//ブロブ
		Wight,						//ワイト系
		Dullahan,					//デュラハン
		VampireLoｒd,				//ヴァンパイアロード
		Element,					//エレメント系
		AbyssWorm,					//アビスワーム
		RedDragon,					//レッド３
		Lilith,						//リリス

		Max,
	}
}
