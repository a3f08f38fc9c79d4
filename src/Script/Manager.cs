/*
 * Runs a loaded script a step at a time. Lines are grouped by the Stack counts Analyzer set, and
 * FuncActive runs every Active or Wait line of the group at ActiveLineNo, moving to the next group
 * only once all of its lines are Finish. Each line is read as a sequence of typed parameters
 * through the script.Pos cursor, giving flag assignments, If conditions, Goto to a Label line, and
 * calls into script.Functor. All run state lives in the ScriptData, so the Manager only holds its
 * Analyzer.
 */
using System.Diagnostics;

using Alvanix.rLib;

namespace JaldaVel.Script
{
    public class Manager
    {
        /// <summary>
        /// 動作状態
        /// </summary>
        public enum State
        {
            /// <summary>
            /// None when no line is active (ActiveLineNo below 1, as after Dispose); Break when a
            /// line set one of the listed LoadEnd transitions; Finish when ActiveLineNo has passed
            /// the last line; Busy otherwise.
            /// </summary>
            None = 0,
            Busy,
            Break,
            Finish,
        }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        public Manager()
        {
            _analyzer = new Analyzer();
        }

        /// <summary>
        /// 読み込みと初期化を行います
        /// </summary>
        /// <returns>成功すれば読み込んだデータ、失敗すればnull</returns>
        /// <param name="src">読み込むファイルのデータバッファ</param>
        public ScriptData Load( rDataBuffer src )
        {
            ScriptData script = new ScriptData();
            return _analyzer.Load( src, script );
        }

        /// <summary>
        /// スクリプトの読み込みを終了します
        /// </summary>
        public void Unload( ScriptData script )
        {
            script.Dispose();
        }

        /// <returns>動作状態</returns>
        public State FuncActive( ScriptData script, float delta )
        {
            script.DeltaTime = delta;

            // ActiveLineNo is 1-based and is expected to name a group's first line, whose Stack
            // gives the number of lines in the group.
            int active_no = script.ActiveLineNo-1;
            if ( active_no < 0 )
            {
                return State.None;
            }

            Sentence active_line = script.Sentences[ active_no ];
            int stack = script.Sentences[ active_no ].Stack;

            // Reset on each call, so only a Goto run during this call causes a jump.
            script.Goto = -1;

            int finish = 0;
            for ( int i = 0; i < stack; i++ )
            {
                Sentence line = script.Sentences[ active_no + i ];

                if ( line == null )
                {
                    continue;
                }

                // Lines already Finish count toward completing the group without running again;
                // Init lines are skipped and not counted.
                if (line.State != Sentence.EState.Active && line.State != Sentence.EState.Wait)
                {
                    // アクティヴでもなければスタンバイでもなければ終了したフレームか調べる
                    if ( line.State == Sentence.EState.Finish )
                    {
                        finish++;
                    }
                    continue;
                }

                // Every run of a line parses it from its first parameter.
                script.Pos = 0;

                FuncActiveLine( script, line );

                // These transitions return before the group's later lines run in this call.
                if ( script.LoadEnd == Transition.End ||
                     script.LoadEnd == Transition.Staffroll ||
                     script.LoadEnd == Transition.Shop || 
                     script.LoadEnd == Transition.Cook || 
                     script.LoadEnd == Transition.EventWait ||
                     script.LoadEnd == Transition.Save
                      )
                {
                    return State.Break;
                }
                else if ( script.Goto != -1 )
                {
                    // A Goto jumps at once, even when other lines of the group are unfinished;
                    // SetActiveLine then activates the target group.
                    SetActiveLine( script, active_line, script.Goto );
                    return State.Busy;
                }

                if ( line.State == Sentence.EState.Finish )
                {
                    finish++;
                }
            }

            if ( stack == finish )
            {
                if( script.Goto == -1 )
                {
                    SetActiveLine( script, active_line, script.ActiveLineNo + active_line.Stack );
                }
                else
                {
                    SetActiveLine( script, active_line, script.Goto );
                }
            }

            // For example LineNum 5 and ActiveLineNo 6 ends the script.
            if ( script.LineNum < script.ActiveLineNo )
            {
                return State.Finish;
            }

            return State.Busy;
        }

        /// <summary>
        /// フラグ設定を行います
        /// </summary>
        /// <param name="pParam">設定するパラメータ</param>
        /// <param name="line">コールスタック</param>
        private void SetFlag( ScriptData script, ref int pParam, Sentence line )
        {
            // Applies one operator and operand pair to pParam and moves Pos past them. When the
            // parameter at Pos is not a Check it returns without moving Pos, which is how the loop
            // in FuncActiveLine knows to stop.
            if (line.GetType( script.Pos ) != Semantics.Check )
            {
                return;
            }

            int check = script.GetParam( line, script.Pos );
            script.Pos++;
            // The operand is taken as a number or as a flag index depending on its semantics.
            int param = script.GetParam( line, script.Pos );
            int set = 0;
            if ( line.GetType( script.Pos ) == Semantics.Number )
            {
                set = param;
                script.Pos++;
            }
            else if ( line.GetType( script.Pos ) == Semantics.Flag )
            {
                set = script.GetScenarioFlag( param );
                script.Pos++;
            }
            else if ( line.GetType( script.Pos ) == Semantics.Func )
            {
                // CallFunction moves Pos past the function id itself; any further parameters are
                // up to the functor.
                set = CallFunction( script, line );
            }
            else
            {
                return;
            }

            // Operators apply left to right with no precedence: Assign 3, Add 2, Mul 4 gives (3 +
            // 2) * 4 = 20.
            switch ((Operator)check)
            {
            case Operator.Assign:
                pParam = set;
                break;
            case Operator.Add:
                pParam += set;
                break;
            case Operator.Sub:
                pParam -= set;
                break;
            case Operator.Mul:
                pParam *= set;
                break;
            case Operator.Div:
                pParam /= set;
                break;
            default:
                break;
            }
            return;
        }

        /// <summary>
        /// フレームを設定します
        /// </summary>
        /// <param name="line">フレーム情報</param>
        /// <param name="pos">次のフレーム番号</param>
        private void SetActiveLine( ScriptData script, Sentence line, int pos )
        {
            // The guard checks the current group head, not the target, so a head with Stack 0 or
            // less leaves ActiveLineNo unchanged.
            if (line.Stack <= 0)
            {
                return;
            }

            script.ActiveLineNo = pos;

            int next = script.ActiveLineNo-1;
            // A target past the last line activates nothing, and FuncActive then returns Finish; a
            // target earlier in the script sets its lines back to Active, so they run again.
            if ( next < script.Sentences.Length )
            {
                for (int i = 0; i < script.Sentences[next].Stack; i++)
                {
                    script.Sentences[next+i].State = Sentence.EState.Active;
                }
            }
        }

        /// <summary>
        /// 演算処理を行います
        /// </summary>
        /// <param name="line">行データ</param>
        private void FuncActiveLine( ScriptData script, Sentence line )
        {
            // A line with no parameter at Pos finishes at once; this also ends the recursion from
            // If when nothing follows the condition.
            if ( line.GetType( script.Pos ) == Semantics.None)
            {
                line.State = Sentence.EState.Finish;
                return;
            }

            // A waiting line with a WaitFunc only polls it: it stays in Wait while the function
            // returns true and finishes on the first false.
            if ( line.State == Sentence.EState.Wait && line.WaitFunc != null )
            {
                if(!line.WaitFunc(script,line))
                {
                    line.WaitFunc = null;
                    line.State = Sentence.EState.Finish;
                }

                return;
            }

            int param = script.GetParam( line, script.Pos );

            switch(line.GetType( script.Pos ))
            {
            case Semantics.Flag:
                // A Flag followed by a Check is an assignment; any other Flag line only finishes.
                if( line.GetParameter(script.Pos+1).Semantics == Semantics.Check )
                {
                    //代入処理
                    script.Pos++;
                    // set starts from the flag's current value, so Add, Sub, Mul and Div combine
                    // with it; a flag holding 10 with Add 3 becomes 13.
                    int set = script.GetScenarioFlag( param );
                    while( script.Pos != -999 )
                    {
                        int old = script.Pos;
                        SetFlag( script, ref set, line );
                        if( old == script.Pos )
                        {
                            break;
                        }
                    }
                    script.SetScenarioFlag( param, set );
                }
                line.State = Sentence.EState.Finish;
                break;
            case Semantics.System:
                switch ((Command)param)
                {
                case Command.If:
                    {
                        // Pos moves past the If command; each clause is an optional ParamStart, a
                        // comparison read by JudgeIfStatement, then ParamEnd, Or or And.
                        script.Pos++;
                        bool isTrue = true;
                        while ( isTrue )
                        {
                            Operator op = (Operator)script.GetParam( line, script.Pos );
                            if (line.GetType( script.Pos ) == Semantics.Check && op == Operator.ParamStart)
                            {
                                script.Pos++;
                            }

                            // &&を連続で解析する
                            isTrue = JudgeIfStatement( script, line );

                            op = (Operator)script.GetParam( line, script.Pos );
                            if ( op == Operator.ParamEnd )
                            {
                                script.Pos++;
                                break;
                            }
                            else if ( op == Operator.Or )
                            {
                                // Or: a true left side skips to the closing ParamEnd; a false one
                                // moves on and the right side decides.
                                if ( isTrue )
                                {
                                    // 成立ならばそれ以下は削除
                                    while ( line.GetType( script.Pos ) != Semantics.Check || op != Operator.ParamEnd )
                                    {
                                        script.Pos++;
                                        op = (Operator)script.GetParam( line, script.Pos );
                                    }
                                    script.Pos++;
                                    break;
                                }
                               script.Pos++;
                               // 不成立ならば右辺を判定する
                               isTrue = true;
                            }
                            else if ( op == Operator.And )
                            {
                                // And: a false left side skips to ParamEnd and the whole condition
                                // is false; a true one goes on to the next comparison.
                                if ( !isTrue )
                                {
                                    // 不成立ならばそれ以下は削除
                                    while ( line.GetType( script.Pos ) != Semantics.Check || op != Operator.ParamEnd )
                                    {

                                        script.Pos++;
                                        op = (Operator)script.GetParam(   line, script.Pos );
                                    }
                                    script.Pos++;
                                    break;
                                }
                                script.Pos++;
                            }
                        }

                        // When the condition holds, the rest of the same line from Pos runs as a
                        // statement by recursion; for example If (flag 3 == 1) Goto 2 jumps only
                        // when flag 3 holds 1.
                        if ( isTrue ) 
                        {
                            FuncActiveLine( script, line );
                        }
                        if (!isTrue)
                        {
                            line.State = Sentence.EState.Finish;
                        }
                    }
                    break;
                case Command.Goto:
                    {
                        line.State = Sentence.EState.Finish;

                        // The parameter after Goto is the label number that GetGoto looks for
                        // among Label lines.
                        script.Pos++;
                        param = script.GetParam( line, script.Pos );
                        GetGoto( script, param );
                    }
                    break;
                case Command.Label:
                case Command.SystemLabel:
                    line.State = Sentence.EState.Finish;
                    break;
                // Groups come from each line's stack count, so these only finish, like labels.
                case Command.Stack:
                case Command.Pop:
                default:
                    // 何もしない
                    line.State = Sentence.EState.Finish;
                    break;
                }
                break;
            case Semantics.Func:
                CallFunction(   script, line );
                break;
            case Semantics.Label:
                line.State = Sentence.EState.Finish;
                break;
            case Semantics.Check:
            case Semantics.Constant:
            case Semantics.Number:
            case Semantics.String:
            default:
                // 何もしない
                line.State = Sentence.EState.Finish;
                break;
            }
        }

        /// <summary>
        /// 関数実行
        /// </summary>
        /// <returns>戻り値</returns>
        /// <param name="line">コールスタック</param>
        private int CallFunction( ScriptData script, Sentence line )
        {
            if ( line.GetType( script.Pos ) != Semantics.Func )
            {
                return -1;
            }
            // The function id is read from the Params table like any value; script.Functor has to
            // be set before any Func line runs.
            int func   =   script.GetParam( line, script.Pos );
            script.Pos++;
            return script.Functor.CallFunction( func, script, line );
        }

        /// <summary>
        /// If文判定
        /// </summary>
        /// <returns>判定結果。成立ならtrue</returns>
        /// <param name="line">コールスタック</param>
        private bool JudgeIfStatement( ScriptData script, Sentence line )
        {
            int op1, op2;

            // Reads a left operand (a Number, or a Flag's current value), a Check operator, then a
            // right operand (Number, Flag or Constant). On success Pos ends just past the right
            // operand; a malformed comparison returns false with Pos part of the way through.
            // Example: Flag 7 holding 4, GEqual, Number 3 gives true.
            int param = script.GetParam( line, script.Pos );

            switch( line.GetType( script.Pos ) )
            {
            case Semantics.Number:
                op1 = param;
                break;
            case Semantics.Flag:
                op1 = script.GetScenarioFlag( param );
                break;
            default:
                // NG
                return false;
            }
            script.Pos++;
            if( line.GetType( script.Pos ) != Semantics.Check )
            {
                // NG
                return false;
            }
            int check = script.GetParam( line, script.Pos );
            script.Pos++;

            param = script.GetParam( line, script.Pos );
            switch( line.GetType( script.Pos ) )
            {
            case Semantics.Number:
                op2 = param;
                break;
            case Semantics.Flag:
                op2 = script.GetScenarioFlag( param );
                break;
            case Semantics.Constant:
                // A Constant is read the same way as a Number, straight from the Params table.
                op2 = script.GetParam( line, script.Pos);
                break;
            default:
                // NG
                return false;
            }
            script.Pos++;

            //識別子によって判定
            switch( (Operator)check )
            {
            case Operator.Equal:    //op1 == op2
                return op1 == op2;
            case Operator.LEqual:   //op1 <= op2
                return op1 <= op2;
            case Operator.GEqual:   //op1 >= op2
                return op1 >= op2;
            case Operator.NotEqual: //op1 != op2
                return op1 != op2;
            case Operator.Less:     //op1 < op2
                return op1 < op2;
            case Operator.Greater:  //op1 > op2
                return op1 > op2;
            default:
                return false;
            }
        }
 
        /// <summary>
        /// 指定したラベル番号に対応するフレーム番号を得る
        /// @pre pLine->enAttr==SYSTEM, script.Prams[0]의 값이 1(Lable)
        /// </summary>
        /// <param name="label_no">Label番号</param>
        private void GetGoto( ScriptData script, int label_no )
        {
            // Only Command.Label lines match, not SystemLabel, and the first match in line order
            // wins; Goto is stored 1-based to match ActiveLineNo. With no match Goto stays -1 and
            // FuncActive goes on normally.
            for( int i = 0; i < script.LineNum; i++ )
            {
                Sentence line = script.Sentences[ i ];
                if( line == null || line.ParameterNum == 0 )
                {
                    continue;
                }

                Semantics attr = line.GetType( 0 );
                if( attr == Semantics.System )
                {
                    if( script.GetParam(line, 0) == (int)Command.Label )
                    {
                        if( script.GetParam(line, 1) == label_no )
                        {
                            script.Goto = i + 1;
                            break;
                        }
                    }
                }
            }
        }

        /// <param name="format">フォーマット文字列</param>
        /// <param name="objs">引数1〜N</param>
        [Conditional("DEBUG_PRINT")]
            public static void Flush(string format, params object[] objs)
        {
            
        }

        /// <param name="format">フォーマット文字列</param>
        /// <param name="objs">引数1〜N</param>
        [Conditional("DEBUG_PRINT")]
            public static void Print(string format, params object[] objs)
        {
            
        }

        /// <summary>
        /// The Manager's only field; scripts are run from their own ScriptData.
        /// </summary>
        private Analyzer _analyzer;
    }
}
