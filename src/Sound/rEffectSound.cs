/*
 * Holds the sound-effect IDs used during play. EffectSound.sData lists 45 SeID values by index,
 * and Def gives named IDs for common menu actions. Several Def names map to the same SeID: Decide
 * and Open share se20, Cancel and Close share se22, and Cursor, Page and Count share se18.
 */
using Alvanix.rLib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using JaldaVel.Data;

namespace JaldaVel.Sound
{
	/// <summary>ゲーム時再生効果音</summary>
	public struct EffectSound
	{
		/// <summary>
		/// Each entry carries only this ID.
		/// </summary>
		public SeID	ID	{ get; set; }		/// <summary>効果音ID</summary>

		/// <summary>配列データ定義</summary>
		public static readonly EffectSound[] sData = new EffectSound[45]{
			new EffectSound(){ ID	= SeID.se01 },	//0
			new EffectSound(){ ID	= SeID.se02 },	//1
			new EffectSound(){ ID	= SeID.se03 },	//2
			new EffectSound(){ ID	= SeID.se04 },	//3
			new EffectSound(){ ID	= SeID.se05 },	//4
			new EffectSound(){ ID	= SeID.se06a },	//5
			new EffectSound(){ ID	= SeID.se06b },	//6
			new EffectSound(){ ID	= SeID.se07 },	//7
			new EffectSound(){ ID	= SeID.se08a },	//8
			new EffectSound(){ ID	= SeID.se08b },	//9
			new EffectSound(){ ID	= SeID.se09 },	//10
			new EffectSound(){ ID	= SeID.se10a },	//11
			new EffectSound(){ ID	= SeID.se10b },	//12
			new EffectSound(){ ID	= SeID.se11 },	//13
			new EffectSound(){ ID	= SeID.se12a },	//14
			new EffectSound(){ ID	= SeID.se12b },	//15
			new EffectSound(){ ID	= SeID.se13 },	//16
			new EffectSound(){ ID	= SeID.se14 },	//17
			new EffectSound(){ ID	= SeID.se15 },	//18
			new EffectSound(){ ID	= SeID.se16 },	//19
			new EffectSound(){ ID	= SeID.se17 },	//20
			new EffectSound(){ ID	= SeID.se18 },	//21
			new EffectSound(){ ID	= SeID.se19 },	//22
			new EffectSound(){ ID	= SeID.se20 },	//23
			new EffectSound(){ ID	= SeID.se21 },	//24
			new EffectSound(){ ID	= SeID.se22 },	//25
			new EffectSound(){ ID	= SeID.se23 },	//26
			new EffectSound(){ ID	= SeID.se24 },	//27
			new EffectSound(){ ID	= SeID.se25 },	//28
			new EffectSound(){ ID	= SeID.se26 },	//29
			new EffectSound(){ ID	= SeID.se27 },	//30
			new EffectSound(){ ID	= SeID.se28 },	//31
			new EffectSound(){ ID	= SeID.se29 },	//32
			new EffectSound(){ ID	= SeID.se30 },	//33
			new EffectSound(){ ID	= SeID.se31 },	//34
			new EffectSound(){ ID	= SeID.se32 },	//35
			new EffectSound(){ ID	= SeID.se33 },	//36
			new EffectSound(){ ID	= SeID.se34 },	//37
			new EffectSound(){ ID	= SeID.se35 },	//38
			new EffectSound(){ ID	= SeID.se36 },	//39
			new EffectSound(){ ID	= SeID.se37 },	//40
			new EffectSound(){ ID	= SeID.se38 },	//41
			new EffectSound(){ ID	= SeID.se39 },	//42
			new EffectSound(){ ID	= SeID.se40 },	//43
			new EffectSound(){ ID	= SeID.se41 },	//44
		};
	}


	/// <summary>
	/// Def has only static readonly fields, so it is read through the type name and is never
	/// instantiated in the shown code.
	/// </summary>
	public struct Def
	{
		/// <summary>
		/// Def names SeID values directly rather than going through sData; se20, for instance, sits
		/// at index 23 there.
		/// </summary>
		public static readonly SeID Decide		= SeID.se20;
		public static readonly SeID Cancel		= SeID.se22;
		public static readonly SeID Buzzer		= SeID.se21;
		/// <summary>
		/// Cursor, Page and Count are separate fields that happen to share se18, so changing one
		/// leaves the other two unchanged.
		/// </summary>
		public static readonly SeID Cursor		= SeID.se18;
		public static readonly SeID Page		= SeID.se18;
		public static readonly SeID Count		= SeID.se18;
		public static readonly SeID Open		= SeID.se20;
		public static readonly SeID Close		= SeID.se22;
	}

}
