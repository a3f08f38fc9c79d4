/*
 * Manages the placeholder names of unidentified items for one player. InitUnknownNameData shuffles
 * each flagged category's range of placeholder texts and stores one per item ID in the player
 * data, so SetUnknownItemType must be called first. SetItemName prefers the stored placeholder and
 * falls back to the real name. Identifying an item clears its placeholder, so later lookups give
 * the real name.
 */
using System.Collections.Generic;
using JaldaVel.Data;

namespace JaldaVel
{
	public class ItemNameManager
	{
		#region private変数

		/// <summary>
		/// プレイヤデータ
		/// </summary>
		private DungeonPlayerCharacter _player;

		/// <summary>
		/// マップ上のオブジェクト管理
		/// </summary>
		private MapObjectManager _mapObjectManager;

		/// <summary>
		/// 名称が不明なカテゴリ
		/// </summary>
		private bool[] _typeUnknowns = new bool[10];

		#endregion

		#region publicメソッド

		public ItemNameManager(DungeonPlayerCharacter player, MapObjectManager objm)
		{
			_player = player;
			_mapObjectManager = objm;
		}

		public void Dispose()
		{
		}

		public void SetUnknownItemType(ItemType type)
		{
			// Indexed by the ItemType value, so a value of 10 or more is outside the array.
			_typeUnknowns[(int)type] = true;
		}

		/// <summary>
		/// アイテム名を設定する
		/// </summary>
		public void SetItemName(IItem item)
		{
			item.Name = _player.PlayerData.GetUndefinedItemName(item.Type, item.ID);

			// A null stored name means the ID is identified or has no placeholder.
			if (item.Name == null)
			{
				item.Name = GameMain.I.TextManager.GetText(item.CommonData.Name);
			}
		}

		/// <summary>
		/// 指定されたアイテム名を鑑定する
		/// </summary>
		public void IdentifyItemName(IItem item, bool reset)
		{
			_player.PlayerData.SetUndefinedItemName(item.Type, item.ID, null);
			item.Name = GameMain.I.TextManager.GetText(item.CommonData.Name);
			item.Identify();
			// reset renames the whole inventory, so other carried items of the same ID show the
			// real name too.
			if (reset)
			{
				ResetItemName();
			}
		}

		/// <summary>
		/// アイテム名を再設定する
		/// </summary>
		public void ResetItemName()
		{
			for(int idx = 0; idx < _player.Status.ItemNum; ++idx)
			{
				SetItemName(_player.Status.GetItem(idx));
			}
		}

		/// <summary>
		/// 未鑑定リストの初期設定
		/// </summary>
		public void InitUnknownNameData()
		{
			ItemTypeData[] itemDataArray = ItemTypeData.sItemTypeData;

			// カテゴリ別に未鑑定用の名称を生成する
			foreach (ItemType type in System.Enum.GetValues(typeof(ItemType)))
			{
				int idx = (int)type;
				// Categories beyond ItemTypeData or not flagged get no placeholders.
				if((idx < itemDataArray.Length) && _typeUnknowns[idx])
				{
					int unknown0 = (int)itemDataArray[idx].UnknownName[0];
					int unknown1 = (int)itemDataArray[idx].UnknownName[1];

					// 未鑑定名のテキストがなければスキップ
					if ((unknown0 < 0) || (unknown1 < 0))
					{
						continue;
					}

					// シャッフル
					int[] shuffleArray = new int[unknown1 - unknown0 + 1];
					// The range is inclusive: text IDs 10 to 13 fill four slots.
					for (int num = unknown0; num <= unknown1; num++)
					{
						shuffleArray[num - unknown0] = num;
					}

					for (int bnum = unknown0; bnum <= unknown1; bnum++)
					{
						// Each slot swaps with a random slot drawn from the same range.
						int cidx = GameMain.I.Random.Next(unknown0, unknown1);
						int num = shuffleArray[bnum - unknown0];

						shuffleArray[bnum - unknown0] = shuffleArray[cidx - unknown0];
						shuffleArray[cidx - unknown0] = num;
					}

					for (int i = 0; i < shuffleArray.Length; i++)
					{
						// Slot i becomes the placeholder for item ID i of this type.
						_player.PlayerData.SetUndefinedItemName(type, i, GameMain.I.TextManager.GetText((TextD)shuffleArray[i]));
					}
				}
			}
		}

		/// <summary>
		/// 未鑑定情報のバックアップ
		/// </summary>
		public Dictionary<ItemType, string[]> BackupUnknownNameData()
		{
			Dictionary<ItemType, string[]> backup = new Dictionary<ItemType, string[]>();
			// The caller gets a new dictionary filled from the player data.
			_player.PlayerData.CopyUndefinedItemName(backup);
			return backup;
		}

		#endregion
	}
}
