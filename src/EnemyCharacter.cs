/*
 * Runs one enemy in the dungeon. The constructor builds its status, renderer and an optional
 * carried item from enemy data. The Turn coroutine finds a player with SearchPlayer, decides
 * whether a sleeping enemy wakes, and then tries a skill attack, a normal attack or a move,
 * repeating for up to MoveSpeed actions. Each attack runs twice on the shared static
 * sNormalAttack: a check-only pass sets the script's Success flag, the battle script plays, and
 * then the real pass lands. MoveOnTurn steers toward _targetPos, and a negative x means no target,
 * so the enemy patrols corridors or picks a room exit. ExertAbility hooks the fix, mimic and
 * transparency abilities into init, every frame, turn start, attack and death.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Alvanix.rLib;

using JaldaVel.Data;
using JaldaVel.Sound;

namespace JaldaVel
{
	/// <summary>
	/// ダンジョン内の敵キャラクタ
	/// </summary>
	public class EnemyCharacter : DungeonCharacter
	{
		/// <summary> キャラクターステータス(敵タイプ) </summary>
		private EnemyStatus _status;

		/// <summary> キャラクターステータス(敵タイプ) </summary>
		public override CharacterStatus Status { get { return _status; } }

		/// <summary> 検知したプレイヤー </summary>
		protected CharacterBase _detectHero;

		/// <summary> プレイヤーを検知したか </summary>
		/// <returns>検知したらtrue, 見失っていたらfalse </returns>
		public bool IsDetectHero { get { return (_detectHero != null); } }

		/// <summary> 敵を検知したプレイヤーの部屋 </summary>
		protected int _detectHeroRoomNo;

		/// <summary>
		/// Reads and writes the behavior kept on _status.EnemyData; MoveOnTurn compares against
		/// this value to decide whether to flee.
		/// </summary>
		public Behavior Behavior
		{
			get { return _status.EnemyData.Behavior; }
			set { _status.EnemyData.Behavior = value; }
		}

		/// <summary> 巡回ルート 0:左 1:右 2:左逆 3:右逆 </summary>
		protected static readonly Arrow[,] RoadMoveOrder =
		{
			{ Arrow.ForwardLeft, Arrow.None, Arrow.ForwardRight, Arrow.Right, Arrow.Left },
			{ Arrow.ForwardRight, Arrow.None, Arrow.ForwardLeft, Arrow.Left, Arrow.Right },
			{ Arrow.Left, Arrow.ForwardLeft, Arrow.None, Arrow.ForwardRight, Arrow.Right },
			{ Arrow.Right, Arrow.ForwardRight, Arrow.None, Arrow.ForwardLeft, Arrow.Left },
		};

		/// <summary> 部屋移動優先順位 </summary>
		protected static readonly Arrow[] ForwardMoveOrder =
		{
			Arrow.Forward, Arrow.ForwardRight, Arrow.ForwardLeft, Arrow.Right, Arrow.Left, Arrow.Backward,
			Arrow.BackwardRight, Arrow.BackwardLeft
		};

		/// <summary> 初期配置した場所を保持し続けるキャラクター </summary>
		private CharacterBase _fixCharacter;

		/// <summary> ランダム組み合わせスキルで選んだ機能の番号 </summary>
		private int _skillRandomIndex;

		/// <summary>
		/// ターン更新中に移動を行うという処理を
		/// 気楽に行えるようにするのが目的。
		/// </summary>
		protected TilePos _targetPos = TilePos.OneMinus;

		/// <summary>
		/// 敵キャラ情報付きでオブジェクト生成
		/// </summary>
		/// <param name="eno">敵キャラ番号</param>
		/// <param name="enemydata">敵キャラ情報</param>
		public EnemyCharacter(EnemyID eno, Enemy enemydata, SkillData skilldata, FloorManager floor) : base((int)eno, floor)
		{
			Type = ObjectType.Enemy;
			_status = new EnemyStatus(enemydata, skilldata);
			Priority = 100;
			Team = JaldaVel.Team.Enemy;
			_renderer = new DungeonEnemyRenderer(this, enemydata);
			// Name is resolved through the text manager once here and is reused for every battle
			// message this enemy posts.
			Name = GameMain.I.TextManager.GetText(enemydata.Name);
			Size = new rVector2(48.0f, 48.0f);
			Speed = 0.2f;

			// 性格設定
			if (enemydata.Behavior == Behavior.Fix)
			{
				// Fix enemies start fixed, which makes Turn end before MoveOnTurn. Escape enemies
				// start in fear, which blocks both attack checks and makes MoveOnTurn move away
				// from the target.
				_status.IsFixed = true;
			}
			else if (enemydata.Behavior == Behavior.Escape)
			{
				_status.IsFear = true;
			}

			// アイテム設定
			var drop = enemydata.Drop;
			// The drop roll is compared with drop.Odds; for example, Odds 30 carries an item only
			// when the roll is below 30. Choice then weighs the three item slots, and a negative
			// Type means a random floor item instead of a fixed type and ID.
			if (GameMain.I.Random.Next(0, 99) < drop.Odds)
			{
				int index = GameMain.I.Random.Choice(drop.Item[0].Odds, drop.Item[1].Odds, drop.Item[2].Odds);
				if (drop.Item[index].Type < 0)
				{
					_status.AddItem(FloorItemFactory.I.CreateRandomItem());
				}
				else
				{
					_status.AddItem(FloorItemFactory.I.CreateItem(drop.Item[index].Type, drop.Item[index].ID));
				}
			}
		}

		/// <summary>
		/// ダンジョン内の敵情報からコピーする
		/// </summary>
		public EnemyCharacter(EnemyCharacter src) : this((EnemyID)src.ID, src._status.EnemyData, src._status.SkillData, src._floor)
		{
			// Rebuilds from the source's ID, enemy data, skill data and floor, so the copy rolls
			// its own carried item and starts with a new status rather than the source's
			// conditions.
			Type = ObjectType.Enemy;
		}

		/// <summary>
		/// Only the base disposal runs; the existing comment explains why graphics are left alone.
		/// </summary>
		public override void Dispose()
		{
			//グラフィックスはStorageのため、解放しなくていい
			base.Dispose();
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="mapManager"></param>
		/// <param name="iconCut"></param>
		public override void Init( MapManager mapManager, CutSprite iconCut )
		{
			base.Init(mapManager, iconCut);

			// The Init timing runs after base.Init; for mimic enemies this is where the disguise
			// icon is applied.
			ExertAbility(AbilityTiming.Init);
		}

		/// <summary>
		/// キャラクタの当たり判定の位置を設定
		/// </summary>
		/// <param name="pos">キャラクターの新しいタイル座標</param>
		public override void SetPosition(TilePos pos)
		{
			// After any placement the enemy searches again, so one placed within sight of a player
			// immediately takes that player's tile as its target.
			base.SetPosition(pos);
			_detectHero = SearchPlayer();
			if (_detectHero != null)
			{
				_targetPos = _detectHero.Pos;
			}
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override void Update(float dlt)
		{
			// Animation halts while asleep or paused. Always-timing abilities such as transparency
			// still run every frame, and only the base update is skipped while paused.
			Visual.IsPlaying = !(Status.IsSleep || _status.IsPause);

			ExertAbility(AbilityTiming.Always);

			if (Status.IsPause)
			{ return; }

			base.Update(dlt);
		}

		/// <summary>
		/// 処理
		/// </summary>
		/// <returns>自分の番が終わったらfalse、待機ならtrue</returns>
		public override IEnumerator<bool> Turn()
		{
			// Yields true while waiting on other characters or the battle script; the turn is over
			// when the enumerator ends.
			bool isNewRoom = false;
			_detectHero = SearchPlayer();

			// prevHeroRoomNo holds last turn's value, and -1 means no player was detected then.
			// This lets the first wake check fire only on the turn a player is first seen.
			int prevHeroRoomNo = _detectHeroRoomNo;
			if (_detectHero != null)
			{
				_detectHeroRoomNo = _detectHero.BelongRoomNo;
			}
			else
			{
				_detectHeroRoomNo = -1;
			}

			// The do-while always runs at least once. With MoveSpeed 2 a second pass runs only
			// after a successful move, while MoveSpeed 0 or 1 gives a single pass.
			int moveTimes = _status.EnemyData.MoveSpeed;
			do
			{
				// プレイヤーを見つけた直後もしくは隣にいるなら起きる
				if (prevHeroRoomNo < 0 &&
					0 <= _detectHeroRoomNo &&
					_status.IsSleep && !_status.CheckCondition(ConditionType.Sleep))
				{
					// A noisy player always wakes the enemy. A silent, non-noisy player never
					// does, and otherwise the random roll decides. Either branch breaks, so waking
					// uses up the enemy's turn. Sleep imposed as a condition is not lifted here.
					if (_detectHero.Status.IsNoisy == false
						&& (_detectHero.Status.IsSilent
						|| 3000 <= GameMain.I.Random.Next(0, 9999)))  // 30%で起きる
					{ break; }
					else
					{
						_status.IsSleep = false;
						break;
					}
				}

				if (_detectHero != null)
				{
					// The same wake rule applies to a player within one step, but with a higher
					// threshold on the roll.
					TilePos hp = _detectHero.Pos - _pos;
					if (hp.GetStepNum() <= 1 &&
						_status.IsSleep && !_status.CheckCondition(ConditionType.Sleep))
					{
						if (_detectHero.Status.IsNoisy == false
							&& (_detectHero.Status.IsSilent
							|| 7000 <= GameMain.I.Random.Next(0, 9999)))  // 70%で起きる
						{ break; }
						else
						{
							_status.IsSleep = false;
							break;
						}
					}
				}

				// A sleeping or paused enemy ends its turn here without attacking or moving.
				if (Status.IsSleep || Status.IsPause)
				{
					break;
				}

				// isNewRoom is true on the pass where the map's room number differs from the
				// stored BelongRoomNo; MoveOnTurn uses it to choose a fresh exit.
				int roomno = Map.GetRoomNo(Pos);
				isNewRoom = !(BelongRoomNo == roomno);
				BelongRoomNo = roomno;

				if (_detectHero != null)
				{
					_targetPos = _detectHero.Pos;
				}

				// Reaching the target resets it to OneMinus, which MoveOnTurn treats as having no
				// target.
				if (_targetPos == Pos)
				{
					_targetPos = TilePos.OneMinus;
				}

				ExertAbility(AbilityTiming.Turn);

				if (CanSkillAttack())
				{
					// Waits for other characters to finish acting, except while a backup is being
					// loaded.
					if (!DungeonManager.I.IsLoadingBackup)
					{ while (CharaManager.IsBusy) { yield return true; } }
					ExertAbility(AbilityTiming.Attack);
					CharacterBase target = _detectHero;
					if (target is DungeonPlayerCharacter)
					{ (target as DungeonPlayerCharacter).IsDash = false; }
					SetDirection(NormalizeStepToDirection(TilePos.Normalize(target.Pos - Pos)));
					// The check-only pass only computes whether the skill would hit and hands the
					// result to the battle script through Success; the real pass at the second
					// SkillAttack call applies it.
					DungeonCharacter.sNormalAttack.IsCheckOnly = true;
					// スキル攻撃のAI表現用
					SkillAttack(_detectHero);
					GameMain.I.ScriptManager.Success = DungeonCharacter.sNormalAttack.CheckHit;
					DungeonCharacter.sNormalAttack.IsCheckOnly = false;
					if (!DungeonManager.I.IsLoadingBackup)
					{
						// The skill message is shown only when its text ID is positive.
						if (0 < (int)_status.SkillData.Message)
						{ Message(_status.SkillData.Message, Name); }
						GameMain.I.ScriptManager.Attacker = this;
						GameMain.I.ScriptManager.Target = target;
						// The script treats the attack as melee only when the target is within one
						// step.
						GameMain.I.ScriptManager.IsSwordAttack = (target.Pos - _pos).GetStepNum() <= 1;
						// もう一度戦闘イベントの先頭から処理をやらせる場合は、
						// Load処理前に代入してください。
						if (0 < _status.SkillData.Script)
						{
							// The script is chosen in this order: the skill's own script, then the
							// enemy's script, then the default attack script.
							GameMain.I.ScriptManager.LoadAndStart(_status.SkillData.Script);
						}
						else if (0 < _status.EnemyData.Script)
						{
							GameMain.I.ScriptManager.LoadAndStart(_status.EnemyData.Script);
						}
						else
						{
							GameMain.I.ScriptManager.LoadAndStart(ResourceID.attack001_dat);
						}
						while (GameMain.I.ScriptManager.IsBusy) { yield return true; }
					}

					// The real skill attack runs after the script finishes, and break ends the
					// turn.
					SkillAttack(_detectHero);
					break;
				}

				if (CanAttack())
				{
					if (!DungeonManager.I.IsLoadingBackup)
					{ while (CharaManager.IsBusy) { yield return true; } }
					ExertAbility(AbilityTiming.Attack);
					CharacterBase target = _detectHero;
					Dir = NormalizeStepToDirection(TilePos.Normalize(target.Pos - Pos));

					// 混乱状態で、検知した敵に対して攻撃していたら攻撃対象を前にいるキャラクターの方向にしておく
					if (Status.IsOutOfControll)
					{
						// When confused, the direction is random and the target becomes whatever
						// stands in front, which may be nothing; NormalAttack ignores a null
						// target.
						Dir = RandomDirection;
						target = FrontCharacter as DungeonCharacter;
					}

					if (target is DungeonPlayerCharacter)
					{ (target as DungeonPlayerCharacter).IsDash = false; }
					// An enemy with no attack points only posts the wait-and-see message, and its
					// turn ends.
					if (0 < _status.AttackPt)
					{
						DungeonCharacter.sNormalAttack.IsCheckOnly = true;
						NormalAttack(target);
						// As with skills, the hit result is computed first so the battle script
						// can show a hit or a miss before NormalAttack runs for real.
						GameMain.I.ScriptManager.Success = DungeonCharacter.sNormalAttack.CheckHit;
						DungeonCharacter.sNormalAttack.IsCheckOnly = false;
						if (!DungeonManager.I.IsLoadingBackup)
						{
							Message(TextD.Battle_Attack_000, Name);
							GameMain.I.ScriptManager.Attacker = this;
							GameMain.I.ScriptManager.Target = target;
							GameMain.I.ScriptManager.IsSwordAttack = true;
							// もう一度戦闘イベントの先頭から処理をやらせる場合は、
							// Load処理前に代入してください。
							if (0 < _status.EnemyData.Script)
							{
								GameMain.I.ScriptManager.LoadAndStart(_status.EnemyData.Script);
							}
							else
							{
								GameMain.I.ScriptManager.LoadAndStart(ResourceID.attack001_dat);
							}
							while (GameMain.I.ScriptManager.IsBusy) { yield return true; }
						}
						NormalAttack(target);
						break;
					}
					else
					{
						Message(TextD.Enemy_WaitAndSee, Name);
						break;
					}
				}

				// Fixed enemies and failed moves end the turn. Otherwise the enemy searches again
				// from its new tile. On a corridor with no player in sight the target is cleared,
				// so patrol logic resumes on the next pass.
				if (_status.IsFixed || MoveOnTurn(isNewRoom) == false)
				{
					break;
				}
				_detectHero = SearchPlayer();
				if (_detectHero != null)
				{
					_targetPos = _detectHero.Pos;
				}
				else if (Map.IsRoad(Pos))
				{
					_targetPos = TilePos.OneMinus;
				}
			} while (0 < --moveTimes);
		}

		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="step">移動タイル数</param>
		/// <returns>移動出来たらtrue、出来なかったらfalse</returns>
		public override bool Move(TilePos step)
		{
			// A confused or wandering enemy ignores the requested step and tries one random
			// direction; if that is blocked, Move returns false and Turn ends.
			if (_status.IsOutOfControll || _status.EnemyData.Behavior == Behavior.Wander)
			{
				// ランダムな方向へ移動
				var dir = RandomDirection;
				if (CanMove(dir) == false)
				{ return false; }
				step = DirectionStep(dir);
			}
			return base.Move(step);
		}

		/// <summary>
		/// 眠った状態で配置する(化ける敵は除く)
		/// </summary>
		public void InitSleep()
		{
			// Mimic enemies are never placed asleep, so their disguise behavior stays in charge.
			if (_status.EnemyData.Ability != Ability.Mimic)
			{
				_status.IsSleep = true;
			}
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to PrintMove are removed unless the
		/// MOVE_CHECK symbol is defined.
		/// </summary>
		[System.Diagnostics.Conditional("MOVE_CHECK")]
		private void PrintMove(string s)
		{
		}

		/// <summary>
		/// ターンを変えた時点で「移動」する。
		/// </summary>
		/// <returns>移動出来たらtrue、出来なかったらfalse</returns>
		private bool MoveOnTurn(bool isNewRoom)
		{
			if (_targetPos.x < 0)
			{
				// 見回り中なら仮のターゲットを設定する。
				if (_status.IsBlind && CanMove(Dir)) { return Move(Dir); }

				if (BelongRoomNo < 0 || _status.IsBlind)
				{
					// 巡回中の敵キャラの場合は、優先順位順に進行方向を決める
					int turnCount = TurnNum / 10 + TurnNum;
					int order = turnCount & 3;
					for (int i = 0; i < RoadMoveOrder.GetLength(1); ++i)
					{
						if (CanMove(RoadMoveOrder[order, i]))
						{
							return Move(RoadMoveOrder[order, i]);
						}
					}
					if (CanMove(Arrow.Backward))
					{
						return Move(Arrow.Backward);	// 何も見つからない時は後退
					}
				}
				else
				{	// 部屋の中なら、出口のランダム配置を見つけて覚える。
					// In a room, a new exit is chosen on entry. Otherwise the enemy heads out
					// through a gate it stands on, or picks the gate nearest to it.
					var gates = _floor.Map.GetGateList(BelongRoomNo);
					if (gates != null && 0 < gates.Count)
					{
						if (isNewRoom)
						{
							// 部屋の出口の中から、現在の座標以外を見つけて覚える。
							var exits = gates.FindAll(g=>(g != _pos));
							if (0 < exits.Count)
							{
								int index = GameMain.I.Random.Next(0, exits.Count - 1);
								_targetPos = exits[index];
							}
						}
						else
						{
							// 出口から出ていないので、現在の座標へ移動中

							if (gates.Contains(_pos) && _floor.Map.IsRoad(ArrowPos(Arrow.Forward)))
							{
								return Move(Arrow.Forward);
							}

							// 出口から近い座標から順に、進行方向を決める。
							var results = from g in gates
											where ( (g - ArrowPos(Arrow.Forward)).GetStepNum() <= (g - _pos).GetStepNum() )
											orderby (g - _pos).GetStepNum()
											select g;
							
							// 前方向に移動してたら次は後ろに移動する
							_targetPos = results.FirstOrDefault();
							if (_targetPos == TilePos.Zero)
							{
								results = from g in gates
											where ( (g - ArrowPos(Arrow.Backward)).GetStepNum() <= (g - _pos).GetStepNum() )
											orderby (g - _pos).GetStepNum()
											select g;
								
								_targetPos = results.FirstOrDefault();
								if (_targetPos == TilePos.Zero)
								{
									// 入ることの出来ない出口の可能性(今後ろにいる。）
									_targetPos = TilePos.OneMinus;
								}
							}
						}
					}
				}
			}

			if (0 <= _targetPos.x)
			{
				if (Behavior == Behavior.Escape && IsDetectHero
				|| _status.IsFear && IsDetectHero)
				{
					// Fleeing mirrors the target through the enemy's own tile. For example, from
					// Pos (5,5) with the target at (7,5), the escape point is (3,5).
					var escape = Pos - (_targetPos - Pos);

					TilePos pos;
					if (GetPosTowardTarget(escape, must:false, opos:out pos))
					{
						return Move(pos.x, pos.y);
					}
				}
				else
				{
					// ターゲットの座標へ移動を行う。
					TilePos pos;
					// GetPosTowardTarget with must set to false supplies the next step toward the
					// target; if it returns false, MoveOnTurn returns false.
					if (GetPosTowardTarget(_targetPos, must:false, opos:out pos))
					{
						return Move(pos.x, pos.y);
					}
				}
			}
			else
			{
				// With no target, the first free direction in ForwardMoveOrder is taken, which
				// favours straight ahead and then the forward diagonals.
				foreach (var arrow in ForwardMoveOrder)
				{
					if (CanMove(arrow))
					{
						return Move(arrow);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 直線上の攻撃範囲内にプレイヤーがいたら攻撃できる。
		/// </summary>
		private bool CanAttack()
		{
			if (_detectHero == null)
			{ return false; }

			if (_detectHero.Status.IsNoTargeting)
			{ return false; }

			if (Status.IsFear)
			{ return false; }

			// A negative linear length is rejected, and AttackRange caps the distance, so
			// AttackRange 0 permits only adjacent attacks. CanProgress must also allow a step
			// toward the player.
			int step = Pos.GetLinearLength(_detectHero.Pos);
			// step==0 隣にいる、と等価
			if (step < 0 || _status.EnemyData.AttackRange < step)
			{ return false; }

			TilePos pos = _detectHero.Pos - Pos;
			pos.Normalize();
			Direction dir = NormalizeStepToDirection(pos);
			return CanProgress(dir);
		}

		/// <summary>
		/// プレイヤーを検出して特殊攻撃できるならtrue
		/// </summary>
		/// <returns>特殊攻撃できる</returns>
		private bool CanSkillAttack()
		{
			if (_detectHero == null)
			{ return false; }

			if (_detectHero.Status.IsNoTargeting)
			{ return false; }

			// Unlike a normal attack, a skill is also blocked by confusion and by seal.
			if (Status.IsOutOfControll)
			{ return false; }

			if (Status.IsSealed)
			{ return false; }

			if (Status.IsFear)
			{ return false; }

			int step = Pos.GetLinearLength(_detectHero.Pos);
			if (step < 0 || _status.EnemyData.Skill.Range < step)
			{ return false; }

			// Skill.Odds is rolled on every call, so each action pass gets a new chance.
			if (_status.EnemyData.Skill.Odds <= GameMain.I.Random.Next(0, 99))
			{ return false; }

			// Walks the tiles from the enemy toward the player and rejects the skill if any of
			// them is a wall.
			TilePos vector = TilePos.Normalize(_detectHero.Pos - Pos);
			TilePos c = _pos + vector;
			while (c != _detectHero.Pos)
			{
				if (Map.IsWall(c))
				{ return false; }
				c += vector;
			}
			return true;
		}

		/// <summary>
		/// プレイヤーを検出する。
		/// </summary>
		/// <returns>探し物</returns>
		protected CharacterBase SearchPlayer()
		{
			// 最優先順位:直近の相手
			var players = from p in _floor.CharaManager.Players where (p != null && (p.Pos - Pos).GetStepNum() <= 1) orderby p.Priority select p;
			var detectHero = players.FirstOrDefault();
			
			// 一定期間、見失わないプレイヤー
			if (_status.IsBlind)
			{
				if (detectHero != null && detectHero.Pos != DirectionPos(Dir)) { detectHero = null; }
				return detectHero;
			}
			
			// 見付けていない場合は更に、部屋内に居たら見付ける
			if (detectHero == null)
			{
				int sight = _floor.Map.GetRoomSightNo(_pos);
				if (0 <= sight)
				{
					var searchs = from p in _floor.CharaManager.Players
									where (p != null && (sight == p.BelongRoomNo || sight == _floor.Map.GetRoomSightNo(p.Pos)))
									orderby (p.Pos - Pos).GetStepNum(), p.Priority
									select p;
					detectHero = searchs.FirstOrDefault();
				}
			}
			return detectHero;
		}

		/// <summary>
		/// 通常攻撃を行う。
		/// </summary>
		/// <param name="target">攻撃対象</param>
		private void NormalAttack(CharacterBase target)
		{
			// A null target does nothing. Damage comes from GetAttackDamage, and the enemy's sword
			// from its status.
			if (target != null)
			{
				DungeonCharacter.sNormalAttack.Initialize(
						this,
						target,
						GetAttackDamage(target, null)
						);
				this.Attack(
                        DungeonCharacter.sNormalAttack,
						_status.Sword, null
						);
			}
		}

		/// <summary>
		/// スキル攻撃を行う。
		/// </summary>
		/// <param name="target">攻撃対象</param>
		private void SkillAttack(CharacterBase target)
		{
			string name = GameMain.I.TextManager.GetText(_status.SkillData.Name);

			switch (_status.SkillData.Combination)
			{
				case Combination.All:
					// The All combination applies every non-None function as a separate attack. A
					// zero Param falls back to the enemy's skill Param, and a NormalAttack
					// function uses the computed damage instead.
					for (int i = 0; i < _status.SkillData.Func.Length; ++i)
					{
						var func = _status.SkillData.Func[i];
						if (func.Type != FunctionType.None)
						{
							if (func.Param == 0)
							{ func.Param = _status.EnemyData.Skill.Param; }

							if (func.Type == FunctionType.NormalAttack)
							{ func.Param = (short)GetAttackDamage(target, null); }

							DungeonCharacter.sNormalAttack.Initialize(this, target, func, name);
							this.Attack(DungeonCharacter.sNormalAttack, _status.Sword, null);
						}
					}
					break;
				case Combination.Random:
					int count = 0;
					foreach (var i in _status.SkillData.Func)
					{ if (i.Type != FunctionType.None) { ++count; } }
					// The picked index counts only the non-null entries but indexes the whole
					// array, so it assumes non-null functions come first.
					// The check-only pass picks the index and the real pass reuses it.
					if (DungeonCharacter.sNormalAttack.IsCheckOnly)
					{ _skillRandomIndex = GameMain.I.Random.Next(0, count - 1); }
					// Uses the index stored by the check-only pass, so both passes apply the same
					// function.
					var f = _status.SkillData.Func[_skillRandomIndex];
					if (f.Param==0)
					{ f.Param = _status.EnemyData.Skill.Param; }
					DungeonCharacter.sNormalAttack.Initialize(this, target, f, name);
					this.Attack(DungeonCharacter.sNormalAttack, _status.Sword, null);
					break;
			}
		}

		/// <summary>
		/// ダメージを受ける。
		/// </summary>
		/// <param name="damage">ダメージ</param>
		/// <param name="attacker">攻撃元</param>
		public override void Damage(int damage, CharacterBase attacker)
		{
			// A negative damage value wakes an enemy whose sleep is not a condition, restarts its
			// animation, and clears Bind before the base handles the damage.
			if (damage < 0)
			{
				if (_status.IsSleep && !_status.CheckCondition(ConditionType.Sleep))
				{
					_status.IsSleep = false;
					Visual.IsPlaying = true;
				}
				if (_status.CheckCondition(ConditionType.Bind))
				{
					_status.RecoveryCondition(ConditionType.Bind);
				}
			}
			base.Damage(damage, attacker);
		}

		/// <summary>
		/// 死亡処理
		/// </summary>
		public override void Die()
		{
			// The Die ability runs before base.Die, so a fixed player is released and the disguise
			// removed first. Only the first carried item drops, and it is disposed when it cannot
			// be placed.
			ExertAbility(AbilityTiming.Die);
			
			base.Die();
			
			if (0 < _status.ItemNum)
			{
				ItemObject item = new ItemObject(_status.GetItem(0), Map);
				if (item.SetPosition(this, Pos))
				{
					MapObjectManager.Add(item);
				}
				else
				{
					item.Dispose();
				}
			}
		}

		/// <summary>
		/// 攻撃ダメージ算出
		/// </summary>
		/// <param name="target">攻撃する相手</param>
		/// <param name="weapon">使用する武器</param>
		/// <returns>与えるダメージ量</returns>
		public override int GetAttackDamage(CharacterBase target, IItem weapon)
		{
			// The weapon argument is ignored; damage depends only on this enemy's attack points
			// and the target's defense.
			return DungeonExpression.EnemyAttack(Status.AttackPt, target.Status.DefensePt);
		}

		// アビリティ
		private void ExertAbility(AbilityTiming timing)
		{
			switch (_status.EnemyData.Ability)
			{
				// アビリティ：固定
				case Ability.Fix:
					if (timing == AbilityTiming.Turn)
					{
						bool isCanceled = false;
						// プレイヤーが近くにいるなら固定を解除する
						if (_fixCharacter != null)
						{
							_fixCharacter.Status.IsFixed = false;
							_fixCharacter = null;
							isCanceled = true;
						}

						// プレイヤーを検知していたら固定する
						if (_detectHero != null)
						{
							if ((_targetPos - this.Pos).GetStepNum() <= 1)
							{
								var dir = NormalizeStepToDirection(_targetPos - _pos);
								if (CanProgress(dir))
								{
									if (_detectHero.Status.IsFixed == false || _fixCharacter != null)
									{
										if (!isCanceled)
										{
											Message(TextD.Effect_046, Name);
											PlaySound(SeID.se03);
										}
										_detectHero.Status.IsFixed = true;
										_fixCharacter = _detectHero;
									}
								}
							}
						}
					}

					// On death any player this enemy still holds is released.
					if (timing == AbilityTiming.Die)
					{
						// 固定解除
						if (_fixCharacter != null)
						{
							_fixCharacter.Status.IsFixed = false;
						_fixCharacter = null;
					}
					}
					break;

				// アビリティ：化ける
				case Ability.Mimic:
					if (timing == AbilityTiming.Init)
					{
						// Picks one of the icon cuts 0..21 as the disguise. While
						// disguised, the enemy stays fixed and cannot be targeted until its first
						// attack.
						int cut = GameMain.I.Random.Next(0, 21);
						Mimic((IconSymbolCut)cut);
						Status.IsFixed = true;
						Status.IsNoTargeting = true;
						break;
					}

					// The first attack drops the disguise and makes the enemy movable and
					// targetable again.
					if (timing == AbilityTiming.Attack)
					{
						MimicOff();
						_status.IsFixed = false;
						Status.IsNoTargeting = false;
						break;
					}

					if (timing == AbilityTiming.Die)
					{
						MimicOff();
						break;
					}
					break;

				// アビリティ：透明
				case Ability.Transparent:
					// Visibility is recomputed every frame: the enemy is shown only while a
					// detected player has good eyes, and is hidden otherwise.
					if (timing == AbilityTiming.Always)
					{
						bool show = false;
						if (_detectHero != null)
						{	// 検知したプレイヤーの目が良ければキャラクターが見える
							show = _detectHero.Status.IsGoodEye;
						}
						Status.IsVisible = show;
						_renderer.IsVisible = show;
					}
					break;
			}
		}

		/// <summary> 特殊能力タイミング </summary>
		private enum AbilityTiming
		{
			Init,		// 初期化
			Always,		// 常時
			Turn,		// ターンの開始
			Attack,		// 攻撃前
			Die			// 死亡
		}
	}
}
