using System;

namespace JaldaVel.Script
{
    /// <summary>
    /// 実行を行う行情報のクラスです
    /// </summary>
    public class Sentence
    {
        /// <summary>
        /// スクリプトの状態
        /// </summary>
        public enum EState
        {
            Init = 0,
            Active,
            Wait,
            Finish,
        }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        /// <param name="num">パラメータ数</param>
        public Sentence( int num )
        {
            Params = new Parameter[ num ];
        }

        /// <summary>
        /// パラメータを取得します
        /// </summary>
        /// <returns>取得したパラメータ</returns>
        /// <param name="no">パラメータ番号</param>
        public Parameter GetParameter( int no )
        {
            // Out-of-range indices return a default Parameter instead of throwing, so parsers can
            // read past the end safely.
            if ( no < Params.Length )
            {
                return Params[no];
            }

            return new Parameter();
        }

        /// <summary>
        /// パラメータを設定します
        /// </summary>
        /// <param name="no">パラメータ番号</param>
        /// <param name="s">種類</param>
        /// <param name="v">値</param>
        public void SetParameter( int no, byte s, byte v )
        {
            if ( no < Params.Length )
            {
                Params[no].Set( s, v );
            }
        }

        /// <summary>
        /// パラメータの種類を取得します
        /// </summary>
        /// <returns>種類</returns>
        /// <param name="no">パラメータ番号</param>
        public Semantics GetType( int no )
        {
            if ( no < Params.Length )
            {
                return Params[no].Semantics;
            }

            return Semantics.None;
        }

        /// <summary>
        /// Set by functions that need several frames. It returns true while still waiting.
        /// </summary>
        public Func<ScriptData, Sentence, bool> WaitFunc { get; set; }

        /// <summary>
        /// パラメータ数
        /// </summary>
        public int ParameterNum
        {
            get
            {
                return Params.Length;
            }
        }

        /// <summary>
        /// スタック数
        /// </summary>
        public int Stack;
        /// <summary>
        /// フレーム番号
        /// </summary>
        public int Frame;

        /// <summary>
        /// スタック状態
        /// </summary>
        public EState State;

        /// <summary>
        /// 実行パラメータ
        /// </summary>
        private Parameter[] Params;
    }
}
