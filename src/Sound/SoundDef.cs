namespace JaldaVel.Sound
{
	/// <summary>
	/// Music tracks, listed in the order the track list is indexed.
	/// </summary>
	public enum BgmID
	{
		bgm_main,
		bgm_town,
		bgm_dun1,
		bgm_dun2,
		bgm_dun3,
		bgm_dun4,
		bgm_battle,
		bgm_event,
		bgm_Peddler,
		bgm_roll,
		Max,
	}
	
	/// <summary>
	/// Sound effect identifiers with a/b variants in slot order; inserting one shifts every later
	/// effect.
	/// </summary>
	public enum SeID
	{
		se01, // カーソル
		se02, // 防具装備
		se03, // アイテム袋
		se04, // 扉（小）
		se05, // 扉（大）
		se06a, // 階段(下り)
		se06b, // 階段(下り)
		se07, // 回復
		se08a, // セーブポイント
		se08b, // セーブ完了
		se09, // バリア復活
		se10a, // 足音ゆっくり
		se10b, // 足音だっ
		se11, // スタート
		se12a, // ゲームオーバー
		se12b, // 死体
		se13, // 視界テープ
		se14, // ちから10だー
		se15, // 野太い男のクリーンヒット
		se16, // バットノーヒット
		se17, // 体力ヤバス
		se18, // パワーダウン
		se19, // ちからケチる
		se20, // 画面上から落ちてくる
		se21, // ドッカーンぼわんぼわん
		se22, // キラーン
		se23, // ちびる
		se24, // ドッカーンぼわん
		se25, // ルビゼン
		se26, // 炎のエフェクト
		se27, // 泣き声回復ダメージよわよわ
		se28, // 同士討ち
		se29, // ばっさー・どわー
		se30, // Anxを使う
		se31, // レベルアップb
		se32, // 変わるんです
		se33, // 斬り返し
		se34, // ダクリの囁きSE
		se35, // キシシB
		se36, // ジャーン（間違い
		se37, // たじたじB
		se38, // ちゃらーーんalter
		se39, // ボスゲート
		se40, // 銅羅のような音
		se41, // キックオフ
		se42, // Aね…
		se43, // 規定数オーバーに対して回復
		se44, // 編集SE
		se45, // 修正SE
		se46, // ズバッ
		se47, // ビシーーーッ

		Max,
	}
}
