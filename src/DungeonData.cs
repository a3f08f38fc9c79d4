/*
 * Holds the saved state of a dungeon run: dungeon ID, floor number, random seed, revive counters,
 * a floor-transition flag, a record object and a first-in-first-out queue of recorded actions.
 * SetAction appends an action and also remembers it as the latest, and GetAction consumes actions
 * in the order they were added. Serialize stamps the current version and writes the fields in a
 * fixed order. Deserialize reads them back in the same order and skips fields that a lower stored
 * version does not contain.
 */
using System;
using System.IO;
using Alvanix.rLib;

namespace JaldaVel
{
	// マップデータのセーブ
	public class DungeonData : rISerializable
	{
		#region アクション
		// アクションのタイプ
		public enum ActionType
		{
			Move,
			Dash,
			Search,
			Attack,
			Shoot,
			Wait,
			Use,
			Put,
			Throw,
			Equip,
			EquipOff,
			Exchange,
			Pickup,
			ShootMenu,
			BuyShop,
			BuyChapman,
			SellChapman,
			EndChapman,
			Turn,
			Sort,
			ChangeFloor, // 階段を使って下の階へ
			Revive, // w 勾玉
		}

		// アクションのデータ
		public struct Action : rISerializable
		{
			public ActionType type;
			public sbyte param1;
			public sbyte param2;
			
			short _version;
			
			/// <summary>
			/// param is narrowed to sbyte, so only -128..127 are kept as given; for example, 200
			/// becomes -56.
			/// </summary>
			public Action(ActionType type,int param){
				this.type = type;
				this.param1 = (sbyte)param;
				this.param2 = 0;
				this._version = 0;
			}
			public Action(ActionType type,int param1, int param2){
				this.type = type;
				this.param1 = (sbyte)param1;
				this.param2 = (sbyte)param2;
				this._version = 0;
			}
			
			public short Version
			{
				get{
					return this._version;
				}
				set{
					this._version = value;
				}
			}
			/// <summary>
			/// Writes type, param1 and param2 as one signed byte each, three bytes in all. _version
			/// is reset here but not written, so Deserialize reads back only these three values.
			/// </summary>
			public void Serialize(Stream dest){
				this.Version = 0;
				rSerializer.Serialize( dest, (sbyte)type );
				rSerializer.Serialize( dest, param1 );
				rSerializer.Serialize( dest, param2 );
			}
			public void Deserialize(Stream src){
				
				type = (ActionType)rSerializer.DeserializeInt8(src);
				param1 = rSerializer.DeserializeInt8(src);
				param2 = rSerializer.DeserializeInt8(src);
			}
		}
		#endregion

		/// <summary>
		/// Data stamped below 1 lacks the revive counters, and data below 2 lacks the
		/// floor-transition flag; Deserialize checks these thresholds.
		/// </summary>
		const int CurrentVersion = 3;

		// 現在のバージョン
		public short Version
		{
			get;
			set;
		}

		// ダンジョンバージョンが一緒か
		public bool IsVersionMatch{
			get{
				return Version == CurrentVersion;
			}
		}

		// ダンジョン特定のＩＤ
		public JaldaVel.Data.DungeonID DungeonID
		{
			get;
			set;
		}
		// 何階か
		public int FloorNumber
		{
			get;
			set;
		}
		// 乱数シード
		public int RandomSeed
		{
			get;
			set;
		}

		// アクション履歴
		protected System.Collections.Generic.Queue<Action> ActionList{
			get;
			set;
		}
		/// <summary>
		/// Kept apart from the queue, so GetLastAction still returns this action after it has been
		/// dequeued or the queue has been cleared.
		/// </summary>
		private Action _lastAction;

		// 戦績データ
		public DungeonRecord Record
		{
			get;
			set;
		}

		// 復活の玉で使用した宝石
		public int ReviveUsedJewel
		{
			get;
			set;
		}
		// 復活の玉で生き返った回数
		public int ReviveTimes
		{
			get;
			set;
		}

		// 階段状態
		public bool IsFloorTransition
		{
			get;
			set;
		}

		public DungeonData()
		{
			this.Version = CurrentVersion;
			this.ActionList = new System.Collections.Generic.Queue<Action>();
			this.Record = new DungeonRecord();
		}

		public void Serialize(Stream dest)
		{
			this.Version = CurrentVersion;
			rSerializer.Serialize( dest, (rISerializable)this );
			rSerializer.Serialize( dest, (short)DungeonID );
			rSerializer.Serialize( dest, FloorNumber );
			rSerializer.Serialize( dest, RandomSeed );
			rSerializer.Serialize( dest, ActionList );
			rSerializer.Serialize( dest, ReviveUsedJewel );
			rSerializer.Serialize( dest, (short)ReviveTimes );
			rSerializer.Serialize( dest, IsFloorTransition );
			Record.Serialize( dest );
		}
		public void Deserialize(Stream src)
		{
			// Version is restored through this call, and the checks below depend on it. An older
			// save therefore skips fields it never contained, and those properties keep their
			// current values.
			rSerializer.Deserialize( src, (rISerializable)this );
			DungeonID = (JaldaVel.Data.DungeonID)rSerializer.DeserializeInt16(src);
			FloorNumber = rSerializer.DeserializeInt32(src);
			RandomSeed = rSerializer.DeserializeInt32(src);
			this.ActionList.Clear();
			foreach( Action act in rSerializer.Deserialize<Action>(src) ){
				this.ActionList.Enqueue(act);
			}
			if ( 1 <= Version ){
				ReviveUsedJewel = rSerializer.DeserializeInt32(src);
				ReviveTimes = rSerializer.DeserializeInt16(src);
				if ( 2 <= Version ){
					IsFloorTransition = rSerializer.DeserializeBool( src );
				}
			}
			this.Record.Deserialize(src);
		}

		/// <summary>
		/// Zeroes both revive counters; the value of alive makes no difference.
		/// </summary>
		public void DeathReset( bool alive )
		{
			ReviveTimes = 0;
			ReviveUsedJewel = 0;
		}

		public void SetAction( Action data ){
			_lastAction = data;
			ActionList.Enqueue(data);
		}

		/// <summary>
		/// Returns actions in the order SetAction added them. Queue.Dequeue throws
		/// InvalidOperationException when the queue is empty.
		/// </summary>
		public Action GetAction(){
			return ActionList.Dequeue();
		}

		public Action GetLastAction(){
			return _lastAction;
		}

		/// <summary>
		/// Returns the live queue itself, so later SetAction or GetAction calls change what callers
		/// see through it.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Action> GetActionList()
		{
			return ActionList;
		}

		public void ClearActionList(){
			ActionList.Clear();
		}
	}
}
