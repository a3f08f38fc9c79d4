/*
 * Holds a loaded script and its run state: the lines, the parameter table that their values index,
 * the strings, and the cursor fields (ActiveLineNo, Pos, Goto, LoadEnd) that Manager changes while
 * running it. Flag reads and writes go through Loader and function calls through Functor, so both
 * must be set before the script runs.
 */
using System;
using System.Collections.Generic;

namespace JaldaVel.Script
{
    public class ScriptData : IDisposable
    {
        public ScriptData()
        {
        }

        /// <summary>
        /// 初期化を行います
        /// </summary>
        public void Init()
        {
            // Needs Sentences already filled; on a new object LineNum is 0 and nothing happens,
            // which is why Analyzer repeats these resets after parsing.
            if( LineNum <= 0 )
            {
                return;
            }

            for( int i = 0; i < LineNum; i++ )
            {
                Sentences[ i ].State = Sentence.EState.Init;
            }

            for(int i = 0; i < Sentences[ 0 ].Stack && i < LineNum; i++ ) {
                Sentences[ i ].State = Sentence.EState.Active;
            }
            ActiveLineNo = 1;
            LoadEnd = Transition.None;
        }

        /// <summary>
        /// リソース開放を行います
        /// </summary>
        public void Dispose()
        {
            Sentences = null;
            Params = null;
            Strings = null;

            LineNum = 0;
            // With ActiveLineNo 0, Manager.FuncActive returns None for this object from then on.
            ActiveLineNo = 0;
            ScpID = -1;
            PackID = -1;
        }

        /// <summary>
        /// 指定した位置に移動します
        /// </summary>
        /// <returns>指定位置から外れれば -1, 一致すれば値</returns>
        /// <param name="line">解析行</param>
        /// <param name="pos">位置</param>
        public int GetParam( Sentence line, int pos )
        {
            // A parameter's Value is an index into Params, not the value itself: Value 4 with
            // Params[4] = 12 returns 12. An empty parameter or an index past the table returns -1.
            Parameter param = line.GetParameter( pos );

            if ( param.Semantics == Semantics.None
                     || param.Value < 0
                     || Params.Length <= param.Value )
            {
                return -1;
            }
            return Params[(int)param.Value];
        }

        /// <summary>
        /// 指定した位置に移動します
        /// </summary>
        /// <returns>指定位置から外れれば -1, 一致すれば値</returns>
        /// <param name="line">解析行</param>
        /// <param name="pos">位置</param>
        public int GetParamWithFlagConvert( Sentence line, int pos )
        {
            Parameter param = line.GetParameter( pos );

            if( param.Semantics == Semantics.None
                     || param.Value < 0
                     || Params.Length <= param.Value )
            {
                return -1;
            }

            // For a Flag parameter the table value is a flag number, so Params[4] = 12 returns
            // Loader.GetFlag(12).
            if( line.GetType( pos ) == Semantics.Flag )
            {
                return GetScenarioFlag( Params[ (int)param.Value ] );
            }

            return Params[ (int)param.Value ];
        }

        /// <summary>
        /// シナリオフラグ取得を行います
        /// </summary>
        /// <returns>フラグの値</returns>
        /// <param name="pos">フラグ番号</param>
        public int GetScenarioFlag(int pos)
        {
            return Loader.GetFlag( pos );
        }

        /// <summary>
        /// シナリオフラグ設定を行います
        /// </summary>
        /// <param name="pos">フラグ番号</param>
        /// <param name="value">フラグの値</param>
        public void SetScenarioFlag( int pos, int value )
        {
            Loader.SetFlag( pos, value );
        }

        public IFunctor Functor { get; set; }
        /// <summary>
        /// ローダー
        /// </summary>
        /// <value></value>
        public ILoader Loader { get; set; }

        /// <summary>
        /// デルタタイム
        /// </summary>
        /// <value></value>
        public float DeltaTime { get; set; }

        public int ScpID;        // シナリオ識別ID
        public int PackID;			// パッケージ識別ID
        public int Wait;					// ウェイトタイマ
        /// <summary>
        /// 1-based number of the first line of the running group; 0 after Dispose.
        /// </summary>
        public int ActiveLineNo;			// アクティブなフレーム
        public int[] Params;				// AnalzyVariable配列
        public string[] Strings;             // 文字列配列
        public int LineNum;			// Code配列の配列数
        public Transition LoadEnd;			// 映像・音源リソース読み込みステータス
        /// <summary>
        /// -1 means no jump; GetGoto sets a 1-based line number.
        /// </summary>
        public int Goto;
        /// <summary>
        /// Index of the next parameter to read in the line being run; Manager sets it to 0 before
        /// each line.
        /// </summary>
        public int Pos;
        public Sentence[] Sentences;                 // スクリプト一行分の情報の配列のポインタ
    }
}
