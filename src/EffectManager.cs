/*
 * Wraps an Effect2DSystem so game code drives 2D effects through numbered EffectData handles.
 * EffectManager loads the system resources, initializes the system once with textures and cut
 * data, hands out handles with the lowest free number, and forwards each handle's calls to the
 * system by that number. Effect data is fetched through LogueEffectResourceLoader as an offset
 * from a base resource ID, and sounds go through LogueEffectSoundPlayer. Each Update moves every
 * effect that is not fixed to the shared map position before the system advances.
 */
using System;
using System.Collections.Generic;

using Alvanix.rLib;

using JaldaVel.Data;
using JaldaVel.Sound;

namespace JaldaVel 
{
    /// <summary>
    /// エフェクト
    /// </summary>
    public class EffectData : IDisposable
    {
        EffectManager _manager = null;
        /// <summary>
        /// Slot number in the manager's list and the key passed to the effect system for every
        /// forwarded call; set to -1 once Dispose finishes.
        /// </summary>
        public int No { get; protected set; }
        /// <summary>
        /// マップスクロールに追従しない
        /// </summary>
        public bool IsFix { get; set; }

        public EffectData(EffectManager manager, int no)
        {
            _manager = manager;
            No = no;
        }

        ~EffectData()
        {
            Dispose();
        }
        
        /// <summary>
        /// Unloads and destroys the slot. Destroy removes this handle from the list before calling
        /// Dispose again, so the nested call finds it absent and stops there; No is reset to -1
        /// only after both calls return.
        /// </summary>
        public void Dispose()
        {
            // Keeps the finalizer from running Dispose a second time after an explicit call.
            GC.SuppressFinalize(this);
            _manager.Unload(this);
            _manager.Destroy(this);
            No = -1;
        }

        public void Load(EffectID id)
        {
            // The manager's result (the handle, or null when loading fails) is not passed back to
            // the caller.
            _manager.Load(this, id);
        }

        public void Unload()
        {
            _manager.Unload(this);
        }

        public void SetPlayerTarget(int x, int y, float z)
        {
            _manager.SetPlayerTarget(No, x, y, z);
        }

        public void SetEnemyTarget(int x, int y, float z)
        {
            _manager.SetEnemyTarget(No, x, y, z);
        }

        /// <summary>
        /// エフェクトを再生
        /// </summary>
        /// <param name="loopNum">ループ回数</param>
        public void Start(int loopNum)
        {
            _manager.Start(No, loopNum);
        }
        public void Stop()
        {
            _manager.Stop(No);
        }
        /// <summary>
        /// 画面フラッシュ
        /// </summary>
        /// <param name="z"></param>
        public void SetFillZ(float z)
        {
            _manager.SetFillZ(No, z);
        }

        public void SetCamera(rCamera camera)
        {
            _manager.SetCamera(No, camera);
        }

        /// <summary>
        /// エフェクトが再生中かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsPlaying()
        {
            return _manager.IsPlaying(No);
        }

    }
}


namespace JaldaVel
{
    /// <summary>
    /// ローダー
    /// </summary>
    public class LogueEffectResourceLoader : IEffectResourceLoader, IDisposable
    {
        /// <summary>
        /// The first effect's resource; the effect id is an offset from it.
        /// </summary>
        const ResourceID EffectResourceID = ResourceID.e001_skill_dat;

        /// <summary>
        /// Tracks every effect file fetched by Load so Dispose can release them together.
        /// </summary>
        rResourceTag _resTag = new rResourceTag("EffectLoader");

        public void Dispose()
        {
            _resTag.Free();
        }

        public rDataBuffer Load(int id)
        {
            // For id 3 this asks for resource EffectResourceID + 3 from the Common group.
            var resfile = _resTag.Get<rResourceFile>((int)EffectResourceID + id, "Common");

            // Blocks until the file is fully read, since its buffer is returned straight away.
            resfile.ReadAllWait();

            return resfile.Buffer;
        }

        public void Unload(int id)
        {
            // Uses the same offset as Load, so it releases the file that Load fetched for this id.
            _resTag.Free<rResourceFile>((int)EffectResourceID + id, "Common");
        }
    }

    /// <summary>
    /// SE再生インターフェース
    /// </summary>
    public class LogueEffectSoundPlayer : IEffectSoundPlayer, IDisposable
    {
        public void Dispose()
        {
        }

        public void Play(int id)
        {
            // The effect's sound number is looked up in EffectSound.sData, and the ID found there
            // is played through the game's sound manager.
            GameMain.I.SoundManager.LoadAndPlay(EffectSound.sData[id].ID, false);
        }
    }

    public class EffectManager : rIRenderer, IDisposable
    {
        /// <summary>
        /// エフェクトの座席と描画の位置関係を調整するために必要
        /// 随時、エフェクト、座標調整を行い、この値は変更してはいけません。
        /// </summary>
        const int MagnifyRate = 2;

        /// <summary>
        /// システム情報
        /// </summary>
        protected class EffectSystemData
        {
            /// <summary>
            /// 速度
            /// </summary>
            public int nSpeed;
            // エフェクトシステムの位置をスクロールなどで変動する場合に利用する

            public rVector3 Pos;
        }

        rCamera _defaultCamera;

        /// <summary>
        /// Every live handle; Create scans it for a free number and Update walks it each frame.
        /// </summary>
        List<EffectData> _effectList = new List<EffectData>();

        /// <summary>
        /// Set by LoadResource; IsReady reads its ready state.
        /// </summary>
        rBindFile _systemResFile;

        Effect2DSystem _effect2d = new Effect2DSystem();
        IEffectResourceLoader _loader;
        IEffectSoundPlayer _soundPlayer;
        EffectSystemData _systemData = new EffectSystemData();

        public bool IsReady
        {
            // True once the system resource file reports ready, and stays true after Initialize
            // has run even though Initialize frees that file through the tag.
            get { return (_systemResFile != null && _systemResFile.isReady) || _initialized; }
        }

        bool _initialized;

        rResourceTag _resTag = new rResourceTag("EffectManager");


        public EffectManager()
        {
            _loader = new LogueEffectResourceLoader();
            _soundPlayer = new LogueEffectSoundPlayer();
        }

        /// <summary>
        /// エフェクトシステム用リソースを読み込みます
        /// </summary>
        /// <returns>ファイル読み込み成功ならばtrue</returns>
        public bool LoadResource()
        {
            _systemResFile = _resTag.Get<rBindFile>("EffectSystem.res");
            // Completion is reported through IsReady, not through the return value, which is
            // always true.
            _systemResFile.ReadAll();

            return true;
        }

        /// <summary>
        /// エフェクトシステム用リソースを破棄します
        /// </summary>
        /// <returns>リソース解放成功ならばtrue</returns>
        public bool UnloadResource()
        {
            _resTag.Free();
            return true;
        }

        /// <summary>
        /// エフェクトシステムを初期化します
        /// </summary>
        /// <param name="defaultCamera">登録するカメラ</param>
        public void Initialize(rCamera defaultCamera)
        {
            // Repeated calls return at once; the flag is set before any work, so a second call
            // never reinitializes the system.
            if (_initialized)
            {
                return;
            }

            _initialized = true;


            _effect2d.MagnifyRate = MagnifyRate;

            rTexture[] effTexList = new rTexture[]
            {
                _resTag.Get<rTexture>((int)ResourceID.EffectTex1, "Common"),
                _resTag.Get<rTexture>((int)ResourceID.EffectTex2, "Common"),
            };

            var resfile = _resTag.Get<rResourceFile>((int)ResourceID.EffectCut, "Common");
            // Read synchronously because its buffer is handed to SystemInit in the next step.
            resfile.ReadAllWait();

            _effect2d.SystemInit(_loader, _soundPlayer,
                16,
                10,
                effTexList, resfile.Buffer);

            _systemData.nSpeed = 1;

            // Both the cut file and the system resource file are released through the tag once
            // SystemInit has returned.
            _resTag.Free< rResourceFile >((int)ResourceID.EffectCut, "Common");
            _resTag.Free<rBindFile>("EffectSystem.res");


            // Stored last; Create passes this camera to each new effect, so Initialize must come
            // before Create for effects to receive it.
            _defaultCamera = defaultCamera;
        }

        /// <summary>
        /// エフェクトシステムを破棄する
        /// </summary>
        public void Dispose()
        {
            // Clearing the flag lets IsReady fall back to the state of the resource file.
            _initialized = false;

            _effect2d.Dispose();
            _loader.Dispose();
            
            UnloadResource();
        }

        /// <summary>
        /// Picks the lowest number not in use: with 0, 1 and 3 taken, the loop stops at 2. The slot
        /// is created in the system before the default camera is set on it.
        /// </summary>
        public EffectData Create()
        {
            int no = 0;
            while (_effectList.Exists(d => d.No == no))
            {
                ++no;
            }

            var data = new EffectData(this, no);
            _effectList.Add(data);
            _effect2d.Create(data.No);
            _effect2d.SetCamera(data.No, _defaultCamera);

            return data;
        }
        public void Destroy(EffectData data)
        {
            // Makes a second Destroy of the same handle, including the one coming back from
            // EffectData.Dispose, do nothing.
            if (_effectList.Contains(data))
            {
                // The system slot is destroyed while data.No still holds the number, since the
                // nested Dispose resets it to -1.
                _effect2d.Destroy(data.No);
                _effectList.Remove(data);
                data.Dispose();
            }
        }

        public EffectData Get(int no)
        {
            // Returns null when no handle has that number.
            return _effectList.Find(d => d.No == no);
        }

        /// <summary>
        /// エフェクト情報をコピーします
        /// </summary>
        /// <param name="OrgEftID">リソース上のエフェクトID</param>
        /// <param name="SetEftID">内部でのエフェクトID</param>
        /// <param name="loopNum">エフェクトのループ回数</param>
        /// <returns>成功したかどうか</returns>
        public bool Copy(int OrgEftID, int SetEftID, int loopNum)
        {
            return _effect2d.CopyData(OrgEftID, SetEftID, loopNum);
        }

        /// <summary>
        /// システム情報の設定
        /// </summary>
        /// <param name="nSpeed">エフェクト速度</param>
        public void SetSpeed(int nSpeed)
        {
            // Passed to the effect system on every Update; Initialize sets it to 1.
            _systemData.nSpeed = nSpeed;
        }

        /// <summary>
        /// エフェクトシステムから得られる数値を取得
        /// </summary>
        /// <param name="eftFile">エフェクトファイル番号</param>
        /// <returns></returns>
        public int GetFrameNum(int eftFile)
        {
            // Reads the raw bytes of an effect file from the Common group and effect category, and
            // lets the system count its frames.
            var file = rResourceManager.I.Get<rResourceFile>(eftFile, "Common", "effect");
            return _effect2d.GetFrameNumFromData(file.bytes);
        }

        /// <summary>
        /// エフェクトの登録等に必要な情報の設定
        /// </summary>
        /// <param name="x">x座標</param>
        /// <param name="y">y座標</param>
        /// <param name="z">z座標</param>
        public void SetMapEffect(float x, float y, float z)
        {
            // Shared position that Update copies to every effect whose IsFix is false.
            _systemData.Pos.x = x;
            _systemData.Pos.y = y;
            _systemData.Pos.z = z;
        }

        /// <summary>
        /// エフェクトシステムの更新
        /// </summary>
        public void Update(float dlt)
        {
            // Fixed effects keep their own position; every other effect is moved to the shared map
            // position each frame before the system advances.
            foreach (var data in _effectList)
            {
                if (!data.IsFix)
                {
                    _effect2d.SetPosition(data.No, _systemData.Pos);
                }
            }

            _effect2d.Update(_systemData.nSpeed);
        }

        /// <summary>
        /// エフェクトシステムの描画
        /// </summary>
        public void Render()
        {
            // Draws every effect with no extra offset.
            _effect2d.Draw(0, 0);
        }

        /// <summary>
        /// エフェクトを読み込む
        /// </summary>
        /// <param name="data">エフェクト</param>
        /// <param name="id">エフェクトID</param>
        internal EffectData Load(EffectData data, EffectID id)
        {
            // Returns the handle on success and null if the system cannot load the id.
            if (_effect2d.Load(data.No, (int)id))
                return data;

            return null;
        }

        internal bool Unload(EffectData data)
        {
            // A null handle returns false without touching the system.
            if (data == null)
                return false;

            _effect2d.Unload(data.No);
            return true;
        }

        internal void SetPlayerTarget(int no, int x, int y, float z)
        {
            // Player targets use kind 1 and shift the point by -48 and -30: x 100, y 50 becomes
            // 52, 20.
            _effect2d.SetTarget(no, 1, x - 48, y - 30, z);
        }

        internal void SetEnemyTarget(int no, int x, int y, float z)
        {
            // Enemy targets use kind 2 and shift both coordinates by +4: x 100, y 50 becomes 104,
            // 54.
            _effect2d.SetTarget(no, 2, x + 4, y + 4, z);
        }

        internal void Start(int no, int loopNum)
        {
            _effect2d.Start(no, loopNum);
        }

        internal void Stop(int no)
        {
            _effect2d.Stop(no);
        }

        internal void SetFillZ(int no, float z)
        {
            _effect2d.SetFillZ(no, z);
        }

        #region ShouldLogue

        public bool IsPlaying(int no)
        {
            return _effect2d.IsPlaying(no);
        }


        public void SetCamera(int no, rCamera camera)
        {
            _effect2d.SetCamera(no, camera);
        }
        #endregion
    }
}
