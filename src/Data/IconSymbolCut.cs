namespace JaldaVel.Data
{
	/// <summary>
	/// アイコンカットの並び順
	/// </summary>
	public enum IconSymbolCut
	{
		/// <summary>
		/// Each value is a cut position in the icon sheet, starting at zero. The order must match
		/// the sheet.
		/// </summary>
		Sword,					//剣			食材
		Shield,					//盾			食材
		Ring,					//リング		食材
		Wand,					//杖			食材
		Scroll,					//巻物			食材
		Drug,					//薬			食材
		Food,					//食事			食材
		Crown,					//冠			食材
		Arrow,					//矢			食材
		ArrowSide,				//横矢			食材
		ArrowSlant,				//斜矢			食材
		Gold,					//金			食材

		/// <summary>
		/// This entry is kept even though it is unimplemented, because removing it would shift
		/// every later cut.
		/// </summary>
		GreenSword,				//緑剣（未実装）食材

		Flavor,					//調味料		食材
		Vegetable,				//野菜			食材
		Fruit,					//果物			食材
		Mushrooms,				//きのこ		食材
		Cereal,					//穀物			食材
		Dairy,					//乳製品		食材
		Meet,					//肉			食材
		Seafood,				//海の幸		食材
		Stair,					//階段

		/// <summary>
		/// The dish cuts run as one block from Dish1 to Dish17.
		/// </summary>
		Dish1,					//盛り合わせ	食事
		Dish2,					//サンド盛		食事
		Dish3,					//揚げ＆煮		食事
		Dish4,					//缶詰盛		食事
		Dish5,					//皿大盛		食事
		Dish6,					//粉物皿盛		食事
		Dish7,					//皿揚盛		食事
		Dish8,					//皿キノコ		食事
		Dish9,					//皿穀物		食事
		Dish10,					//皿素揚		食事
		Dish11,					//野菜皿		食事
		Dish12,					//皿卵			食事
		Dish13,					//揚げ＆乳		食事
		Dish14,					//皿盛			食事
		Dish15,					//カレー皿		食事
		Dish16,					//皿小揚		食事
		Dish17,					//皿小揚		食事

		/// <summary>
		/// The tool and category icon cuts follow the dishes.
		/// </summary>
		IconDrug,				//薬道具		矢印
		IconScroll,				//巻物道具		矢印
		IconHand,				//料理する		矢印
		IconKnife,				//ナイフ		矢印
		IconBowl,				//ボウル		矢印
		IconCrock,				//茹でる		矢印
		IconPan,				//焼く			矢印
		IconBlender,			//ブレンダー	矢印
		IconOven,				//オーブン		矢印
		IconFryer,				//フライヤー	矢印
		IconFlavor,				//調味料		矢印
		IconVegetable,			//野菜			矢印
		IconFruit,				//果物			矢印
		IconMushrooms,			//きのこ		矢印
		IconCereal,				//穀物			矢印
		IconDairy,				//乳製品		矢印
		IconMeet,				//肉			矢印
		IconSword,				//剣			その他
		IconWand,				//杖			その他
		IconShield,				//盾			その他
		IconRIng,				//リング		その他
		IconCrown,				//王冠			その他
		IconFood,				//皿			その他
		IconArrow,				//矢			その他
		IconGem,                //宝石          その他
        IconFish,               //おさかな		食材その他

		/// <summary>
		/// Placeholder cut for unknown icons.
		/// </summary>
		Question,				//???			未実装

		// 地形チェック用
		Hole1,					// 小落とし穴
		Hole2,					// 中落とし穴
		Hole3,					// 大落とし穴
		Hole4,					// 緩い落とし穴

		Rust,					// 錆び地（経験値減少）
		Sleep,					// 眠り地（ＨＰ減少）
		Trip,					// 転倒地（けつまずき頻発）
		Poizon,					// 毒地（通ってダメージ）
		Warp,					// 瞬間移動装置地（通ると消滅）
		Damage,					// ダメージ地（立ってる間ダメージ）
		Alarm1,					// アラーム地（その場で増援発生）
		Alarm2,					// アラーム地２
		Barrier1,				// バリア地（街に帰還させない）
		Barrier2,				// バリア地２
		Barrier3,				// バリア地３
		Barrier4,				// バリア地４

		PoizonGus1,				// 毒ガス噴出１
		PoizonGus2,				// 毒ガス噴出２
		PoizonGus3,				// 毒ガス噴出３
		PoizonGus4,				// 毒ガス噴出４
		PoizonGus5,				// 毒ガス噴出５

		SleepGus1,				// 催眠ガス噴出１
		SleepGus2,				// 催眠ガス噴出２
		SleepGus3,				// 催眠ガス噴出３
		SleepGus4,				// 催眠ガス噴出４
		SleepGus5,				// 催眠ガス噴出５

		TripGus1,				// 転倒ガス噴出１
		TripGus2,				// 転倒ガス噴出２
		TripGus3,				// 転倒ガス噴出３
		TripGus4,				// 転倒ガス噴出４
		TripGus5,				// 転倒ガス噴出５

		RustGus1,				// 錆ガス噴出１
		RustGus2,				// 錆ガス噴出２
		RustGus3,				// 錆ガス噴出３
		RustGus4,				// 錆ガス噴出４
		RustGus5,				// 錆ガス噴出５

		/// <summary>
		/// The shadow cut comes last before Max.
		/// </summary>
		Shadow,					//影

		Max,
	}
}
