/*
 * Parses a compiled script buffer into a ScriptData: a header, a table of 16-bit parameter values,
 * length-prefixed UTF-8 strings, then one parameter list per line. It also groups the lines into
 * frames, the sets of lines that Manager runs together, by setting each line's Stack and Frame.
 */
using System.Collections.Generic;

using Alvanix.rLib;

namespace JaldaVel.Script
{
    /// <summary>
    /// スクリプトファイルの読み込みを行うクラスです
    /// </summary>
    public class Analyzer
    {
        /// <summary>
        /// コンストラクタです
        /// </summary>
        public Analyzer()
        {
        }

        /// <summary>
        /// Returns null when the header gives zero lines or a line has Def.ParameterMax or more
        /// parameters; the passed ScriptData may be partly filled by then.
        /// </summary>
        public ScriptData Load( rDataBuffer src, ScriptData script )
        {
            script.Init();

            rBytesConverter conv = new rBytesConverter( src );

            // ヘッダを解析
            conv.SeekAdd( 8 ); // 8バイトスキップ
            // After the 8 skipped bytes the header holds a UInt16 line count, a byte parameter
            // count, a byte string count, then UInt32 positions of the parameter area and the code
            // area that Seek later jumps to.
            script.LineNum = conv.ToUInt16();
            if( script.LineNum <= 0 )
            {
                return null;
            }
            script.Sentences = new Sentence[ script.LineNum ];
            int param_num = conv.ToByte();
            script.Params = new int[ param_num ];
            int string_num = conv.ToByte();
            uint param_area_pos  = conv.ToUInt32();
            uint code_area_pos  = conv.ToUInt32();

            // パラメータ解析
            conv.Seek( (int)param_area_pos );
            for( int i = 0; i < script.Params.Length; i++ ) {
                script.Params[ i ] = conv.ToInt16();
            }

            // 文字列解析
            if( 0 < string_num )
            {
                script.Strings = new string[ string_num ];
                for( int i = 0; i < string_num; i++ ) {
                    // Each string is one length byte followed by that many bytes of UTF-8.
                    int len = conv.ToUInt8();
                    script.Strings[ i ] = conv.ToUTF8ByFix( len );
                }
            }

            conv.Seek( (int)code_area_pos );

            // 命令を解析
            int frame = 0;
            int stack = 0;
            for( int i = 0; i < script.LineNum; i++ )
            {
                // Each code line has a byte parameter count, a signed stack byte (-1 for no
                // explicit group), then one (semantics, value) byte pair per parameter; the value
                // is an index into script.Params.
                param_num = (int)conv.ToUInt8();

                Sentence line = script.Sentences[ i ] = new Sentence( param_num );
                line.Frame = frame;
                line.Stack = conv.ToInt8();
                // Any stack byte other than -1 restarts the countdown of lines left in the current
                // group.
                if( line.Stack != -1 )
                {
                    stack = line.Stack;
                }

                if( Def.ParameterMax <= param_num )
                {
                    return null;
                }

                for( int j = 0; j < param_num; j++ )
                {
                    line.SetParameter( j, conv.ToUInt8(), conv.ToUInt8() );
                }

                // 文字列表示コマンドの調整
                if( line.GetType( 0 ) == Semantics.String && stack == 0 )
                {
                    // A string line outside any group opens a group of three: itself and the next
                    // two lines.
                    stack = 3;
                    line.Stack = 3;
                }

                // スタック数を補正
                if( stack > 0 )
                {
                    // Inside a group an unmarked line gets Stack 0, and the frame number goes up
                    // when the countdown reaches zero; outside a group an unmarked line becomes a
                    // one-line group. Example: stack bytes 2, -1, -1 give Stack 2, 0, 1 and Frame
                    // 0, 0, 1.
                    if ( line.Stack == -1 )
                    {
                        line.Stack = 0;
                    }
                    stack--;
                    if( stack == 0 )
                    {
                        frame++;
                    }
                }
                else if( line.Stack == -1 )
                {
                    frame++;
                    line.Stack = 1;
                }
            }

            // 命令の初期化処理（全部初期化してから実行する）
            for( int i = 0; i < script.LineNum; i++ )
            {
                // All lines are reset first, so only the first group ends up Active; ActiveLineNo
                // is 1-based.
                script.Sentences[ i ].State = Sentence.EState.Init;
            }
            // 最初のフレームは実行フラグを立てる（念のため最大数までフレームフラグチェック）
            for( int i = 0; i < script.Sentences[ 0 ].Stack && i < script.LineNum; i++ )
            {
                script.Sentences[ i ].State = Sentence.EState.Active;
            }

            script.LoadEnd = Transition.None;
            script.ActiveLineNo = 1;

            return script;
        }
    }
}
