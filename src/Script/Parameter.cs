using Alvanix.rLib;

namespace JaldaVel.Script
{
    /// <summary>
    /// スクリプトのパラメータのクラスです。
    /// </summary>
    public struct Parameter
    {
        // 種類
        private byte _semantics;
        
        // 値
        private byte _value;
        
        /// <summary>
        /// 種類
        /// </summary>
        /// <value>種類</value>
        public Semantics Semantics
        {
            // An unset parameter has a semantics byte of 0 and reads as that enum value.
            get{ return (Semantics)_semantics; }
        }
        
        /// <summary>
        /// 値
        /// </summary>
        /// <value>値</value>
        public byte Value
        {
            // The value is an index into ScriptData.Params rather than the operand itself.
            get{ return _value; }
        }
        
        /// <summary>
        /// 値を設定します
        /// </summary>
        /// <param name="s">種類</param>
        /// <param name="v">値</param>
        public void Set(byte s , byte v)
        {
            _semantics = s;
            _value = v;
        }
    }
}
