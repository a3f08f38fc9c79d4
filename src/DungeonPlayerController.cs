/*
 * Turns virtual pad input into the dungeon player's attacks. Attack tries an arrow first, when
 * Shoot was just pressed and an arrow is held; otherwise it asks CanAttack for a sword attack. On
 * success it returns the target and type through the ref arguments, ends the turn and uses the
 * pad. _isAttacking carries over to the next call so that CanAttack can chain step attacks while a
 * direction is held.
 */
namespace JaldaVel {
    class DungeonPlayerController : PlayerController {
        /// <summary>
        /// True only when the previous Attack call started an attack; any failed call clears it.
        /// </summary>
        bool _isAttacking;
        public DungeonPlayerController(DungeonCharacter c, VirtualPad pad) : base(c, pad) { }

        public bool Attack(ref CharacterBase oTarget, ref AttackType oType) {
            // Fear blocks every attack and leaves _isAttacking unchanged.
            if (_chara.Status.IsFear) return false;
            Direction dir = InputToDirection(_pad.Scan, false);
            AttackType type = AttackType.None;

            if (_pad.Trig.Check(VButton.Shoot) && _chara.Status.Arrow != null) {
                type = AttackType.Arrow;
            }
            else {
                // Out of control, the stored direction replaces the pad direction for the sword
                // check.
                if (_chara.Status.IsOutOfControll) dir = _outOfControllDir;
                type = CanAttack(dir);
            }

            if (type != AttackType.None) {
                CharacterBase target = null;
                if (type == AttackType.Sword) {
                    // Only a real direction (Up or later) turns the character before the front
                    // character is read.
                    if (dir >= Direction.Up) _chara.TurnAround(dir);
                    target = _chara.FrontCharacter as DungeonCharacter;
                }
                else if (type == AttackType.Arrow) {
                    TilePos testPos;
                    target = _chara.GetForwardCharacter(out testPos) as DungeonCharacter;
                }
                
                if (target != null && Map.IsWall(target.Pos)) {
                    target = null;
                }

                // Because && binds tighter than ||, a sword attack needs a non-null target on
                // another team that is not Neutral. An arrow always passes, even with a null
                // target.
                if (target != null && _chara.Team != target.Team && target.Team != Team.Neutral || type == AttackType.Arrow) {
                    // Out of control, the sword is re-aimed at the stored direction and takes
                    // whatever object stands there, without the team check.
                    if (type == AttackType.Sword && _chara.Status.IsOutOfControll) {
                        _chara.TurnAround(_outOfControllDir);
                        target = CharaManager.GetObjectAtPos(_chara.DirectionPos(_chara.Dir));
                    }
                    IsTurnEnd = true;
                    oTarget = target;
                    oType = type;
                    _isAttacking = true;
                    _pad.Use();
                    return true;
                }
            }

            _isAttacking = false;
            return false;
        }

        public bool Wait() {
            VButtonData state = _pad.Scan;

            if (state.And(VButton.Attack, VButton.Dash)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The checks run in order: a held Attack with the search lock on, then a fresh Attack
        /// press (which may set the lock), then Fix, then step attack.
        /// </summary>
        protected AttackType CanAttack(Direction dir) {
            // 「押しっぱなしで維持」が作動してたら、方向入力に関わらず攻撃入力を受ける
            if (_searchLock && _pad.Scan.Check(VButton.Attack)) return AttackType.Sword;

            // 中ボタンでの攻撃
            if (_pad.Trig.Check(VButton.Attack)) {
                if (IsEnableLock) _searchLock = true; 
                return AttackType.Sword;
            }

            // Fix only blocks step attacks; the two Attack-button cases above still return Sword.
            if(_pad.Scan.Check(VButton.Fix)) return AttackType.None;

            // ステップ攻撃
            if (GameMain.I.GameData.Option.StepAttack && dir >= Direction.Up && _chara.Status.IsOutOfControll == false && dir == _chara.Dir) {
                CharacterBase front = CharaManager.GetObjectAtPos(_chara.DirectionPos(dir));
                if (front != null) {
                    // 押しっぱなしで連続攻撃
                    if (_isAttacking) return AttackType.Sword;
                    // 方向キーにボタンを重ねた
                    if (InputToDirection(_pad.Trig, false) == dir) return AttackType.Sword;
                }
            }

            return AttackType.None;
        }

    }
}
