/*
 * Represents a trap on the map whose sprite stays hidden until it is found by stepping on it or by
 * a search. When a valid trap is stepped on, it rolls against its probability. On success it runs
 * each of its functions as an attack on the stepping character, letting the worn shield and then
 * the ring act on the attack first. If any attack stays valid, the trap's script may start. A
 * non-negative use count is spent on each trigger. The sprite's visibility, including a mimic
 * sprite, is kept in step with IsFound.
 */
using System;
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;
using JaldaVel.Sound;
using Sce.PlayStation.Core;

namespace JaldaVel
{
    /// <summary>
    /// トラップを扱うMapObject
    /// </summary>
    public class TrapObject : MapObjectBase  , IDisposable
    {
        TrapData _data;
        bool _isFound;

        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// 名前
        /// </summary>
        public override string Name
        {
            get
            {
                return GameMain.I.TextManager.GetText(_data.Name);
            }
        }

        /// <summary>
        /// マップでの色
        /// </summary>
        public override rVector4 MapColor
        {
            get { return Data.DungeonData.MapTrapColor; }
        }

        public bool IsFound
        {
            get { return _isFound; }
            set
            {
                // Only a real change touches the sprite, so repeated finds do nothing extra.
                if (_isFound != value)
                {
                    if (Sprite != null)
                    {
                        Sprite.IsVisible = value;
                    }

                    _isFound = value;
                }
            }
        }

        IconSymbolCut _spriteNo;
        protected override int SpriteNo
        {
            get { return (int)_spriteNo; }
            set { _spriteNo = (IconSymbolCut)value; }
        }

        public TrapObject(TrapID type, TrapData data, MapData map)
            : base(ObjectType.Trap, (int)type, map)
        {
            _data = data;
            IsValid = true;
            Scale = 1.0f;
            _spriteNo = _data.Icon;
        }

        /// <summary>
        /// ステップスクリプトを実行する
        /// </summary>
        public override bool OnStep(CharacterBase chara, bool dash)
        {
            if (IsValid)
            {
                // Stepping reveals the trap even if the roll below fails, and true is returned
                // only when it fires.
                IsFound = true;

                // A name id of zero or below skips the message.
                if (0 < (int)_data.Name)
                {
                    chara.Message(TextD.Trap_OnStep, Name);
                }

                // Next(0, 99) gives 0 to 99, so a Probability of 100 always fires and 0 never
                // does.
                if (GameMain.I.Random.Next(0, 99) < _data.Probability)
                {
                    // Built once and shared by every function in the loop below.
                    IFunction baseF = new FunctionForCharacter(chara, this, chara);
                    bool anyValid = false;
                    foreach (TrapData.Function f in _data.Func)
                    {
                        Data.IFunction func = f;
                        AttackInformation attack = new AttackInformation(null, chara, func, Name);

                        // Functions of type None skip the shield, ring and recipe stages. They
                        // still go through attack.Execute, and their IsValid still counts toward
                        // anyValid.
                        if (func.Type != FunctionType.None)
                        {
                            // Shield functions run in order and stop at the first one that leaves
                            // the attack invalid. The ring is consulted only if the attack is
                            // still valid afterwards.
                            if (chara.Status.Shield != null)
                            {
                                IFunction f2 = new FunctionForAttack(chara.Status.Shield, chara, attack);
                                Shield s = chara.Status.Shield.ItemData;
                                foreach (Shield.Function sf in s.Func)
                                {
                                    if (sf.Type != FunctionType.None)
                                    {
                                        f2.Execute(sf);
                                        if (!attack.IsValid)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            if (chara.Status.Ring != null && attack.IsValid)
                            {
                                IFunction f2 = new FunctionForAttack(chara.Status.Ring, chara, attack);
                                Ring s = chara.Status.Ring.ItemData;
                                foreach (Ring.Function sf in s.Func)
                                {
                                    if (sf.Type != FunctionType.None)
                                    {
                                        f2.Execute(sf);
                                        if (!attack.IsValid)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            if (attack.IsValid)
                            {
                                // Called only for attacks that are still valid after both shield
                                // and ring.
                                chara.RecipeFunction(attack, null);
                            }
                        }

                        attack.Execute(baseF);

                        // Records whether at least one attack was still valid after Execute; this
                        // decides whether the script may start.
                        anyValid |= attack.IsValid;
                    }


                    if(anyValid)
                    {
                        // The script is skipped while a backup loads, but the use count below is
                        // still spent.
                        if(!DungeonManager.I.IsLoadingBackup)
                        {
                            // Target is set before the script id is checked, so it changes even
                            // when the trap has no script.
                            GameMain.I.ScriptManager.Target = chara;
                            if (0 < (int)_data.Script)
                            {
                                GameMain.I.ScriptManager.LoadAndStart(_data.Script, false);
                            }
                        }
                    }
                    // Times 2 allows two triggers: 2 becomes 1 and the trap stays valid, then 1
                    // becomes 0 and IsValid is cleared. A count of 0 also ends after one trigger,
                    // and negative counts never run out.
                    if( 0 <= _data.Times)
                    {
                        if (--_data.Times <= 0)
                        {
                            IsValid = false;
                        }
                    }
                    
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// サーチスクリプトを実行する
        /// </summary>
        public override bool OnSearch(CharacterBase chara)
        {
            // Searching only reveals the trap; it never triggers it and always reports handled.
            IsFound = true;
            return true;
        }

        public override void SetSprite(CutSprite cutsp)
        {
            base.SetSprite(cutsp);
            if (Sprite != null)
            {
                // A hidden trap's sprite is created and then made invisible straight away.
                Sprite.IsVisible = IsFound;
            }

        }

        public override void Mimic(IconSymbolCut spriteno)
        {
            base.Mimic(spriteno);
            // After Mimic, Sprite returns the mimic, so an unfound trap's mimic stays hidden.
            Sprite.IsVisible = IsFound;
        }

        public override void MimicOff()
        {
            base.MimicOff();
            // After MimicOff, Sprite is the real sprite again, which the base class made visible.
            // This hides it again if the trap is still unfound.
            Sprite.IsVisible = IsFound;            
        }
    }
}
