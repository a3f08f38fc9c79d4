/*
 * Reads character records from a binary buffer and holds a fixed table of field animation sets.
 * CreateDB steps through the buffer with one converter, so the byte layout must match its read
 * order exactly. It skips a leading Int32 header, reads a record count, then reads three Int32
 * values per record. The static FieldCharaAnime table is built once when the type is first used
 * and is shared by every caller.
 */
using System;
using Alvanix;
using Alvanix.rLib;

namespace JaldaVel.Data
{
	/// <summary>
	/// キャラクターDB
	/// </summary>
	public struct Character
	{
		public const float MoveSpeedHigh = 0.125f;		//0.125
		public const float MoveSpeedDefault = 0.25f;	//0.25
		public const float MoveSpeedSlow = 0.5f;		//0.5

		public ResourceID Texture
		{
			get;
			set;
		}

		public FieldAnimeID FieldAnime
		{
			get;
			set;
		}

		public BattleAnimeID BattleAnime
		{
			get;
			set;
		}

		public static Character[] CreateDB(rDataBuffer data)
		{
			// Each ToInt32 call advances the converter by four bytes. For example, a count of 2
			// consumes 4 + 4 + 2 × 12 = 32 bytes in total.
			rBytesConverter conv = new rBytesConverter(data);

			// 先頭には実行者やフラグが入ってる想定
			conv.Seek(sizeof(Int32));

			// 数
			Int32 num = conv.ToInt32();

			// データ生成
			Character[] result = new Character[num];
			// A count of 0 gives an empty array. A negative count makes the array allocation throw
			// before the loop is reached.
			for (Int32 i = 0; i < num; ++i)
			{
				// Each record is three consecutive Int32 values in the order Texture, FieldAnime,
				// BattleAnime, cast straight to their enum types with no range check.
				result[i].Texture = (ResourceID)conv.ToInt32();
				result[i].FieldAnime = (FieldAnimeID)conv.ToInt32();
				result[i].BattleAnime = (BattleAnimeID)conv.ToInt32();
			}

			return result;
		}
	};

	/// <summary>
	/// リソースをまとめて参照するためのコンテナ
	/// </summary>
	public struct FieldCharaAnime
	{
		//! 歩きアニメ
		public ResourceID[] Walk { get; set; }
		
		//! 待機アニメ
		public ResourceID[] Wait { get; set; }

		//! 上下左右反転
		public bool[] Flip { get; set; }

		//! アイテム落とす
		public ResourceID Item { get; set; }
		
		//! くつろぐ
		public ResourceID Sitdown { get; set; }

		//! ゴースト
		public ResourceID Ghost { get; set; }

		/// <summary>
		/// Each entry's Walk, Wait and Flip arrays hold eight items and are read with the same
		/// index. Item, Sitdown and Ghost are single resources per entry.
		/// </summary>
		public static readonly FieldCharaAnime[] sFieldCharaAnime = new FieldCharaAnime[]   
		{   
			new FieldCharaAnime()
			{
				Walk = new ResourceID[]
				{
					ResourceID.walk_up_bab, ResourceID.walk_upleft_bab, ResourceID.walk_left_bab, 
					ResourceID.walk_downleft_bab, ResourceID.walk_down_bab, ResourceID.walk_downleft_bab, 
					ResourceID.walk_left_bab, ResourceID.walk_upleft_bab
				},

				Wait = new ResourceID[]
				{
					ResourceID.wait_up_bab, ResourceID.wait_upleft_bab, ResourceID.wait_left_bab, 
					ResourceID.wait_downleft_bab, ResourceID.wait_down_bab, ResourceID.wait_downleft_bab, 
					ResourceID.wait_left_bab, ResourceID.wait_upleft_bab
				},

				Flip = new bool[]
				{
					false, true, true, 
					true, false, false, 
					false, false, 
				},

				Item = ResourceID.item_bab,
				Sitdown = ResourceID.sitdown_bab,
				Ghost = ResourceID.standup_nofoot_bab
			},

			new FieldCharaAnime()
			{
				Walk = new ResourceID[]
				{
					ResourceID.walk_up_bab, ResourceID.walk_left_bab, ResourceID.walk_left_bab, 
					ResourceID.walk_left_bab, ResourceID.walk_down_bab, ResourceID.walk_left_bab, 
					ResourceID.walk_left_bab, ResourceID.walk_left_bab
				},

				Wait = new ResourceID[]
				{
					ResourceID.wait_up_bab, ResourceID.wait_left_bab, ResourceID.wait_left_bab, 
					ResourceID.wait_left_bab, ResourceID.wait_down_bab, ResourceID.wait_left_bab, 
					ResourceID.wait_left_bab, ResourceID.wait_left_bab
				},

				Flip = new bool[]
				{
					false, true, true, 
					true, false, false, 
					false, false
				},

				Item = ResourceID.item_bab,
				Sitdown = ResourceID.sitdown_bab,
				Ghost = ResourceID.standup_nofoot_bab
			},

			new FieldCharaAnime()
			{
				Walk = new ResourceID[]
				{
					ResourceID.wait_up_bab, ResourceID.wait_left_bab, ResourceID.wait_left_bab, 
					ResourceID.wait_left_bab, ResourceID.wait_down_bab, ResourceID.wait_left_bab, 
					ResourceID.wait_left_bab, ResourceID.wait_left_bab
				},

				Wait = new ResourceID[]
				{
					ResourceID.wait_up_bab, ResourceID.wait_left_bab, ResourceID.wait_left_bab, 
					ResourceID.wait_left_bab, ResourceID.wait_down_bab, ResourceID.wait_left_bab, 
					ResourceID.wait_left_bab, ResourceID.wait_left_bab
				},

				Flip = new bool[]
				{
					false, true, true, 
					true, false, false, 
					false, false
				},

				Item = ResourceID.item_bab,
				Sitdown = ResourceID.sitdown_bab,
				Ghost = ResourceID.standup_nofoot_bab
			}
		};
	};
}
