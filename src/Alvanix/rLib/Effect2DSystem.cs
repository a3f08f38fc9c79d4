using System;

namespace Alvanix.rLib
{
    public class Effect2DSystem : IDisposable
    {
        public int MagnifyRate { get; set; }
        private const int EFFECT_LIST_MAX = 10;
        public const int EFFECT_TARGET_PLAYER = 1;
        public const int EFFECT_TARGET_ENEMY = 2;

        private const int RLEFT_ALPHA_NORMAL = 0;
        private const int RLEFT_ALPHA_ADD = 1;
        private const int RLEFT_ALPHA_SUB = 2;

        private const int EFFECT_TEX_MAX = 2;

        private class CutData
        {
            public int ImageNo;
            public rRecti Rect;
        };

        private class rEffectAnimeData
        {
            public int C_Data_ID;
            public int Cut_ID;
            public int Priority;
            public int StartFrame;
            public int EndFrame;
            public int StartTransX;
            public int StartTransY;
            public int EndTransX;
            public int EndTransY;
            public int StartAlpha;
            public int EndAlpha;
            public int AlphaType;
            public int Flip_Kind;
            public int StartRot;
            public int EndRot;
            public int StartScale;
            public int EndScale;
            public int Info_f;
            public int StartTarget;
            public int EndTarget;
            public int Move_f;
            public int TargetMax;
            public int ShiftX;
            public int ShiftY;
        };

        private class FillData
        {
            public int Priority;
            public int StartFrame;
            public int EndFrame;
            public int Red;
            public int Green;
            public int Blue;
            public int StartAlpha;
            public int EndAlpha;
            public rRecti Rect;
        };

        private class SoundData
        {
            public int Frame;
            public int Id;
        };

        private class VibrationData
        {
            public int Frame;
            public int Time;
        };

        private class EffectData : IDisposable
        {
            public rVector2i[] TPlayerPos;
            public float[] TPlayerZ;
            public int TPlayerPosNum;
            public rVector2i[] TEnemyPos;
            public float[] TEnemyZ;
            public int TEnemyPosNum;
            public int SetPos;
            public CutData cutData;
            public int FrameMax;
            public int NowFrame;
            public int InnerFrameCount;
            public int LoopNum;
            public bool SoundFlag;

            public int Ver;
            public int Type;
            public int[] AnimeLineSPos;
            public int[] AnimeLineEPos;
            public int[] FillLineEPos;
            public rEffectAnimeData[] AnimeData;
            public FillData[] FillData;
            public SoundData[] SoundData;
            public VibrationData[] VibData;
            public rVector3 Position;
            public bool IsVisible;
            public int effectID = -1;
            public int[] FillLineSPos;
            public float fillZ;
            public rCamera camera;

            public EffectData()
            {
                NowFrame = EFFECT_FRAME_INIT;
                SoundFlag = true;
                TPlayerPos = new rVector2i[EFFECT_LIST_MAX];
                TEnemyPos = new rVector2i[EFFECT_LIST_MAX];
                TPlayerZ = new float[EFFECT_LIST_MAX];
                TEnemyZ = new float[EFFECT_LIST_MAX];
            }

            public void Dispose()
            {
                TPlayerPosNum = 0;
                TEnemyPosNum = 0;
                NowFrame = EFFECT_FRAME_INIT;
                IsVisible = false;
                effectID = -1;
                TPlayerPos = new rVector2i[EFFECT_LIST_MAX];
                TEnemyPos = new rVector2i[EFFECT_LIST_MAX];
                TPlayerZ = new float[EFFECT_LIST_MAX];
                TEnemyZ = new float[EFFECT_LIST_MAX];
                FillLineSPos = null;
                FillLineEPos = null;
                AnimeLineSPos = null;
                AnimeLineEPos = null;
                AnimeData = null;
                FillData = null;
                SoundData = null;
                VibData = null;
            }
        };



        public bool SystemInit(IEffectResourceLoader loader, IEffectSoundPlayer soundplayer, int effectMax, int layerNum, rTexture[] textures, rDataBuffer systemResource)
        {
            bool ret = true;

            AllRelease();

            _loader = loader;
            _soundPlayer = soundplayer;

            _layerNum = layerNum;
            int subDataNum = layerNum * effectMax;

            //effect banks
            _data = new EffectData[effectMax];
            _subData = new EffectData[subDataNum];

            //texture
            for (int i = 0; i < textures.Length; i++)
            {
                textures[i].SetFilter(rTextureFilterMode.Nearest, rTextureFilterMode.Nearest, rTextureFilterMode.Nearest);
                _textures[i] = textures[i];
            }


            ret &= LoadRectBin(systemResource);

            SpriteData = new rSprite[EFFECT_SPRITE_MAX];
            for (int i = 0; i < EFFECT_SPRITE_MAX; i++)
            {
                // @@@ もしかすると、キャッシュする必要がないかもしれない
                SpriteData[i] = new rSprite(true);
            }

            SpriteCount = 0;

            return ret;
        }

        public void Dispose()
        {
            AllRelease();

            if (SpriteData != null)
            {
                for (int loop = 0; loop < EFFECT_SPRITE_MAX; loop++)
                {
                    SpriteData[loop].Dispose();
                    SpriteData[loop] = null;
                }
                SpriteData = null;
            }

            for (int loop = 0; loop < EFFECT_TEX_MAX; loop++)
            {
                ReleaseImage(loop);
            }
            _layerNum = 0;
            _spritePackage.Dispose();
        }

        public int SetTarget(int no, int type, int x, int y, float z)
        {
            if (_data[no] == null)
            {
                return 0;
            }

            EffectData data = _data[no];

            data.SetPos = 0;
            int index = 0;

            if (type == EFFECT_TARGET_PLAYER)
            {
                data.SetPos = 1;
                if (EFFECT_LIST_MAX <= data.TPlayerPosNum + 1)
                {
                    return data.TPlayerPosNum;
                }

                data.TPlayerPos[data.TPlayerPosNum].x = x;
                data.TPlayerPos[data.TPlayerPosNum].y = y;
                data.TPlayerZ[data.TPlayerPosNum] = z;
                data.TPlayerPosNum++;
                index = data.TPlayerPosNum;
            }
            else if (type == EFFECT_TARGET_ENEMY)
            {
                if (EFFECT_LIST_MAX <= data.TEnemyPosNum + 1)
                {
                    return data.TEnemyPosNum;
                }

                data.TEnemyPos[data.TEnemyPosNum].x = x;
                data.TEnemyPos[data.TEnemyPosNum].y = y;
                data.TEnemyZ[data.TEnemyPosNum] = z;
                data.TEnemyPosNum++;
                index = data.TEnemyPosNum;
            }

            if (data.AnimeData != null)
            {
                for (int i = 0; i < data.AnimeData.Length; i++)
                {
                    if (data.AnimeData[i].Move_f == 0)
                    {
                        data.AnimeData[i].TargetMax = GetTargetMax(data, data.AnimeData[i].StartTarget);
                    }
                    else
                    {
                        data.AnimeData[i].TargetMax = GetTargetMax(data, data.AnimeData[i].EndTarget);
                    }
                }
            }

            for (int i = 0; i < _layerNum; i++)
            {
                int no2 = no * _layerNum + i;
                if (_subData[no2] != null)
                {
                    CopyTarget(_data[no], _subData[no2]);
                }
            }

            return index;
        }

        public void RenewTarget(int no, int target, int type, int x, int y, float z)
        {
            EffectData data = _data[no];

            if (type == EFFECT_TARGET_PLAYER)
            {
                data.TPlayerPos[target].x = x;
                data.TPlayerPos[target].y = y;
                data.TPlayerZ[target] = z;
                return;
            }

            if (type == EFFECT_TARGET_ENEMY)
            {
                data.TEnemyPos[target].x = x;
                data.TEnemyPos[target].y = y;
                data.TEnemyZ[target] = z;
                return;
            }
        }

        public void SetCamera(int no, rCamera camera)
        {
            if (no < 0 || _data.Length <= no)
            {
                return;
            }

            if (_data[no] == null)
            {
                return;
            }

            _data[no].camera = camera;
        }

        public void ReleaseImage(int texNo)
        {
            _textures[texNo] = null;
        }

        public bool Create(int no)
        {
            if (no < 0)
            {
                return false;
            }

            Destroy(no);

            _data[no] = new EffectData();

            return true;
        }


        public bool Destroy(int no)
        {
            if (no < 0)
            {
                return true;
            }

            Unload(no);
            _data[no] = null;

            return true;
        }

        public bool Load(int no, int effectID)
        {
            return Load(no, effectID, true);
        }

        public bool Unload(int no)
        {
            if (no < 0)
            {
                return false;
            }

            EffectData data = _data[no];

            if (data == null)
            {
                return true;
            }

            _loader.Unload(_data[no].effectID);

            for (int i = 0; i < _layerNum; i++)
            {
                ReleaseSubEffect(no * _layerNum + i);
            }

            data.Dispose();

            return true;
        }

        public bool CopyData(int srcId, int destId, int LoopNum)
        {
            EffectData srcData = _data[srcId];
            EffectData destData = _data[destId];

            destData.Ver = srcData.Ver;
            destData.Type = srcData.Type;
            destData.FrameMax = srcData.FrameMax;

            destData.AnimeLineSPos = new int[srcData.AnimeLineSPos.Length];
            destData.AnimeLineEPos = new int[srcData.AnimeLineEPos.Length];
            for (int i = 0; i < destData.AnimeLineSPos.Length; i++)
            {
                destData.AnimeLineSPos[i] = srcData.AnimeLineSPos[i];
                destData.AnimeLineEPos[i] = srcData.AnimeLineEPos[i];
            }

            destData.AnimeData = new rEffectAnimeData[srcData.AnimeData.Length];
            if (destData.AnimeData == null)
            {
                return false;
            }

            for (int i = 0; i < destData.AnimeData.Length; i++)
            {
                destData.AnimeData[i] = new rEffectAnimeData();
                destData.AnimeData[i].Cut_ID = srcData.AnimeData[i].Cut_ID;
                destData.AnimeData[i].Priority = srcData.AnimeData[i].Priority;
                destData.AnimeData[i].StartFrame = srcData.AnimeData[i].StartFrame;
                destData.AnimeData[i].EndFrame = srcData.AnimeData[i].EndFrame;
                destData.AnimeData[i].StartTransX = srcData.AnimeData[i].StartTransX;
                destData.AnimeData[i].StartTransY = srcData.AnimeData[i].StartTransY;
                destData.AnimeData[i].EndTransX = srcData.AnimeData[i].EndTransX;
                destData.AnimeData[i].EndTransY = srcData.AnimeData[i].EndTransY;
                destData.AnimeData[i].StartAlpha = srcData.AnimeData[i].StartAlpha;
                destData.AnimeData[i].EndAlpha = srcData.AnimeData[i].EndAlpha;
                destData.AnimeData[i].AlphaType = srcData.AnimeData[i].AlphaType;
                destData.AnimeData[i].Flip_Kind = srcData.AnimeData[i].Flip_Kind;
                destData.AnimeData[i].StartRot = srcData.AnimeData[i].StartRot;
                destData.AnimeData[i].EndRot = srcData.AnimeData[i].EndRot;
                destData.AnimeData[i].StartScale = srcData.AnimeData[i].StartScale;
                destData.AnimeData[i].EndScale = srcData.AnimeData[i].EndScale;
                destData.AnimeData[i].Info_f = srcData.AnimeData[i].Info_f;
                destData.AnimeData[i].StartTarget = srcData.AnimeData[i].StartTarget;
                destData.AnimeData[i].EndTarget = srcData.AnimeData[i].EndTarget;
                destData.AnimeData[i].Move_f = srcData.AnimeData[i].Move_f;
                destData.AnimeData[i].TargetMax = srcData.AnimeData[i].TargetMax;
                destData.AnimeData[i].C_Data_ID = srcData.AnimeData[i].C_Data_ID < 0 ? -1 : srcData.AnimeData[i].C_Data_ID - srcId * _layerNum + destId * _layerNum;
                destData.AnimeData[i].ShiftX = srcData.AnimeData[i].ShiftX;
                destData.AnimeData[i].ShiftY = srcData.AnimeData[i].ShiftY;
            }


            destData.FillLineSPos = new int[srcData.FillLineSPos.Length];
            destData.FillLineEPos = new int[srcData.FillLineSPos.Length];

            for (int i = 0; i < destData.FillLineSPos.Length; i++)
            {
                destData.FillLineSPos[i] = srcData.FillLineSPos[i];
                destData.FillLineEPos[i] = srcData.FillLineEPos[i];
            }


            destData.FillData = new FillData[srcData.FillData.Length];
            for (int i = 0; i < destData.FillData.Length; i++)
            {
                destData.FillData[i] = new FillData();
                destData.FillData[i].Priority = srcData.FillData[i].Priority;
                destData.FillData[i].StartFrame = srcData.FillData[i].StartFrame;
                destData.FillData[i].EndFrame = srcData.FillData[i].EndFrame;
                destData.FillData[i].Red = srcData.FillData[i].Red;
                destData.FillData[i].Green = srcData.FillData[i].Green;
                destData.FillData[i].Blue = srcData.FillData[i].Blue;
                destData.FillData[i].StartAlpha = srcData.FillData[i].StartAlpha;
                destData.FillData[i].EndAlpha = srcData.FillData[i].EndAlpha;
                destData.FillData[i].Rect.x = srcData.FillData[i].Rect.x;
                destData.FillData[i].Rect.y = srcData.FillData[i].Rect.y;
                destData.FillData[i].Rect.width = srcData.FillData[i].Rect.width;
                destData.FillData[i].Rect.height = srcData.FillData[i].Rect.height;
            }


            destData.SoundData = new SoundData[srcData.SoundData.Length];
            for (int i = 0; i < destData.SoundData.Length; i++)
            {
                destData.SoundData[i] = new SoundData();
                destData.SoundData[i].Frame = srcData.SoundData[i].Frame;
                destData.SoundData[i].Id = srcData.SoundData[i].Id;
            }


            destData.VibData = new VibrationData[srcData.VibData.Length];
            for (int i = 0; i < destData.VibData.Length; i++)
            {
                destData.VibData[i] = new VibrationData();
                destData.VibData[i].Frame = srcData.VibData[i].Frame;
                destData.VibData[i].Time = srcData.VibData[i].Time;
            }

            // サブエフェクトのコピー
            int srcSubNo = srcId * _layerNum;
            int destSubNo = destId * _layerNum;
            for (int i = 0; i < _layerNum; i++)
            {
                if (_subData[srcSubNo + i] != null && _subData[srcSubNo + i].effectID != -1)
                {
                    if (_subData[destSubNo + i] == null)
                    {
                        _subData[destSubNo + i] = new EffectData();
                    }
                    CopySubData(srcSubNo + i, destSubNo + i);
                }
            }

            destData.LoopNum = LoopNum;
            destData.NowFrame = EFFECT_FRAME_WAIT;
            destData.IsVisible = true;

            return true;
        }

        public void Start(int no, int loopNum)
        {
            EffectData data = _data[no];
            if (data == null)
            {
                return;
            }

            // 座標が設定されていない場合は終了
            if (data.TPlayerPosNum == 0 && data.TEnemyPosNum == 0)
            {
                return;
            }

            data.LoopNum = loopNum;
            data.NowFrame = 0;
            data.IsVisible = true;
        }

        public void Stop(int no)
        {
            EffectData data = _data[no];
            if (data == null)
            {
                return;
            }

            if (0 <= data.NowFrame || data.NowFrame <= EFFECT_FRAME_PAUSE)
            {
                data.NowFrame = data.FrameMax;
                data.LoopNum = 0;
            }

            data.IsVisible = false;
        }

        public void Pause(int no)
        {
            EffectData data = _data[no];
            if (data == null)
            {
                return;
            }

            // 実行中でない場合は何もしない
            if (data.NowFrame < 0)
            {
                return;
            }
            // 現在の Frame を 負数 0 値に変換して書き込む
            data.NowFrame = -(data.NowFrame - EFFECT_FRAME_PAUSE);
        }

        public void Resume(int no)
        {
            EffectData data = _data[no];
            if (data == null)
            {
                return;
            }

            // 一時停止中でない場合は何もしない
            if (data.NowFrame <= EFFECT_FRAME_PAUSE)
            {
                // 負数 Frame を正数に戻す(変換)
                data.NowFrame = -(data.NowFrame - EFFECT_FRAME_PAUSE);
            }
        }

        public void PauseGo(int no)
        {
            EffectData data = _data[no];
            if (data.NowFrame <= EFFECT_FRAME_PAUSE)
            {
                Resume(no);
            }
            else if (0 <= data.NowFrame)
            {
                Pause(no);
            }
        }

        public void FrameStep(int no, int step)
        {
            EffectData data = _data[no];
            if ((data.NowFrame == EFFECT_FRAME_WAIT) || (data.NowFrame == EFFECT_FRAME_INIT))
            {
                // before start or finish
                return;
            }

            int nowFrame = data.NowFrame;
            if (data.NowFrame <= EFFECT_FRAME_PAUSE)
            {
                nowFrame = -(data.NowFrame - EFFECT_FRAME_PAUSE);
            }

            // Frame Step
            data.InnerFrameCount += step;
            if (EFFECT_INNER_FRAME_RATE <= data.InnerFrameCount)
            {
                // Stepへ変換
                int step2 = data.InnerFrameCount / EFFECT_INNER_FRAME_RATE;

                // フレーム更新
                nowFrame += step2;

                // 更新分計算してInnerCountから減らす
                data.InnerFrameCount -= (step2 * EFFECT_INNER_FRAME_RATE);
            }
            else if (data.InnerFrameCount < 0)
            {
                // Frame Step
                int step2 = data.InnerFrameCount / EFFECT_INNER_FRAME_RATE - 1;
                // フレーム更新
                nowFrame += step2;

                // 更新分計算してInnerCountから減らす
                data.InnerFrameCount -= (step2 * EFFECT_INNER_FRAME_RATE);
            }

            if (nowFrame < 0)
            {
                nowFrame = 0;
                data.InnerFrameCount = 0;
            }
            else if (data.FrameMax < nowFrame)
            {
                nowFrame = data.FrameMax;
                data.InnerFrameCount = EFFECT_INNER_FRAME_RATE - 1;  // set 1 frame pass
            }

            if (data.NowFrame <= EFFECT_FRAME_PAUSE)
            {
                // もとの負数もどす 最後における可能性あるから念のため
                nowFrame = -(nowFrame - EFFECT_FRAME_PAUSE);
            }
            data.NowFrame = nowFrame;

        }

        public void SetViewFlag(int no, bool visible)
        {
            EffectData data = _data[no];
            if (data == null)
            {
                return;
            }

            data.IsVisible = visible;
        }

        public void SetFillZ(int no, float z)
        {
            EffectData data = _data[no];
            if (data == null)
            {
                return;
            }

            data.fillZ = z;
        }

        public bool GetEnable(int no, int minFrame, int endFrame)
        {
            if (no < 0)
            {
                return true;
            }
            EffectData data = _data[no];

            if (data == null)
            {
                return false;
            }

            if (data.NowFrame == EFFECT_FRAME_INIT)
            {
                return true;
            }

            if (data.NowFrame == EFFECT_FRAME_WAIT)
            {
                return false;
            }

            if (minFrame < 0 || endFrame < 0)
            {
                return false;
            }

            if (data.NowFrame < minFrame)
            {
                return false;
            }

            if (endFrame < (data.FrameMax - data.NowFrame))
            {
                return false;
            }

            return true;
        }

        public int GetFrameNum(int no)
        {
            return _data[no].FrameMax * EFFECT_INNER_FRAME_RATE;
        }

        // 現在のFrame数取得
        public int GetCurrentFrame(int no)
        {
            EffectData data = _data[no];

            // 変更前のFrame取得
            int frame = data.NowFrame;

            // Count値が負数の場合 Frameを元に戻す
            if (data.NowFrame <= EFFECT_FRAME_PAUSE)
            {
                frame = -(data.NowFrame - EFFECT_FRAME_PAUSE);
            }

            // Frame数を返す
            return frame * EFFECT_INNER_FRAME_RATE + data.InnerFrameCount;
        }

        public void SetCurrentFrame(int no, int frame)
        {
            EffectData data = _data[no];
            data.NowFrame = frame / EFFECT_INNER_FRAME_RATE;
            data.InnerFrameCount = frame % EFFECT_INNER_FRAME_RATE;
        }

        //一時停止中かのチェック
        public bool IsPause(int no)
        {
            EffectData data = _data[no];

            return (data.NowFrame <= EFFECT_FRAME_PAUSE);
        }

        //ループ回数更新
        public void SetLoop(int no, int loop)
        {
            EffectData data = _data[no];

            data.LoopNum = loop;
        }

        public void SetPosition(int no, rVector3 pos)
        {
            _data[no].Position = pos;
        }

        public bool IsPlaying(int no)
        {
            if (no < 0 || _data.Length <= no)
            {
                return false;
            }

            return _data[no] != null && 0 <= _data[no].NowFrame;
        }

        public bool GetAllEnable()
        {
            for (int i = 0; i < _data.Length; ++i)
            {
                EffectData p = _data[i];
                if (p != null)
                {
                    if (p.NowFrame != EFFECT_FRAME_INIT && p.NowFrame != EFFECT_FRAME_WAIT)
                    {
                        if (p.IsVisible)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void Update(int add)
        {
            if (_data == null)
            {
                return;
            }

            for (int i = 0; i < _data.Length; i++)
            {
                EffectData d = _data[i];

                if (d != null)
                {
                    if (0 <= d.NowFrame)
                    {
                        for (int count = 0; count < add; count++)
                        {
                            d.InnerFrameCount++;
                            if (EFFECT_INNER_FRAME_RATE <= d.InnerFrameCount)
                            {
                                // 進行可能なStep数へ変換
                                int step = d.InnerFrameCount / EFFECT_INNER_FRAME_RATE;

                                // Frame更新
                                d.NowFrame += step;
                                // /= 更新できた分Inner Countから差し引き
                                d.InnerFrameCount -= (step * EFFECT_INNER_FRAME_RATE);
                            }

                            if (d.NowFrame < 0)
                            {
                                d.NowFrame = 0;
                            }

                            // 最終フレームをこえたか
                            if (d.FrameMax <= d.NowFrame)
                            {
                                // 繰り返し
                                if (d.LoopNum == 0)
                                {
                                    // ループ回数を使い切ったら再再生を行わない
                                    d = _data[i];
                                    d.NowFrame = EFFECT_FRAME_INIT;
                                    d.SoundFlag = true;
                                    break;
                                }

                                // 無限じゃなかったらLoopNum -- for eternal
                                if (0 < d.LoopNum)
                                {
                                    d.LoopNum--;
                                }

                                // 循環再生してみるテスト実装
                                d.NowFrame = 0;
                            }

                            for (int loop = 0; loop < d.AnimeLineSPos.Length; loop++)
                            {
                                if (0 <= d.AnimeLineSPos[loop])
                                {
                                    int start = d.AnimeLineSPos[loop];
                                    int end = d.AnimeLineEPos[loop];
                                    for (int loop2 = start; loop2 < end; loop2++)
                                    {
                                        rEffectAnimeData pAnime = d.AnimeData[loop2];

                                        if (d.NowFrame < pAnime.StartFrame)
                                        {
                                            // 現在をこえているので抜け打ち切り
                                            break;
                                        }

                                        if (d.NowFrame <= pAnime.EndFrame)
                                        {
                                            // 子エフェクト有効か確認
                                            if (pAnime.C_Data_ID != -1)
                                            {
                                                int anmFrame = d.NowFrame - pAnime.StartFrame;
                                                int c_id = pAnime.C_Data_ID;

                                                int orgFrame = _subData[c_id].NowFrame;
                                                _subData[c_id].NowFrame = anmFrame;

                                                // Soundの処理(サブ)
                                                for (int loopSound = 0; loopSound < _subData[c_id].SoundData.Length; loopSound++)
                                                {
                                                    PlaySound(_subData[c_id], loopSound);
                                                }

                                                // バイブレーションの処理(サブ)
                                                for (int loopVib = 0; loopVib < _subData[c_id].VibData.Length; loopVib++)
                                                {
                                                    DoVibration(_subData[c_id], loopVib);
                                                }

                                                _subData[c_id].NowFrame = orgFrame;
                                            }
                                        }
                                    }
                                }
                            }

                            // サウンドの処理
                            for (int loop = 0; loop < d.SoundData.Length; loop++)
                            {
                                PlaySound(d, loop);
                            }

                            // バイブレーションの処理
                            for (int loop = 0; loop < d.VibData.Length; loop++)
                            {
                                DoVibration(d, loop);
                            }
                        }
                    }
                    _data[i] = d;
                }
            }
        }

        public void Draw(int wx, int wy)
        {
            if (_data == null)
            {
                return;
            }

            ResetDrawInfo();
            rCamera org = rGraphics.I.Camera;

            rGraphics.I.SetDepthFunc(rDepthFuncMode.Lequal, true);

            for (int j = 0; j < _data.Length; j++)
            {
                EffectData d = _data[j];
                if (d != null)
                {
                    rGraphics.I.Camera = d.camera;
                    if (d.IsVisible)
                    {
                        if (d.NowFrame != EFFECT_FRAME_INIT && d.NowFrame != EFFECT_FRAME_WAIT)
                        {
                            // FrameCount対応で一時保持
                            int frame = d.NowFrame;
                            if (d.NowFrame <= EFFECT_FRAME_PAUSE)
                            {
                                // もとの負数もどす 最後における可能性あるから念のため
                                d.NowFrame = -(d.NowFrame - EFFECT_FRAME_PAUSE);
                            }

                            Draw(d, wx + d.Position.x, wy + d.Position.y, 0, 0);
                            DrawAnime(-1, -1);

                            d.NowFrame = frame;
                        }
                    }
                }
            }

            rGraphics.I.SetDepthFunc(rDepthFuncMode.Less, true);

            rGraphics.I.SetBlendFunc(rBlendFuncMode.Add, rBlendFuncFactor.SrcAlpha, rBlendFuncFactor.OneMinusSrcAlpha);
            rGraphics.I.Camera = org;
        }


        public void AllRelease()
        {
            if (_data != null)
            {
                for (int i = 0; i < _data.Length; i++)
                {
                    Destroy(i);
                }
            }
        }

        protected void ReleaseSubEffect(int no)
        {
            if (_subData[no] == null)
            {
                return;
            }

            _loader.Unload(_subData[no].effectID);
            _subData[no].Dispose();
            _subData[no] = null;
        }

        public int GetFrameNumFromData(byte[] pData)
        {
            rBytesConverter conv = new rBytesConverter(pData, 0);
            return conv.ToUInt16() * EFFECT_INNER_FRAME_RATE;
        }

        private bool LoadRectBin(rDataBuffer buffer)
        {
            CutData pData;
            int i;
            int numCut;

            rBytesConverter conv = new rBytesConverter(buffer);
            numCut = conv.ToUInt16();

            _cutData = new CutData[numCut];

            for (i = 0; i < numCut; i++)
            {
                _cutData[i] = new CutData();
                pData = _cutData[i];
                pData.ImageNo = (int)conv.ToUInt16();
                pData.Rect.x = (int)conv.ToUInt16();
                pData.Rect.y = (int)conv.ToUInt16();
                pData.Rect.width = (int)conv.ToUInt16();
                pData.Rect.height = (int)conv.ToUInt16();
            }

            return true;
        }

        protected bool Load(int no, int effectID, bool isRoot)
        {
            bool is85 = false; // 調整用

            // データを取得
            rDataBuffer data = _loader.Load(effectID);
            EffectData pData = null;
            if (isRoot)
            {
                pData = _data[no];
                _parentID = no;
            }
            else
            {
                pData = _subData[no];
            }
            pData.effectID = effectID;

            rBytesConverter cnv = new rBytesConverter(data);
            pData.FrameMax = (int)cnv.ToUInt16() - 1;
            int animNum = cnv.ToUInt16();
            int lineNum = cnv.ToUInt8();
            pData.AnimeLineSPos = new int[lineNum];
            pData.AnimeLineEPos = new int[lineNum];

            int pos = 0;

            for (int i = 0; i < lineNum; i++)
            {
                pData.AnimeLineSPos[i] = pos;
                pos += (int)cnv.ToUInt16();
            }

            for (int i = 1; i < lineNum; i++)
            {
                pData.AnimeLineEPos[i - 1] = pData.AnimeLineSPos[i];
            }

            pData.AnimeLineEPos[lineNum - 1] = pos;

            for (int i = 0; i < lineNum; i++)
            {
                if (pData.AnimeLineSPos[i] == pData.AnimeLineEPos[i])
                {
                    pData.AnimeLineSPos[i] = -1;
                }
            }

            pData.AnimeData = new rEffectAnimeData[animNum];
            if (pData.AnimeData == null)
            {
                return false;
            }

            for (int i = 0; i < animNum; i++)
            {
                pData.AnimeData[i] = new rEffectAnimeData();
                rEffectAnimeData pAnime = pData.AnimeData[i];

                pAnime.C_Data_ID = (int)cnv.ToInt16();
                pAnime.Cut_ID = (int)cnv.ToUInt16();
                pAnime.Priority = (int)cnv.ToUInt8();
                pAnime.StartFrame = (int)cnv.ToUInt8();
                pAnime.EndFrame = (int)cnv.ToUInt8();
                pAnime.StartTransX = (int)cnv.ToInt16();
                pAnime.StartTransY = (int)cnv.ToInt16();
                pAnime.EndTransX = (int)cnv.ToInt16();
                pAnime.EndTransY = (int)cnv.ToInt16();
                pAnime.StartAlpha = (int)cnv.ToUInt8();
                pAnime.EndAlpha = (int)cnv.ToUInt8();
                pAnime.AlphaType = (int)cnv.ToUInt8();
                pAnime.Flip_Kind = (int)cnv.ToUInt8();
                pAnime.StartRot = (int)cnv.ToInt16();
                pAnime.EndRot = (int)cnv.ToInt16();
                pAnime.StartScale = (int)cnv.ToUInt16();
                pAnime.EndScale = (int)cnv.ToUInt16();
                pAnime.Info_f = (int)cnv.ToUInt8();
                pAnime.StartTarget = (int)cnv.ToUInt8();
                pAnime.EndTarget = (int)cnv.ToUInt8();

                if (pAnime.StartScale == 60 * 1024 && pAnime.EndScale == 60 * 1024 &&
                    pAnime.StartTransX == 0xe8 && pAnime.EndTransX == 0xe8 &&
                    pAnime.StartTransY == 0xe8 && pAnime.EndTransY == 0xe8)
                {
                    // ナオ専用のサイズのバグ対応
                    pAnime.StartTransX = pAnime.StartTransY = 0xE0;
                    pAnime.EndTransX = pAnime.EndTransY = 0xE0;
                }
                else if (pAnime.StartTarget == 0 || !isRoot)
                {
                    if (pAnime.StartTarget == 0 && is85)
                    {
                        const float rate = 0.85f;
                        pAnime.StartTransY = (short)(pAnime.StartTransY * rate);
                        pAnime.EndTransY = (short)(pAnime.EndTransY * rate);
                    }
                }

                pAnime.Move_f = 0;
                if (pAnime.StartTarget != pAnime.EndTarget ||
                    pAnime.StartTransX != pAnime.EndTransX ||
                    pAnime.StartTransY != pAnime.EndTransY)
                {
                    pAnime.Move_f = 1;
                }

                if (pAnime.Move_f == 0)
                {
                    pAnime.TargetMax = GetTargetMax(pData, pAnime.StartTarget);
                }
                else
                {
                    pAnime.TargetMax = GetTargetMax(pData, pAnime.EndTarget);
                }

                if (0 <= pAnime.C_Data_ID)
                {
                    pAnime.ShiftX = pAnime.StartTransX;
                    pAnime.ShiftY = pAnime.StartTransY;
                    pAnime.C_Data_ID = GetSubEffect(_parentID, pAnime.C_Data_ID, is85);

                    // エフェクト生成時にサブエフェクトからロードしておき
                    // NowFrame の更新をここで行わなくても
                    // Updateでサブエフェクトの処理が行われるようにする．

                }
                else
                {
                    pAnime.C_Data_ID = -1;
                    pAnime.ShiftX = 0;
                    pAnime.ShiftY = 0;
                }
            }


            int fillNum = (int)cnv.ToUInt16();
            int fillLine = (int)cnv.ToUInt8();

            pData.FillLineSPos = new int[fillLine];
            if (pData.FillLineSPos != null)
            {
                for (int i = 0; i < fillLine; i++)
                {
                    pData.FillLineSPos[i] = 0;
                }
            }
            pData.FillLineEPos = new int[fillLine];
            if (pData.FillLineEPos != null)
            {
                for (int i = 0; i < fillLine; i++)
                {
                    pData.FillLineEPos[i] = 0;
                }
            }

            pos = 0;
            for (int i = 0; i < fillLine; i++)
            {
                pData.FillLineSPos[i] = pos;
                pos += (int)cnv.ToUInt16();
            }

            for (int i = 1; i < fillLine; i++)
            {
                pData.FillLineEPos[i - 1] = pData.FillLineSPos[i];
            }


            pData.FillLineEPos[fillLine - 1] = pos;

            for (int i = 0; i < fillLine; i++)
            {
                if (pData.FillLineSPos[i] == pData.FillLineEPos[i])
                {
                    pData.FillLineSPos[i] = -1;
                }
            }


            pData.FillData = new FillData[fillNum];

            for (int i = 0; i < fillNum; i++)
            {
                pData.FillData[i] = new FillData();
                pData.FillData[i].Priority = (int)cnv.ToUInt8();
                pData.FillData[i].StartFrame = (int)cnv.ToUInt8();
                pData.FillData[i].EndFrame = (int)cnv.ToUInt8();
                pData.FillData[i].Red = (int)cnv.ToUInt8();
                pData.FillData[i].Green = (int)cnv.ToUInt8();
                pData.FillData[i].Blue = (int)cnv.ToUInt8();
                pData.FillData[i].StartAlpha = (int)cnv.ToUInt8();
                pData.FillData[i].EndAlpha = (int)cnv.ToUInt8();
                pData.FillData[i].Rect.x = (int)cnv.ToUInt16();
                pData.FillData[i].Rect.y = (int)cnv.ToUInt16();
                pData.FillData[i].Rect.width = (int)cnv.ToUInt16();
                pData.FillData[i].Rect.height = (int)cnv.ToUInt16();
            }

            int soundNum = cnv.ToUInt16();

            pData.SoundData = new SoundData[soundNum];
            for (int i = 0; i < soundNum; i++)
            {
                pData.SoundData[i] = new SoundData();
                pData.SoundData[i].Frame = (int)cnv.ToUInt8();
                pData.SoundData[i].Id = (int)cnv.ToUInt16();
            }

            int vibNum = cnv.ToUInt16();

            pData.VibData = new VibrationData[vibNum];
            for (int i = 0; i < vibNum; i++)
            {
                pData.VibData[i] = new VibrationData();
                pData.VibData[i].Frame = (int)cnv.ToUInt8();
                pData.VibData[i].Time = (int)cnv.ToUInt16();
            }

            pData.LoopNum = 0;
            pData.NowFrame = EFFECT_FRAME_WAIT;
            pData.InnerFrameCount = 0;
            pData.IsVisible = true;

            CAnimeStarget = 0;
            CAnimeEtarget = 0;

            return true;
        }

        private int GetSubEffect(int no, int effectID, bool bAdjust)
        {
            int ofs = no * _layerNum;
            int ret = -1;

            for (int i = 0; i < _layerNum; i++)
            {
                if (_subData[ofs + i] == null)
                {
                    ret = ofs + i;
                    if (_subData[ret] == null)
                    {
                        // エフェクトレイヤがたくさんあるRDYはここでnewを使うと時間がかかってしまう
                        // 最大数を初期化時にnewしておき使い回すように
                        _subData[ret] = new EffectData();
                    }
                    Load(ret, effectID, false);
                    CopyTarget(_data[no], _subData[ret]);
                    break;
                }
                else if (_subData[ofs + i].effectID == effectID)
                {
                    ret = ofs + i;
                    break;
                }
            }

            return ret;
        }

        private bool CopySubData(int srcID, int destID)
        {
            EffectData srcData = _subData[srcID];
            EffectData destData = _subData[destID];

            destData.Ver = srcData.Ver;
            destData.Type = srcData.Type;
            destData.FrameMax = srcData.FrameMax;

            destData.AnimeLineSPos = new int[srcData.AnimeLineSPos.Length];
            destData.AnimeLineEPos = new int[srcData.AnimeLineEPos.Length];
            for (int i = 0; i < destData.AnimeLineSPos.Length; i++)
            {
                destData.AnimeLineSPos[i] = srcData.AnimeLineSPos[i];
                destData.AnimeLineEPos[i] = srcData.AnimeLineEPos[i];
            }

            destData.AnimeData = new rEffectAnimeData[srcData.AnimeData.Length];
            for (int i = 0; i < destData.AnimeData.Length; i++)
            {
                destData.AnimeData[i] = new rEffectAnimeData();
                destData.AnimeData[i].C_Data_ID = srcData.AnimeData[i].C_Data_ID;
                destData.AnimeData[i].Cut_ID = srcData.AnimeData[i].Cut_ID;
                destData.AnimeData[i].Priority = srcData.AnimeData[i].Priority;
                destData.AnimeData[i].StartFrame = srcData.AnimeData[i].StartFrame;
                destData.AnimeData[i].EndFrame = srcData.AnimeData[i].EndFrame;
                destData.AnimeData[i].StartTransX = srcData.AnimeData[i].StartTransX;
                destData.AnimeData[i].StartTransY = srcData.AnimeData[i].StartTransY;
                destData.AnimeData[i].EndTransX = srcData.AnimeData[i].EndTransX;
                destData.AnimeData[i].EndTransY = srcData.AnimeData[i].EndTransY;
                destData.AnimeData[i].StartAlpha = srcData.AnimeData[i].StartAlpha;
                destData.AnimeData[i].EndAlpha = srcData.AnimeData[i].EndAlpha;
                destData.AnimeData[i].AlphaType = srcData.AnimeData[i].AlphaType;
                destData.AnimeData[i].Flip_Kind = srcData.AnimeData[i].Flip_Kind;
                destData.AnimeData[i].StartRot = srcData.AnimeData[i].StartRot;
                destData.AnimeData[i].EndRot = srcData.AnimeData[i].EndRot;
                destData.AnimeData[i].StartScale = srcData.AnimeData[i].StartScale;
                destData.AnimeData[i].EndScale = srcData.AnimeData[i].EndScale;
                destData.AnimeData[i].Info_f = srcData.AnimeData[i].Info_f;
                destData.AnimeData[i].StartTarget = srcData.AnimeData[i].StartTarget;
                destData.AnimeData[i].EndTarget = srcData.AnimeData[i].EndTarget;

                destData.AnimeData[i].Move_f = 0;
                if (destData.AnimeData[i].StartTarget != destData.AnimeData[i].EndTarget ||
                    destData.AnimeData[i].StartTransX != destData.AnimeData[i].EndTransX ||
                    destData.AnimeData[i].StartTransY != destData.AnimeData[i].EndTransY)
                {
                    destData.AnimeData[i].Move_f = 1;
                }

                destData.AnimeData[i].TargetMax = srcData.AnimeData[i].TargetMax;
            }

            destData.FillLineSPos = new int[srcData.FillLineSPos.Length];
            destData.FillLineEPos = new int[srcData.FillLineSPos.Length];

            for (int i = 0; i < destData.FillLineSPos.Length; i++)
            {
                destData.FillLineSPos[i] = srcData.FillLineSPos[i];
                destData.FillLineEPos[i] = srcData.FillLineEPos[i];
            }

            destData.FillData = new FillData[srcData.FillData.Length];
            for (int i = 0; i < destData.FillData.Length; i++)
            {
                destData.FillData[i] = new FillData();
                destData.FillData[i].Priority = srcData.FillData[i].Priority;
                destData.FillData[i].StartFrame = srcData.FillData[i].StartFrame;
                destData.FillData[i].EndFrame = srcData.FillData[i].EndFrame;
                destData.FillData[i].Red = srcData.FillData[i].Red;
                destData.FillData[i].Green = srcData.FillData[i].Green;
                destData.FillData[i].Blue = srcData.FillData[i].Blue;
                destData.FillData[i].StartAlpha = srcData.FillData[i].StartAlpha;
                destData.FillData[i].EndAlpha = srcData.FillData[i].EndAlpha;
                destData.FillData[i].Rect.x = srcData.FillData[i].Rect.x;
                destData.FillData[i].Rect.y = srcData.FillData[i].Rect.y;
                destData.FillData[i].Rect.width = srcData.FillData[i].Rect.width;
                destData.FillData[i].Rect.height = srcData.FillData[i].Rect.height;
            }

            destData.SoundData = new SoundData[srcData.SoundData.Length];

            for (int i = 0; i < destData.SoundData.Length; i++)
            {
                destData.SoundData[i] = new SoundData();
                destData.SoundData[i].Frame = srcData.SoundData[i].Frame;
                destData.SoundData[i].Id = srcData.SoundData[i].Id;
            }

            destData.VibData = new VibrationData[srcData.VibData.Length];

            for (int i = 0; i < destData.VibData.Length; i++)
            {
                destData.VibData[i] = new VibrationData();
                destData.VibData[i].Frame = srcData.VibData[i].Frame;
                destData.VibData[i].Time = srcData.VibData[i].Time;
            }


            return true;
        }

        private int GetTargetMax(EffectData effect, int target)
        {
            if (target == EFFECT_TARGET_PLAYER)
            {
                return effect.TPlayerPosNum;
            }
            else if (target == EFFECT_TARGET_ENEMY)
            {
                return effect.TEnemyPosNum;
            }
            return 1;
        }

        private void GetTargetPos(EffectData effect, int target, int no, int x, int y, out rVector2i opos, out float oz)
        {
            if (target == EFFECT_TARGET_PLAYER)
            {
                opos = effect.TPlayerPos[no];
                oz = effect.TPlayerZ[no];

            }
            else if (target == EFFECT_TARGET_ENEMY)
            {
                opos = effect.TEnemyPos[no];
                oz = effect.TEnemyZ[no];
            }
            else
            {
                opos = rVector2i.Zero;
                oz = Math.Max(effect.TPlayerZ[no], effect.TEnemyZ[no]);
            }
            opos.x += x;
            opos.y += y;
        }

        private int LinearInterpolate(int start, int end, int now, int min, int max)
        {
            if (min == max)
            {
                return min;
            }

            if (start == end)
            {
                return min;
            }

            int width = end - start;

            return (min * width + (now - start) * (max - min)) / width;
        }

        // target情報を渡すのみ
        private void CopyTarget(EffectData src, EffectData dst)
        {
            dst.SetPos = src.SetPos;
            dst.TPlayerPosNum = src.TPlayerPosNum;
            dst.TEnemyPosNum = src.TEnemyPosNum;
            for (int i = 0; i < dst.TPlayerPosNum; i++)
            {
                dst.TPlayerPos[i] = src.TPlayerPos[i];
                dst.TPlayerPos[i] = src.TPlayerPos[i];
                dst.TPlayerZ[i] = src.TPlayerZ[i];
            }
            for (int i = 0; i < dst.TEnemyPosNum; i++)
            {
                dst.TEnemyPos[i] = src.TEnemyPos[i];
                dst.TEnemyPos[i] = src.TEnemyPos[i];
                dst.TEnemyZ[i] = src.TEnemyZ[i];
            }

            for (int i = 0; i < dst.AnimeData.Length; i++)
            {
                if (dst.AnimeData[i].Move_f == 0)
                {
                    dst.AnimeData[i].TargetMax = GetTargetMax(dst, dst.AnimeData[i].StartTarget);
                }
                else
                {
                    dst.AnimeData[i].TargetMax = GetTargetMax(dst, dst.AnimeData[i].EndTarget);
                }
            }
        }

        private int Draw(EffectData effect, float wx, float wy, float sftx, float sfty)
        {
            int loop;
            int isStop = 1;

            if (effect.NowFrame == EFFECT_FRAME_WAIT)
            {
                return -1;
            }

            if (effect.FrameMax < effect.NowFrame)
            {
                return -1;
            }

            rGraphics.I.PushRenderState();

            // フィル処理
            loop = 0;
            if (0 < effect.FillLineSPos.Length && 0 <= effect.FillLineSPos[loop])
            {
                int fdNo = effect.FillLineSPos[loop];
                if (effect.FillData[fdNo].EndFrame < effect.NowFrame)
                {
                    while (isStop == 1)
                    {
                        fdNo++;
                        if (effect.FillLineEPos[loop] <= fdNo)
                        {
                            fdNo = -1;
                            break;
                        }
                        if (effect.NowFrame <= effect.FillData[fdNo].EndFrame)
                        {
                            break;
                        }
                    }
                    effect.FillLineSPos[loop] = fdNo;
                }
                if (0 <= fdNo)
                {
                    DrawFill(effect, fdNo, effect.fillZ);
                }
            }

            // アニメ処理
            float ax = 0;
            float ay = 0;

            if (effect.SetPos != 1)
            {
                ax = wx;
                ay = wy;
            }

            float btx = ax + sftx;
            float bty = ay + sfty;

            for (loop = 0; loop < effect.AnimeLineSPos.Length; loop++)
            {
                if (0 <= effect.AnimeLineSPos[loop])
                {
                    int start = effect.AnimeLineSPos[loop];
                    int end = effect.AnimeLineEPos[loop];
                    int c_id;
                    for (int loop2 = start; loop2 < end; loop2++)
                    {
                        rEffectAnimeData pAnime = effect.AnimeData[loop2];

                        if (effect.NowFrame < pAnime.StartFrame)
                        {
                            // 現在をこえているので抜け打ち切り
                            break;
                        }

                        if (pAnime.EndFrame >= effect.NowFrame)
                        {
                            // 子エフェクト有効か確認
                            if (pAnime.C_Data_ID == -1)
                            {
                                DrawCutImage(effect, loop2, btx, bty);
                            }
                            else
                            {
                                // 子エフェクトの処理
                                int subFrame = effect.NowFrame - pAnime.StartFrame;
                                c_id = pAnime.C_Data_ID;

                                _subData[c_id].NowFrame = subFrame;

                                int sf = pAnime.StartFrame;
                                int ef = pAnime.EndFrame;
                                CAnimeStarget = pAnime.StartTarget;
                                CAnimeEtarget = pAnime.EndTarget;
                                int tx = LinearInterpolate(sf, ef, effect.NowFrame, pAnime.StartTransX * MagnifyRate, pAnime.EndTransX * MagnifyRate);
                                int ty = LinearInterpolate(sf, ef, effect.NowFrame, pAnime.StartTransY * MagnifyRate, pAnime.EndTransY * MagnifyRate);
                                Draw(_subData[c_id], wx, wy, tx, ty);
                                CAnimeStarget = 0;
                                CAnimeEtarget = 0;
                            }
                        }
                    }
                }
            }

            // フィル処理
            loop = 1;
            if (0 < effect.FillLineSPos.Length && 0 <= effect.FillLineSPos[loop])
            {
                int fdNo = effect.FillLineSPos[loop];
                if (effect.FillData[fdNo].EndFrame < effect.NowFrame)
                {
                    while (isStop == 1)
                    {
                        fdNo++;
                        if (effect.FillLineEPos[loop] <= fdNo)
                        {
                            fdNo = -1;
                            break;
                        }
                        if (effect.NowFrame <= effect.FillData[fdNo].EndFrame)
                        {
                            break;
                        }
                    }
                    effect.FillLineSPos[loop] = fdNo;
                }
                if (0 <= fdNo)
                {
                    DrawFill(effect, fdNo, effect.fillZ);
                }
            }

            rGraphics.I.PopRenderState();

            return effect.NowFrame;
        }

        private void ResetDrawInfo()
        {
            _isAnime = false;
            _imageNo = -1;
            _alpha = -1;
            _spritePackage.RemoveSpriteAll();
        }

        /// <summary>
        /// アニメーション描画
        /// </summary>
        /// <param name="effect"></param>
        /// <param name="pos"></param>
        /// <param name="ax"></param>
        /// <param name="ay"></param>
        private void DrawCutImage(EffectData effect, int pos, float ax, float ay)
        {
            rEffectAnimeData anime = effect.AnimeData[pos];
            int startFrame = anime.StartFrame;
            int endFrame = anime.EndFrame;

            if (effect.NowFrame < startFrame)
            {
                // Frame外なので描画しない
                return;
            }
            if (endFrame < effect.NowFrame)
            {
                // Frame外なので描画しない
                return;
            }

            float wx = (anime.StartTransX * MagnifyRate) + ax;
            float wy = (anime.StartTransY * MagnifyRate) + ay;

            effect.cutData = _cutData[anime.Cut_ID];
            CutData d2 = effect.cutData;
            rVector2i pos2;
            float z;

            if (anime.Move_f != 0)
            {
                GetTargetPos(effect, anime.StartTarget, 0, (int)wx, (int)wy, out pos2, out z);
                wx = pos2.x;
                wy = pos2.y;
            }

            // 色の取得
            int alpha = LinearInterpolate(startFrame, endFrame, effect.NowFrame, anime.StartAlpha, anime.EndAlpha);
            // 回転角度の取得
            int rot = LinearInterpolate(startFrame, endFrame, effect.NowFrame, anime.StartRot, anime.EndRot);
            // 拡大率の取得
            int rate = LinearInterpolate(startFrame, endFrame, effect.NowFrame, anime.StartScale * MagnifyRate, anime.EndScale * MagnifyRate);

            // Dataがマイナスの場合は描画しない為、以降はアルファ値があるので無視
            for (int jj = 0; jj < anime.TargetMax; jj++)
            {
                if (0 < alpha)
                {
                    rSprite sprite;
                    sprite = SpriteData[SpriteCount];
                    SpriteCount++;
                    if (SpriteCount >= EFFECT_SPRITE_MAX)
                    {
                        SpriteCount = 0;
                    }
                    sprite.IsVisible = true;

                    if (anime.Move_f == 0)
                    {
                        GetTargetPos(effect, anime.StartTarget, jj, (int)wx, (int)wy, out pos2, out z);
                    }
                    else
                    {
                        GetTargetPos(effect, anime.EndTarget, jj, (int)(anime.EndTransX * MagnifyRate + ax), (int)(anime.EndTransY * MagnifyRate + ay), out pos2, out z);
                        pos2.x = LinearInterpolate(startFrame, endFrame, effect.NowFrame, (int)wx, pos2.x);
                        pos2.y = LinearInterpolate(startFrame, endFrame, effect.NowFrame, (int)wy, pos2.y);
                    }

                    float width = d2.Rect.width;
                    float height = d2.Rect.height;
                    float width2 = d2.Rect.width;
                    float height2 = d2.Rect.height;

                    rVector3 angle = rVector3.Zero;
                    if (rot != 0)
                    {
                        angle.Z = rot;
                    }
                    else
                    {
                        switch (anime.Flip_Kind & 3)
                        {
                            case 1:
                                angle.Z = 90;
                                break;
                            case 2:
                                angle.Z = 180;
                                break;
                            case 3:
                                angle.Z = 270;
                                break;
                        }
                    }
                    if (rate != 4 * 1024)
                    {
                        width2 = width2 * rate / (float)(4 * 1024);
                        height2 = height2 * rate / (float)(4 * 1024);
                    }

                    rTexture tex = _textures[d2.ImageNo];
                    if (tex != null)
                    {
                        sprite.SetRectVertex(rAnchor.At.MiddleCenter, true);
                        sprite.SetColor(new rVector4(1, 1, 1, (alpha / (float)255)));
                        rMatrix4 mat = rMatrix4.Identity;
                        mat.M11 = width2;
                        mat.M22 = height2;
                        mat.M41 -= width2 / 2;
                        mat.M42 -= height2 / 2;
                        mat = rMatrix4.RotationZ(angle.Z / 180 * (float)Math.PI) * mat;
                        mat.M41 += pos2.x + (width / 2 * MagnifyRate);
                        mat.M42 += pos2.y + (height / 2 * MagnifyRate);

                        mat.M43 = z;
                        if (angle.Z == 180)
                        {
                            if ((int)width2 % 2 == 1)
                            {
                                mat.M41 -= 1;
                            }
                            if ((int)height2 % 2 == 1)
                            {
                                mat.M42 -= 1;
                            }
                        }
                        sprite.Matrix = mat;
                        sprite.SetTextureRect(tex, d2.Rect.x, width, d2.Rect.y, height, false);
                        sprite.Shader = rGraphics.I.SpriteColorShader;
                        bool fV = false;
                        if (4 <= (anime.Flip_Kind))
                        {
                            fV = !fV;
                        }
                        if (fV)
                        {
                            sprite.FlipV();
                        }
                        DrawAnime(d2.ImageNo, anime.AlphaType);
                        // MEMO:Effectの都合上描画直前にブレンド設定
                        _spritePackage.AddSprite(sprite);

                        _isAnime = true;
                    }

                }
            }

        }

        private void DrawAnime(int image, int alpha)
        {
            bool doDraw = true;
            if (!_isAnime)
            {
                doDraw = false;
            }
            if (image == _imageNo && alpha == _alpha)
            {
                doDraw = false;
            }
            if (_imageNo == -1 || _alpha == -1)
            {
                doDraw = false;
            }

            if (doDraw)
            {
                _spritePackage.Shader = rGraphics.I.SpriteColorShader;
                _spritePackage.Texture = _textures[_imageNo];
                if (_alpha == RLEFT_ALPHA_ADD)
                {
                    rGraphics.I.SetBlendFunc(rBlendFuncMode.Add, rBlendFuncFactor.SrcAlpha, rBlendFuncFactor.One);
                }
                else if (_alpha == RLEFT_ALPHA_SUB)
                {
                    rGraphics.I.SetBlendFunc(rBlendFuncMode.ReverseSubtract, rBlendFuncFactor.SrcAlpha, rBlendFuncFactor.One);
                }
                else
                {
                    rGraphics.I.SetBlendFunc(rBlendFuncMode.Add, rBlendFuncFactor.SrcAlpha, rBlendFuncFactor.OneMinusSrcAlpha);
                }

                rGraphics.I.AlphaBlend = true;
                _spritePackage.Render();
                rGraphics.I.AlphaBlend = false;

                _isAnime = false;
                _spritePackage.RemoveSpriteAll();
            }
            _imageNo = image;
            _alpha = alpha;
        }

        /// <summary>
        /// 塗りつぶし(フィル)
        /// </summary>
        /// <param name="effect"></param>
        /// <param name="pos"></param>
        /// <param name="z"></param>
        private void DrawFill(EffectData effect, int pos, float z)
        {
            FillData fill = effect.FillData[pos];

            if (effect.NowFrame < fill.StartFrame)
            {
                return;
            }

            if (fill.EndFrame < effect.NowFrame)
            {
                return;
            }

            int alpha = LinearInterpolate(fill.StartFrame, fill.EndFrame, effect.NowFrame, fill.StartAlpha, fill.EndAlpha);
            if (alpha <= 0)
            {
                return;
            }

            if (alpha == 256)
            {
                alpha = 255;
            }

            // Anime復元
            DrawAnime(-1, -1);

            // Blend設定
            float alpha2 = alpha / (float)255;
            if (alpha < 255)
            {
                rGraphics.I.SetBlendFunc(rBlendFuncMode.Add, rBlendFuncFactor.SrcAlpha, rBlendFuncFactor.OneMinusSrcAlpha);
                rGraphics.I.AlphaBlend = true;
            }

#if ALVANIX_SCALING_ON
            rGraphicsUtil2D.FillRect(fill.Rect.x, fill.Rect.y, z, fill.Rect.width, fill.Rect.height, new rVector4(fill.Red / 255.0f, fill.Green / 255.0f, fill.Blue / 255.0f, alpha2));
#else
            rGraphicsUtil2D.FillRect(fill.Rect.x * MagnifyRate, fill.Rect.y * MagnifyRate, z, fill.Rect.width * MagnifyRate, fill.Rect.height * MagnifyRate, new rVector4(fill.Red / 255.0f, fill.Green / 255.0f, fill.Blue / 255.0f, alpha2));
#endif

            // 逆描画準備
            if (alpha < 255)
            {
                rGraphics.I.AlphaBlend = false;
            }
        }

        private void PlaySound(EffectData effect, int pos)
        {
            int frame = effect.SoundData[pos].Frame;
            int id = effect.SoundData[pos].Id - 1;

            // frame指定が合わないときは音を鳴らす予約をしない
            if (effect.NowFrame - 1 != frame || effect.InnerFrameCount != 0)
            {
                return;
            }

            if (id < 0)
            {
                return;
            }

            _soundPlayer.Play(id);
            return;
        }

        private void DoVibration(EffectData effect, int pos)
        {
            return;
        }

        private rTexture[] _textures = new rTexture[EFFECT_TEX_MAX];

        private EffectData[] _data;
        private EffectData[] _subData;
        private CutData[] _cutData;
        private IEffectResourceLoader _loader;
        private IEffectSoundPlayer _soundPlayer;
        private int _layerNum;
        private int _parentID;
        private int CAnimeStarget;
        private int CAnimeEtarget;
        private rSprite[] SpriteData;   // 本体
        private int SpriteCount;
        private rSpritePackage _spritePackage = new rSpritePackage(true);

        private bool _isAnime;
        private int _imageNo;
        private int _alpha;
        private const int EFFECT_SPRITE_MAX = 50;

        private const int EFFECT_INNER_FRAME_RATE = 3;

        private const int EFFECT_FRAME_INIT = -2;
        private const int EFFECT_FRAME_WAIT = -1;
        private const int EFFECT_FRAME_PAUSE = -3;
    }

}
