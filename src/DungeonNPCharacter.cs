/*
 * Drives a neutral, non-player character that moves only on odd-numbered turns. Each such turn,
 * MoveOnTurn picks one step. In a corridor it tries a rotating preference order. In a room it
 * heads for a gate. With no target it pushes forward as far as it can. _targetPos carries over
 * between turns, where a negative x means no target, and it is reset once a move leaves the
 * character on a road tile. FinishTurn releases the map reservation on the tile it stands on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Alvanix.rLib;
using JaldaVel.Data;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;

namespace JaldaVel
{

    public class DungeonNPCharacter : DungeonCharacter
    {
		/// <summary>
		/// Each row lists five relative directions in the order they are tried. Rows 0 and 1 lean
		/// toward the forward diagonals; rows 2 and 3 try a side first.
		/// </summary>
		protected static readonly Arrow[,] RoadMoveOrder = new Arrow[,]
		{
			{ Arrow.ForwardLeft, Arrow.Forward, Arrow.ForwardRight, Arrow.Right, Arrow.Left },
			{ Arrow.ForwardRight, Arrow.Forward, Arrow.ForwardLeft, Arrow.Left, Arrow.Right },
			{ Arrow.Left, Arrow.ForwardLeft, Arrow.Forward, Arrow.ForwardRight, Arrow.Right },
			{ Arrow.Right, Arrow.ForwardRight, Arrow.Forward, Arrow.ForwardLeft, Arrow.Left },
		};
		protected static readonly Arrow[] ForwardMoveOrder = new Arrow[] { Arrow.Forward, Arrow.ForwardRight, Arrow.ForwardLeft, Arrow.Right, Arrow.Left, Arrow.Backward,
			Arrow.BackwardRight, Arrow.BackwardLeft, };
		
		NPCharacterStatus _status;
		public override CharacterStatus Status { get { return _status; } }
		public ResourceID TalkScript {get; protected set;}
		protected TilePos _targetPos = TilePos.OneMinus;
		
		public DungeonNPCharacter(int id, Character cdata, ResourceID script, FloorManager floor) : base(id, floor)
		{
			Type = ObjectType.Npc;
			_status = new NPCharacterStatus();
			Priority = 1000;
			Team = Team.Neutral;
			Name = GameMain.I.TextManager.GetText(TextD.NPC_001);
			Size = new rVector2(48, 48);
			Speed = 0.2f;
			Type = ObjectType.Npc;
			TalkScript = script;
			
			_renderer = new FieldCharacterRenderer(this, cdata);
            (_renderer as FieldCharacterRenderer).Wait(Dir);
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		public override void Update(float dlt)
		{
			if (Status.IsPause) return;

			base.Update(dlt);
		}

		public override System.Collections.Generic.IEnumerator<bool> Turn()
		{
			// Even turns, sleep and pause all end the turn without moving.
			if ((TurnNum % 2 == 0) || Status.IsSleep || Status.IsPause) yield break;

			// 所属部屋に変化があったら通路へ戻る
			var roomno = Map.GetRoomNo(Pos);
			// True when the room at the current tile differs from BelongRoomNo; that triggers
			// picking a new exit in MoveOnTurn.
			var isNewRoom = BelongRoomNo != roomno;

			if (!_status.IsFixed && MoveOnTurn(isNewRoom))
			{
				if (Map.IsRoad(Pos)) _targetPos = TilePos.OneMinus;
			}

			yield break;
		}

		public override void FinishTurn()
		{
			base.FinishTurn();
			Map.PutOffTile(Pos);
		}

		bool MoveOnTurn(bool isNewRoom)
		{
			if (_targetPos.x < 0)
			{
				if (BelongRoomNo < 0) // 通路にいる
				{
					// 通路のとき進行方向側を優先しつつ、徐々に角を曲がりながら進む。
					// 少し進行方向とは変える。
					int d1 = (TurnNum / 10 + TurnNum) & 3;
					for (int d2 = 0; d2 < RoadMoveOrder.GetLength(1); d2++)
					{
						if (CanMove(RoadMoveOrder[d1, d2])) return Move(RoadMoveOrder[d1, d2]);
					}
					// Backing up is tried only when all five forward and side options are blocked.
					if (CanMove(Arrow.Backward)) return Move(Arrow.Backward);
				}
				else
				{
					var gates = _floor.Map.GetGateList(BelongRoomNo);
					// 部屋にいる場合は部屋の出口を見つけてそこへ向かって進む。
					if (null != gates && 0 < gates.Count)
					{
						if (isNewRoom) // 新しい部屋に入った場合は、どこかの出口にゴールを決める
						{
							// Excludes the gate the character is already standing on, so the goal
							// is a different exit.
							var exits = gates.FindAll(g => g != _pos);
							if (0 < exits.Count)
							{
								var rnd = GameMain.I.Random.Next(0, exits.Count - 1);
								_targetPos = exits[rnd];
							}
						}
						else
						{
							//　同じ部屋に留まった場合は、正面か背後の出口に近づく
							if (gates.Contains(_pos) && _floor.Map.IsRoad(ArrowPos(Arrow.Forward)))
							{
								return Move(Arrow.Forward);
							}
							else
							{
								// Keeps gates that are no farther from the tile ahead than from
								// the current tile, nearest first. A TilePos.Zero result is
								// treated as no match, and the backward side is tried next.
								_targetPos = gates.Where(g => (g - ArrowPos(Arrow.Forward)).GetStepNum() <= (g - _pos).GetStepNum()).OrderBy(g => (g - _pos).GetStepNum()).FirstOrDefault();
								if (_targetPos == TilePos.Zero)
								{
									_targetPos = gates.Where(g => ((g - ArrowPos(Arrow.Backward)).GetStepNum() <= (g - _pos).GetStepNum())).OrderBy(g => (g - _pos).GetStepNum()).FirstOrDefault();
									if (_targetPos == TilePos.Zero) _targetPos = TilePos.OneMinus;
								}
							}
						}
					}
				}
			}

			if (0 <= _targetPos.x)
			{
				TilePos pos;
				// If no step toward the target is found, the method falls through and reports that
				// no move was made.
				if (GetPosTowardTarget(_targetPos, false, out pos))
				{
					return Move(pos.x, pos.y);
				}
			}
			else // ターゲットが決まらなかった場合は、正面方向に出来る限り進む
			{
				// Takes the first open direction from ForwardMoveOrder, which tries backward moves
				// last.
				foreach (var dir in ForwardMoveOrder)
				{
					if (CanMove(dir)) return Move(dir);
				}
			}
			return false;
		}

		/// <summary>
		/// Calls to this method are removed at compile time unless MOVE_CHECK is defined.
		/// </summary>
		[Conditional("MOVE_CHECK")]
		void PrintMove(string s)
		{
		}

		public override void Die()
		{
		}

		public override int GetAttackDamage(CharacterBase target, IItem weapon)
		{
			return 0;
		}
    }
}
