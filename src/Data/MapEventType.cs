using System;

namespace JaldaVel.Data
{
	//<summary>
	//マップ上のイベントの種類
	//</summary>
	public enum MapEventType
	{
		/// <summary>
		/// Food is zero, the default event type.
		/// </summary>
		Food,			//食材発見
		NPC,			//人
		Shop,			//おみせ
		Cooking,		//料理
		MenuRegister,	//冒険の装備
		BBS,
		Object,			//オブジェ
		Treasure,		//宝箱
		Event,			//イベント
		Map,			//マップコマンド
		BattleBG,		//バトル背景
		Encount,		//出現条件
		FootEvent,
		FrontEvent,
		RandomFood,		//ランダム食材一体発見
		RandomNum,		//ランダム不思議数字オブジェ一体
		Fishing,		//エリア釣り

		/// <summary>
		/// The terrain and control events follow.
		/// </summary>
		Effect,			//マップエフェクト
		Exit,			//出口
		Entrance,		//始まり
		PlayerSet,		//プレイヤー固定位置の場合（横長マップ対応）

		Max,
	}
}
