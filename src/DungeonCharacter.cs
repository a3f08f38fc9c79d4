/*
 * Adds floor-aware behavior to characters in a dungeon. The floor's map drives room membership:
 * SetPosition and Move recompute BelongRoomNo, and Sight uses it to pick the visible rectangle.
 * Update advances conditions before the base update, and FinishTurn runs the conditions' turn
 * countdown before the base finishes the turn. Messages and silent mode go through DungeonManager
 * and the game's message window.
 */
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    /// <summary>
    /// ダンジョン土キャラクター
    /// </summary>
    public abstract class DungeonCharacter : CharacterBase
    {
        static protected AttackInformation sNormalAttack = new AttackInformation();

        /// <summary>
        /// Floor this character belongs to. DungeonMap reads its map.
        /// </summary>
        protected FloorManager _floor;

        /// <summary>
        /// マップデータへアクセスする
        /// </summary>
        public DungeonMapData DungeonMap
        {
            get { return _floor.Map; }
        }

        /// <summary>
        /// ダメージ量の算出
        /// </summary>
        public abstract int GetAttackDamage(CharacterBase target, IItem weapon);

        /// <summary>
        /// プレイヤー視点で無音モードか
        /// </summary>
        public override bool IsSilentMode
        {
            // Stored on DungeonManager, so setting it on one character changes it for every
            // dungeon character.
            get { return DungeonManager.I.IsSilentMode; }
            set { DungeonManager.I.IsSilentMode = value; }
        }

        /// <summary>
        /// 自身の視点から見える視界
        /// </summary>
        public rRecti Sight
        {
            get
            {
                // A torch wins over blindness because it is tested first. For example, at (10,10)
                // the rectangle starts at (3,3) and is 14 by 14.
                if (this.Status.HasTorch)
                {
                    return new rRecti(_pos.x - 7, _pos.y - 7, 14, 14);
                }
                if (this.Status.IsBlind)
                {
                    return new rRecti(_pos.x, _pos.y, 1, 1);
                }
                // Outside a room the view is the 3 by 3 block around the character; inside a room
                // it is the whole room rectangle.
                if (BelongRoomNo < 0)
                {
                    return new rRecti(_pos.x - 1, _pos.y - 1, 3, 3);
                }
                var room = DungeonMap.GetRoomRect(BelongRoomNo);
                return room;
            }
        }

        /// <summary>
        /// 指定した位置に進入できるか
        /// </summary>
        /// <param name="pos">進入先</param>
        /// <returns>進入できるか</returns>
        public override bool CanEnter(TilePos pos)
        {
            // An occupied tile blocks entry unless the occupant is on the same team, not fixed in
            // place, and has not ended its turn.
            var chara = CharaManager.GetObjectAtPos(pos);
            if (chara != null)
            {
                if (!FriendTeam(chara) || chara.IsFixPos || chara.IsTurnEnd)
                {
                    return false;
                }
            }
            // Terrain rules: water admits all but Land movers, land admits all but Water movers,
            // and any other tile admits only Through movers.
            if (Map.IsWater(pos))
            {
                return MoveType != MoveType.Land;
            }
            if (Map.IsLand(pos))
            {
                return MoveType != MoveType.Water;
            }
            return MoveType == MoveType.Through;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">キャラクタID</param>
        /// <param name="floor">所属してるフロア</param>
        public DungeonCharacter(int id, FloorManager floor) : base(id)
        {
            // -1 means no room until SetPosition or Move looks one up.
            BelongRoomNo = -1;
            _floor = floor;
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        public override void Update(float dt)
        {
            Status.Condition.Update(dt);
            base.Update(dt);
        }

        /// <summary>
        /// このターンにやることは終わり
        /// </summary>
        public override void FinishTurn()
        {
            // Condition countdowns, poison ticks and expirations happen here, at the end of this
            // character's turn and before the base finishes it.
            Status.Condition.Turn();
            base.FinishTurn();
        }

        /// <summary>
        /// 位置設定
        /// </summary>
        /// <param name="pos">位置</param>
        public override void SetPosition(TilePos pos)
        {
            base.SetPosition(pos);

            // The room number is recomputed for the new tile, and Sight depends on it.
            BelongRoomNo = Map.GetRoomNo(pos);
            // Resets the renderer to its waiting pose facing Dir.
            CurrentRenderer.Wait(Dir);
        }

        /// <summary>
        /// 方位を変更し、正面を誰もいない状態にする
        /// </summary>
        public override void TurnAround(Direction dir)
        {
            base.TurnAround(dir);
            CurrentRenderer.Wait(Dir);
        }

        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="step">移動先</param>
        /// <returns>移動できたか</returns>
        public override bool Move(TilePos step)
        {
            // A fixed character refuses every move before the base is consulted.
            if (Status.IsFixed)
            {
                return false;
            }
            var ret = base.Move(step);
            if (ret)
            {
                int room = Map.GetRoomNo(_pos);
                BelongRoomNo = room;
                // While a backup is being loaded, the render position is set straight to the
                // tile's render position.
                if (DungeonManager.I.IsLoadingBackup)
                {
                    SetPosition(Pos, Map.GetRenderPos(_pos));
                }
            }
            return ret;
        }

        /// <summary>
        /// 死亡
        /// </summary>
        public override void Die()
        {
            base.Die();
            CurrentRenderer.Die();
        }

        /// <summary>
        /// 人のセリフ(客観的言葉 画面下に表示)
        /// </summary>
        /// <param name="textid">セリフ(TextC)</param>
        /// <param name="args">追加情報</param>
        public override void Message(TextC textid, params object[] args)
        {
            // Nothing is shown while a backup is loading or in silent mode. Otherwise the window
            // opens, closes itself after 2.5 seconds, and the text is added in scroll mode.
            if (!DungeonManager.I.IsLoadingBackup && !IsSilentMode)
            {
                GameMain.I.MessageWindow.Open(false);
                GameMain.I.MessageWindow.AutoClose(2.5f);
                GameMain.I.MessageWindow.AddMessageNowait(textid, MessageWindow.SetType.Scroll, args);
            }
        }

        /// <summary>
        /// 人のセリフ(主観的言葉)
        /// </summary>
        /// <param name="textid">セリフ(TextD)</param>
        /// <param name="args">追加情報</param>
        public override void Message(TextD textid, params object[] args)
        {
            if (!DungeonManager.I.IsLoadingBackup && !IsSilentMode)
            {
                GameMain.I.MessageWindow.Open(false);
                GameMain.I.MessageWindow.AutoClose(2.5f);
                // The text is already formatted with args here, so an empty argument array is
                // passed on.
                GameMain.I.MessageWindow.AddMessageNowait(GameMain.I.TextManager.GetText(textid, args), MessageWindow.SetType.Scroll, new object[0]);
            }
        }

        /// <summary>
        /// カメラを触るキャラクターの位置に合わせる
        /// </summary>
        protected override void FollowCamera()
        {
            // Keeps the camera's current orthographic width and height, centered on RenderPos. The
            // vertical bounds pass Y plus half the height first, then Y minus half the height.
            AttachCamera.SetOrthographic(RenderPos.X - AttachCamera.OrthoRect.width / 2, RenderPos.X + AttachCamera.OrthoRect.width / 2,
                 RenderPos.Y + AttachCamera.OrthoRect.height / 2, RenderPos.Y - AttachCamera.OrthoRect.height / 2, AttachCamera.Near, AttachCamera.Far);
        }
    }
}
