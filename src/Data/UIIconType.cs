/*
 * Maps 29 icon slots to pairs of an IconSymbolCut value and a character, so one slot index yields
 * both.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel.Data
{
	/// <summary>データ：アイコンタイプ</summary>
	public struct UIIconType
	{
		/// <summary>
		/// A symbol cut may serve more than one slot.
		/// </summary>
		public IconSymbolCut	Icon{ get; set; }
		/// <summary>
		/// Each entry in sData has its own character, and no two entries share one.
		/// </summary>
		public char				IconCharacter{ get; set; }

		/// <summary>配列データ定義</summary>
		public static readonly UIIconType[] sData = new UIIconType[29]{
			new UIIconType(){ Icon = IconSymbolCut.IconSword	,	IconCharacter = 'ڀ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconShield	,	IconCharacter = 'ځ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconArrow	,	IconCharacter = 'ڂ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconRIng		,	IconCharacter = 'ڃ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconWand		,	IconCharacter = 'ڄ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconScroll	,	IconCharacter = 'څ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconDrug		,	IconCharacter = 'چ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconFood		,	IconCharacter = 'ڇ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconFood		,	IconCharacter = 'ڈ'	},
			new UIIconType(){ Icon = IconSymbolCut.Gold			,	IconCharacter = 'ډ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconHand		,	IconCharacter = 'ڐ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconKnife	,	IconCharacter = 'ڑ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconBowl		,	IconCharacter = 'ڒ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconBlender	,	IconCharacter = 'ړ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconCrock	,	IconCharacter = 'ڔ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconPan		,	IconCharacter = 'ڕ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconFryer	,	IconCharacter = 'ږ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconFlavor	,	IconCharacter = 'ڗ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconVegetable,	IconCharacter = 'ژ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconFruit	,	IconCharacter = 'ڙ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconMushrooms,	IconCharacter = 'ښ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconCereal	,	IconCharacter = 'ڛ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconDairy	,	IconCharacter = 'ڜ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconMeet		,	IconCharacter = 'ڝ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconFish		,	IconCharacter = 'ڞ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconDairy	,	IconCharacter = 'ڟ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconCrown	,	IconCharacter = 'ڠ'	},
			new UIIconType(){ Icon = IconSymbolCut.IconGem		,	IconCharacter = 'ڡ'	},
			new UIIconType(){ Icon = IconSymbolCut.Question		,	IconCharacter = 'ڢ'	}
		};
	}

}
