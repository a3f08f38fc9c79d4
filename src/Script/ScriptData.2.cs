/*
 * Defines the vocabulary of the event script language: commands, operators, token categories,
 * named constants, system labels and function names, plus fixed limits for parameters, event
 * flags, message lines and branches.
 */
using System;
using JaldaVel.Data;

namespace JaldaVel.Script
{
	public enum Command
	{
		If,
		Label,
		Goto,
		Stack,
		Pop,
		SystemLabel,
		/// <summary>
		/// Max equals six, the count of commands above it.
		/// </summary>
		Max,
	}
	public enum Operator
	{
		And,
		Or,
		Equal,
		LEqual,
		GEqual,
		NotEqual,
		Less,
		Greater,
		Assign,
		Add,
		Sub,
		Mul,
		Div,
		ParamStart,
		ParamEnd,
		Delimiter,
		/// <summary>
		/// ParamStart, ParamEnd and Delimiter share one numbering with the logical, comparison and
		/// arithmetic operators, so Max is 16.
		/// </summary>
		Max,
	}
	public enum Semantics
	{
		None,			// スペース、タブ、改行
		System,			// ブロック終端記号

		Func,			// 命令セット
		Check,			// ラベルジャンプの判定
		Constant,		// 定数
		Flag,			// 記録
		Label,			// ジャンプ先定義
		Number,			// 数値
		String,			// 文字列
		SystemLabel,	// 強制呼び出し用
		Name,			// ユーザー設定用識別子

		Max,
	}
	public enum Constant
	{
		Init,
		View,
		Pos,
		All,

		Set,
		Move,
		Add,
		Sub,
		Del,
		Get,
		Num,

		End,

		Dungeon,
		Town,

		Attach,
		FadeOut,
		FadeIn,

		Chara,
		Player,
		Enemy,
		Npc,
		Object,
		Image,
		Trap,

		True,
		False,

		Bgm,
		Se,
		Jingle,
		Play,
		Stop,
		FadeStop,

		Load,
		Target,

		Map,
		Coord,
		Direction,
		Up,		//Direction的な何か
		Down,
		Right,
		Left,
		Forward,
		Backward,

		High,
		Default,
		Slow,

		Time,
		Message,
		Start,
		Window,
		Close,

		Blink,
		Effect,

		Shake,
		
		Shop,
		Buy,
		Sell,
		Save,

		Random,

		Level,
		Satiety,
		Attacker,

		BattlePanel,

		Warehouse,
		Cook,
		Eat,
		Result,

		Staffroll,

		WarehouseItemAdd,	// 倉庫にアイテムを追加する。調合確認用
	
		Unlock,

		Costume,
		IllustTouch,
		
		Score,

		/// <summary>
		/// No member sets an explicit value, so Max equals the number of constants above it.
		/// </summary>
		Max

	};
	public enum SystemLabel
	{
		EVENT_CHECK,				// 調べる「は」
		EVENT_MAIN,					// 調べる「に」

		Max,
	};
	public enum Function
	{
		csl,
		wit,		
		dsp,
		snd,
		msg,
		obj,		
		itm,		
		jmp,
		map,
		eft,		
		scp,
		sel,
		rur,
		chara,
		twn,
		txt,
		dungeon,

		/// <summary>
		/// Max equals 17, the count of function names.
		/// </summary>
		Max,
	}
	public struct Def
	{
		public const int ParameterMax = 15;					//イベント実行引数の数		
		public const int EventFragMax = 406;				//イベントフラグ数
		public const int MessageLineNum = 3;				//改行用メッセージの最大行数
		public const int BranchMax = 3;
	}

}
