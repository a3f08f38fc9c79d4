/*
 * Bundles an attacker, a target and a function record so that a caller-supplied IFunction handler
 * can either apply an attack or only test whether it would land. Both parameterised constructors
 * chain to the parameterless one, which sets CheckHit and CheckEffect to true, and then call
 * Initialize; Initialize can also be called again to reuse an instance. CheckHit and IsCheckOnly
 * must be set before Initialize, because it reads them to choose between the real function and a
 * MissAttack record with value 0. Execute sends the record to func.Check when IsCheckOnly is set
 * and stores the result in CheckHit; otherwise it calls func.Execute. A failed check therefore
 * makes the next non-check Initialize on the same instance produce a miss.
 */
using JaldaVel.Data;
using Alvanix.rLib;

namespace JaldaVel
{
    //generator function実行時に必要な情報をまとめる
    public class AttackInformation
    {
        string _attackName;
        public string Name
        {
            get
            {
                // With no stored name, the string form of Function.Type is returned. The
                // damage-only Initialize clears _attackName, so those attacks are named after
                // their function type.
                if (_attackName == null)
                {
                    return Function.Type.ToString();
                }
                return _attackName;
            }
        }

        ///<summary>ペアどちらかが不在orペア間定義外ならfalse</summary>
        public bool IsValid { get; set; }

        /// <summary>攻撃者</summary>
        public CharacterBase Attacker { get; protected set; }

        /// <summary>攻撃対象</summary>
        public CharacterBase Target { get; protected set; }

        /// <summary>functionの参照</summary>
        public Data.IFunction Function { get; protected set; }

        /// <summary>攻撃結果取得のみ</summary>
        public bool IsCheckOnly { get; set; }

        ///<summary>ダメージ判定があるか</summary>
        public bool CheckHit { get; set; }

        ///<summary>状態変化判定があるか</summary>
        public bool CheckEffect { get; set; }

        /// <summary>コンストラクタ</summary> 
        public AttackInformation()
        {
            // Both flags start true so a fresh instance applies damage and effects. The chained
            // constructors depend on this running before Initialize reads CheckHit.
            CheckEffect = CheckHit = true;
        }

        /// <summary>コンストラクタ
        /// <param name="attacker">攻撃する側</param>
        /// <param name="target">攻撃される側</param>
        /// <param name="function">enemy・condition・item用テーブルのどれか</param>
        /// <param name="attackName">攻撃名</param>
        /// </summary> 
        public AttackInformation(CharacterBase attacker, CharacterBase target, Data.IFunction function, string attackName) : this()
        {
            Initialize(attacker, target, function, attackName);
        }

        public AttackInformation(CharacterBase attacker, CharacterBase target, int damage) : this()
        {
            Initialize(attacker, target, damage);
        }

        /// <summary>初期化 インスタンス使い回しのため
        /// <param name="attacker">攻撃もとキャラ</param>
        /// <param name="target">攻撃対象キャラ</param>
        /// <param name="function">functionタイプ個別実行するなら</param>
        /// </summary>
        public void Initialize(CharacterBase attacker, CharacterBase target, Data.IFunction function, string attackName)
        {
            IsValid = true;
            Attacker = attacker;
            Target = target;
            _attackName = attackName;
            // IsCheckOnly keeps the real function even when CheckHit is false, so a check pass
            // always tests the actual attack. Outside check mode, a CheckHit left false by an
            // earlier check turns the attack into a MissAttack with value 0.
            if (CheckHit || IsCheckOnly)
            {
                Function = function;
            }
            else
            {
                Function = new FunctionInfo(FunctionType.MissAttack, 0);
            }
        }

        /// <summary>初期化 インスタンス使い回しのため
        /// <param name="attacker">攻撃もとキャラ</param>
        /// <param name="target">攻撃対象キャラ</param>
        /// <param name="damage">ダメージ量</param>
        /// </summary>
        public void Initialize(CharacterBase attacker, CharacterBase target, int damage)
        {
            IsValid = true;
            Attacker = attacker;
            Target = target;
            _attackName = null;
            if (CheckHit || IsCheckOnly)
            {
                // damage is narrowed to short, so only values from -32768 to 32767 arrive
                // unchanged.
                Function = new FunctionInfo(FunctionType.NormalAttack, (short)damage);
            }
            else
            {
                Function = new FunctionInfo(FunctionType.MissAttack, 0);
            }
        }

        /// <summary>do攻撃
        /// <param name="func">实行功能状態・キャラ・Item</param>
        /// <returns>効果がなければfalse</returns>
        /// </summary>
        public bool Execute(IFunction func)
        {
            bool ret = false;
            // In apply mode, an invalid pair returns false without calling func. In check mode, an
            // invalid pair clears CheckEffect and leaves CheckHit as it was.
            if (!IsCheckOnly)
            {
                if (IsValid)
                {
                    ret = func.Execute(Function);
                }
                else
                {
                    ret = false;
                }
            }
            else
            {
                if (IsValid)
                {
                    // The check result is written into CheckHit as well as returned. A later
                    // Initialize reads it to decide whether the attack becomes a miss.
                    ret = CheckHit = func.Check(Function);
                }
                else
                {
                    ret = CheckEffect = false;
                }
            }
            return ret;
        }

        /// <summary>do攻撃
        /// <param name="func">实行功能状態・キャラ・Item</param>
        /// <returns>効果がなければfalse</returns>
        /// </summary>
        public bool Execute(IFunction func, Data.IFunction fdata)
        {
            // Same dispatch as the other overload, but fdata is evaluated instead of the stored
            // Function, so a MissAttack chosen by Initialize does not apply here. In check mode
            // the result still lands in CheckHit, and an invalid pair still clears CheckEffect.
            bool ret = false;
            if (!IsCheckOnly)
            {
                if (IsValid)
                {
                    ret = func.Execute(fdata);
                }
                else
                {
                    ret = false;
                }
            }
            else
            {
                if (IsValid)
                {
                    ret = CheckHit = func.Check(fdata);
                }
                else
                {
                    ret = CheckEffect = false;
                }
            }
            return ret;
        }
    }
}
