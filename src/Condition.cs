/*
 * Tracks and displays a character's status ailments. ConditionFactory builds the ConditionBase
 * subclass for a ConditionType from the row of the ConditionDB table. ConditionStatus keeps the
 * active list. It calls Develop when a condition is added and Recovery before it removes one, and
 * each subclass switches flags or values on its character in those two hooks. Once per turn,
 * ConditionStatus.Turn lets every condition count down its random duration and then drops the ones
 * that marked themselves invalid. ConditionRenderer reads the same list on each Render and keeps
 * one icon sprite per active type, laid out in a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldaVel.Data;
using Alvanix;
using Alvanix.rLib;

namespace JaldaVel
{
    /// <summary>
    /// 状態異常管理
    /// </summary>
    public class ConditionStatus
    {
        /// <summary>
        /// Active conditions in insertion order. SetCondition removes every entry in the same data
        /// group as a new one before appending it.
        /// </summary>
        private List<ConditionBase> _conditions;        //状態異常リスト

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConditionStatus()
        {
            _conditions = new List<ConditionBase>();
        }

        /// <summary>
        /// Returns the list itself, so callers see later additions and removals. ConditionRenderer
        /// relies on this by re-reading it on each Render.
        /// </summary>
        public IEnumerable<ConditionBase> Conditions
        {
            get { return _conditions; }
        }

        /// <summary>
        /// 状態異常全クリア
        /// </summary>
        public void ClearCondition()
        {
            // Recovery runs on each condition before the list is emptied, so every subclass can
            // undo the flags or speed changes it applied in Develop.
            _conditions.ForEach(c => c.Recovery());
            _conditions.Clear();
        }

        /// <summary>
        /// 指定した状態異常が現在発生しているか
        /// </summary>
        /// <param name="type">状態異常タイプ</param>
        /// <returns>falseでなしtrueであり</returns>
        public bool CheckCondition(ConditionType type)
        {
            // True if any active condition has the type, however many turns it has left.
            return _conditions.Exists(c => (c.Type == type));
        }

        /// <summary>
        /// 状態異常の取得
        /// </summary>
        /// <param name="type">状態異常タイプ</param>
        /// <returns>状態異常、なければnull</returns>
        public ConditionBase GetCondition(ConditionType type)
        {
            // Returns the first match in insertion order, or null when none is active.
            return _conditions.Find(c => (c.Type == type));
        }

        /// <summary>
        /// 指定した状態異常を回復(複数該当時はすべて)
        /// </summary>
        /// <param name="type">状態異常</param>
        /// <returns>該当した状態異常があったか</returns>
        public bool RecoveryCondition(ConditionType type)
        {
            bool ret = false;
            // FindAll returns a separate list, so Remove can shrink _conditions inside this loop
            // without disturbing the enumeration. ret becomes true once any match is removed, and
            // it stays false when the type is absent.
            foreach (var condition in _conditions.FindAll(c => (c.Type == type)))
            {
                condition.Recovery();
                ret |= _conditions.Remove(condition);
            }
            return ret;
        }

        /// <summary>
        /// 状態異常を発動させる
        /// </summary>
        /// <param name="cond">発動した状態異常</param>
        public void SetCondition(ConditionBase cond)
        {
            //同グループに所属する状態異常は削除する
            var group = _conditions.FindAll(c => c.ConditionData.Group == cond.ConditionData.Group);
            // Old same-group entries recover before the new one develops. For example, when Sleep
            // replaces Sleep, the old Recovery clears IsSleep and the new Develop sets it again.
            // In the opposite order the character would end up awake while Sleep is still listed.
            foreach (var c in group)
            {
                c.Recovery();
                _conditions.Remove(c);
            }
            //追加して発動
            _conditions.Add(cond);
            // Develop runs last, once the list already holds the condition. PoisonCondition uses
            // this hook to zero its damage counter.
            cond.Develop();
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="delta">経過時間</param>
        public void Update(float delta)
        {
            // Per-frame hook with the elapsed time. ConditionBase.Update is empty and the
            // subclasses below do not override it.
            foreach (var cond in _conditions)
            {
                cond.Update(delta);
            }
        }

        /// <summary>
        /// ターン経過
        /// </summary>
        /// <returns>状態異常の回復、または新規発生による変化があったか</returns>
        public bool Turn()
        {
            // Each condition counts down its own duration. One that runs out calls Recovery and
            // sets IsValid false inside its own Turn, so the RemoveAll afterwards only drops those
            // entries without a second Recovery.
            foreach (var cond in _conditions)
            {
                cond.Turn();
            }

            //タイムアウトになった状態異常を削除
            _conditions.RemoveAll(c => !c.IsValid);

            return true;
        }
    }

    /// <summary>
    /// 発生している状態異常描画クラス
    /// </summary>
    public class ConditionRenderer : rIRenderer, IDisposable
    {
        /// <summary>
        /// Pairs a UI sprite with the condition type it shows. The sprite stays null when the type
        /// has no icon, yet the entry still marks that type as handled.
        /// </summary>
        private class SpriteData
        {
            public rSprite sprite;
            public ConditionType type;

            public SpriteData(rSprite sp, ConditionType t)
            {
                sprite = sp;
                type = t;
            }
        }

        private ConditionStatus _condition;
        private rDatabase<ConditionData> _db;
        /// <summary>
        /// One entry per displayed type, re-sorted by type value after any change so the icon order
        /// is stable.
        /// </summary>
        private List<SpriteData> _sprites = new List<SpriteData>();

        public ConditionRenderer(ConditionStatus cs)
        {
            _condition = cs;
            // Takes the condition table from the resource manager. Dispose releases it with the
            // matching Free.
            _db = rResourceManager.I.Get<rDatabase<ConditionData>>("ConditionDB", "Dungeon");
        }

        public void Dispose()
        {
            foreach (var s in _sprites)
            {
                GameMain.I.UISprite.DeleteSprite(s.sprite);
            }
            _sprites.Clear();

            // _db is set to null after the Free, so a second Dispose skips the release and only
            // clears an already empty sprite list.
            if (_db != null)
            {
                rResourceManager.I.Free<rDatabase<ConditionData>>("ConditionDB", "Dungeon");
                _db = null;
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        public void Render()
        {
            // flag turns true when any sprite is removed or added, and positions are recomputed
            // only then.
            bool flag = false;
            // now is a lazy query over the live condition list, evaluated again at each use below,
            // so both passes see the current set.
            var now = _condition.Conditions.Select(c => c.Type);
            //どこにもない状況を削除
            var deleteList = _sprites.FindAll(t => !now.Any(type => type == t.type));
            foreach (var s in deleteList)
            {
                GameMain.I.UISprite.DeleteSprite(s.sprite);
                _sprites.Remove(s);
                flag = true;
            }
            //追加されたスプライトの作成
            foreach (var n in now.Where(t => !_sprites.Exists(sp => sp.type == t)))
            {
                // Because Where runs lazily, the Exists check sees types added to _sprites earlier
                // in this same loop. Two conditions of the same type therefore produce one entry.
                rSprite s = null;
                CommonUICut cut = _db.GetData((int)n).Icon;
                // A negative Icon cut means there is no icon. The entry is still stored with a
                // null sprite, so the type is not retried on every Render.
                if ((int)cut >= 0)
                {
                    s = GameMain.I.UISprite.GetSprite((int)cut, rAnchor.At.TopRight, -100.0f, true);
                }
                _sprites.Add(new SpriteData(s, n));
                flag = true;
            }
            //位置合わせ
            if (flag)
            {
                // Sorting by enum value fixes the icon order regardless of when each condition
                // started.
                _sprites.Sort((c1, c2) => (int)c1.type - (int)c2.type);
                // Icons run rightward from x 170 at y 80 in 40-unit steps, and null-sprite entries
                // take no slot. With three entries where the middle one has no icon, the two icons
                // land at 170 and 210.
                float x = 170.0f;
                foreach (var s in _sprites)
                {
                    if (s.sprite != null)
                    {
                        s.sprite.Matrix.M41 = x;
                        s.sprite.Matrix.M42 = 80;
                        s.sprite.IsUpdate = true;
                        x += 40;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 状態異常生成クラス
    /// </summary>
    public class ConditionFactory
    {
        /// <summary>
        /// 状態異常の生成
        /// </summary>
        /// <param name="type">状態異常</param>
        /// <param name="c">影響を受けるキャラクター</param>
        /// <param name="causer">状態異常の原因</param>
        /// <returns>生成した状態異常</returns>
        public static ConditionBase Create(ConditionType type, CharacterBase c, CharacterBase causer)
        {
            // The table is taken and released within this call. Each case passes the row for its
            // own type, indexed by the enum value.
            var db = rResourceManager.I.Get<rDatabase<ConditionData>>("ConditionDB", "Dungeon");
            ConditionBase p = null;
            // A type without a case leaves p null, and that null is returned.
            switch (type)
            {
                case ConditionType.Poison:
                    p = new PoisonCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Sleep:
                    p = new SleepCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Confusion:
                    p = new ConfusionCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Trip:
                    p = new TripCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Blind:
                    p = new BlindCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Seal:
                    p = new SealCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Fear:
                    p = new FearCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Forgetting:
                    p = new ForgettingCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Fast:
                    p = new FastCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Slow:
                    p = new SlowCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Bind:
                    p = new BindCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Invisible:
                    p = new InvisibleCondition(db.GetData((int)type), c, causer);
                    break;
                case ConditionType.Hungry:
                    p = new HungryCondition(db.GetData((int)type), c, causer);
                    break;
            }
            // This Free pairs with the Get above on every path, including the null result.
            rResourceManager.I.Free<rDatabase<ConditionData>>("ConditionDB", "Dungeon");
            return p;
        }
    }

    /// <summary>
    /// 状態異常ベース
    /// </summary>
    public abstract class ConditionBase : rIActor
    {
        protected ConditionData _data;  //状態異常データ
        protected CharacterBase _character; //状態異常を受けるキャラクター
        protected CharacterBase _causer;    //状態異常の原因元
        /// <summary>
        /// Turns left until recovery. A negative value disables the countdown in Turn.
        /// </summary>
        protected int _recoveryTurn;        //回復までのターン

        /// <summary>
        /// 名前取得
        /// </summary>
        public string Name
        {
            // Looked up through the text manager on every read.
            get { return GameMain.I.TextManager.GetText(_data.Name); }
        }

        /// <summary>
        /// 状態異常タイプ
        /// </summary>
        public ConditionType Type
        {
            get; protected set;
        }

        /// <summary>
        /// 状態異常のデータ
        /// </summary>
        public ConditionData ConditionData
        {
            get { return _data; }
        }

        /// <summary>
        /// 有効データか(無効になったら破棄する)
        /// </summary>
        public bool IsValid
        {
            // Cleared only by Turn when the countdown runs out. ConditionStatus.Turn then drops
            // invalid entries.
            get; protected set;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type">状態異常タイプ</param>
        /// <param name="data">状態異常データ</param>
        /// <param name="c">状態異常を受けるキャラクター</param>
        /// <param name="causer">状態異常の原因</param>
        public ConditionBase(ConditionType type, ConditionData data, CharacterBase c, CharacterBase causer)
        {
            Type = type;
            _data = data;
            _character = c;
            _causer = causer;
            // The duration is drawn from the data's two Recovery bounds at construction, before
            // Develop runs. InvisibleCondition overwrites it later.
            _recoveryTurn = GameMain.I.Random.Next(data.Recovery[0], data.Recovery[1]);
            IsValid = true;
        }

        /// <summary>
        /// 発動時呼び出し
        /// </summary>
        public abstract void Develop();

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="delta">経過時間</param>
        public virtual void Update(float delta)
        {
        }

        /// <summary>
        /// ターン終了時に呼び出し
        /// </summary>
        /// <returns>回復しないで続くか</returns>
        public virtual bool Turn()
        {
            // Example: starting at 3, the calls leave 2, then 1, then 0, and the condition
            // recovers on the third call. Starting at 0, it recovers on the first call.
            // InvisibleCondition's -1 skips this block, so it never expires here.
            if (_recoveryTurn >= 0)
            {
                if (--_recoveryTurn <= 0)
                {
                    Recovery();
                    // IsValid goes false after Recovery, so ConditionStatus.Turn can remove the
                    // entry without undoing its effect twice.
                    IsValid = false;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 回復時に呼び出し
        /// </summary>
        public virtual void Recovery()
        {
        }

        /// <summary>
        /// プレイヤー用キャスト
        /// </summary>
        protected DungeonPlayerCharacter Player
        {
            // Null when the affected character is not a DungeonPlayerCharacter.
            get { return _character as DungeonPlayerCharacter; }
        }

        /// <summary>
        /// 敵用キャスト
        /// </summary>
        protected EnemyCharacter Enemy
        {
            // Null when the affected character is not an EnemyCharacter.
            get { return _character as EnemyCharacter; }
        }
    }

    /// <summary>
    /// 毒状態
    /// </summary>
    public class PoisonCondition : ConditionBase
    {
        /// <summary>
        /// Turns left until the next damage tick.
        /// </summary>
        private int _damageTurn;	//ダメージターン経過値

        public PoisonCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Poison, data, c, causer)
        {
        }

        public override void Develop()
        {
            // Starting at zero makes the first Turn deal damage at once.
            _damageTurn = 0;
        }

        public override bool Turn()
        {
            // The base countdown runs first, so on the turn the poison expires it still deals its
            // tick before ConditionStatus removes it.
            var ret = base.Turn();
            if (--_damageTurn <= 0)
            {
                // Example: Param[0] 3, Param[1] 10 and MaxHp 80 deal 8 damage on the first, fourth
                // and seventh turns, since the counter refills to 3 after each tick.
                _damageTurn = _data.Param[0];
                var function = new FunctionInfo(
                    FunctionType.PoisonDamage,
                    (short)(_character.Status.MaxHp * _data.Param[1] / 100.0f)
                );
                // The poisoned character is both attacker and defender, and the condition's name
                // labels the attack.
                var attack = new AttackInformation(_character, _character, function, GameMain.I.TextManager.GetText(_data.Name));
                _character.Defend(attack);
            }
            return ret;
        }
    }

    /// <summary>
    /// 眠り状態
    /// </summary>
    public class SleepCondition : ConditionBase
    {
        public SleepCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Sleep, data, c, causer)
        {
        }

        public override void Develop()
        {
            _character.Status.IsSleep = true;
        }

        public override void Recovery()
        {
            _character.Status.IsSleep = false;
        }
    }

    /// <summary>
    /// 混乱状態
    /// </summary>
    public class ConfusionCondition : ConditionBase
    {
        public ConfusionCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Confusion, data, c, causer)
        {
        }

        public override void Develop()
        {
            _character.Status.IsOutOfControll = true;
        }

        public override void Recovery()
        {
            _character.Status.IsOutOfControll = false;
        }
    }

    /// <summary>
    /// よろめき状態
    /// </summary>
    public class TripCondition : ConditionBase
    {
        public TripCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Trip, data, c, causer)
        {
        }

        public override void Develop()
        {
            // Players get IsTrip, while any other character loses control instead. Recovery clears
            // the same flag by the same test.
            if (_character is DungeonPlayerCharacter)
            {
                _character.Status.IsTrip = true;
            }
            else
            {
                _character.Status.IsOutOfControll = true;
            }
        }

        public override void Recovery()
        {
            if (_character is DungeonPlayerCharacter)
            {
                _character.Status.IsTrip = false;
            }
            else
            {
                _character.Status.IsOutOfControll = false;
            }
        }
    }

    /// <summary>
    /// 盲目状態
    /// </summary>
    public class BlindCondition : ConditionBase
    {
        public BlindCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Blind, data, c, causer)
        {
        }
        public override void Develop()
        {
            _character.Status.IsBlind = true;
        }

        public override void Recovery()
        {
            _character.Status.IsBlind = false;
        }
    }

    /// <summary>
    /// 封印状態
    /// </summary>
    public class SealCondition : ConditionBase
    {
        public SealCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Seal, data, c, causer)
        {
        }
        public override void Develop()
        {
            _character.Status.IsSealed = true;
        }

        public override void Recovery()
        {
            _character.Status.IsSealed = false;
        }
    }

    /// <summary>
    /// 恐怖状態
    /// </summary>
    public class FearCondition : ConditionBase
    {
        public FearCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Fear, data, c, causer)
        {
        }

        public override void Develop()
        {
            _character.Status.IsFear = true;
        }

        public override void Recovery()
        {
            _character.Status.IsFear = false;
        }
    }

    /// <summary>
    /// 物忘れの症状
    /// </summary>
    public class ForgettingCondition : ConditionBase
    {
        /// <summary>
        /// Unknown-item-name data saved in Develop and handed back in Recovery. It stays null for
        /// non-player characters.
        /// </summary>
        private Dictionary<ItemType, string[]> _backup;

        public ForgettingCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Forgetting, data, c, causer)
        {
        }

        public override void Develop()
        {
            if (_character is DungeonPlayerCharacter)
            {
                var player = _character as DungeonPlayerCharacter;
                // The backup is taken before InitUnknownNameData resets the data; otherwise there
                // would be nothing to restore.
                _backup = player.ItemNameManager.BackupUnknownNameData();
                player.ItemNameManager.InitUnknownNameData();
                player.ItemNameManager.ResetItemName();
            }
            else
            {
                // Non-players are sealed instead, using the same IsSealed flag that SealCondition
                // sets and clears.
                _character.Status.IsSealed = true;
            }
        }

        public override void Recovery()
        {
            if (_character is DungeonPlayerCharacter)
            {
                var player = _character as DungeonPlayerCharacter;
                // The saved names go back through PlayerData, then ResetItemName is called again
                // as it was after the reset in Develop.
                player.PlayerData.SetUndefinedItemName(_backup);
                player.ItemNameManager.ResetItemName();
            }
            else
            {
                _character.Status.IsSealed = false;
            }
        }
    }

    /// <summary>
    /// 加速状態
    /// </summary>
    public class FastCondition : ConditionBase
    {
        public FastCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Fast, data, c, causer)
        {
        }

        public override void Develop()
        {

            // Halves the action wait and doubles the animation speed. Recovery applies the
            // inverse.
            _character.Status.ActionWait /= 2;
            _character.AnimeSpeed *= 2;
        }

        public override void Recovery()
        {
            _character.Status.ActionWait *= 2;
            _character.AnimeSpeed /= 2;
        }
    }

    /// <summary>
    /// 減速状態
    /// </summary>
    public class SlowCondition : ConditionBase
    {
        public SlowCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Slow, data, c, causer)
        {
        }

        public override void Develop()
        {
            // Doubles the action wait and halves the animation speed, the mirror of FastCondition.
            _character.Status.ActionWait *= 2;
            _character.AnimeSpeed /= 2;
        }

        public override void Recovery()
        {
            _character.Status.ActionWait /= 2;
            _character.AnimeSpeed *= 2;
        }
    }

    /// <summary>
    /// 束縛状態
    /// </summary>
    public class BindCondition : ConditionBase
    {
        public BindCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Bind, data, c, causer)
        {
        }

        public override void Develop()
        {
            // The flag is touched only when a character is attached, here and in Recovery.
            if (_character != null)
            {
                _character.Status.IsPause = true;
            }
        }

        public override void Recovery()
        {
            if (_character != null)
            {
                _character.Status.IsPause = false;
            }
        }
    }

    /// <summary>
    /// 透明化状態
    /// </summary>
    public class InvisibleCondition : ConditionBase
    {
        public InvisibleCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Invisible, data, c, causer)
        {
        }

        public override void Develop()
        {
            // A negative count makes the base Turn skip its countdown. Invisibility then ends only
            // through RecoveryCondition, ClearCondition or replacement within its group.
            _recoveryTurn = -1;
            _character.Status.IsVisible = false;
            // The character is hidden both in Status and on its renderer. Recovery restores both.
            _character.CurrentRenderer.IsVisible = false;
        }

        public override void Recovery()
        {
            if (_character != null)
            {
                _character.Status.IsVisible = true;
                _character.CurrentRenderer.IsVisible = true;
            }
        }
    }

    /// <summary>
    /// 空腹状態
    /// </summary>
    public class HungryCondition : ConditionBase
    {
        public HungryCondition(ConditionData data, CharacterBase c, CharacterBase causer) : base(ConditionType.Hungry, data, c, causer)
        {
        }

        /// <summary>
        /// Develop and Recovery do nothing. The condition acts only through its presence in the
        /// list and its countdown.
        /// </summary>
        public override void Develop()
        {
        }

        public override void Recovery()
        {
        }
    }
}
