/*
 * Wraps TownManager as a scene. Load reads and decompresses Town.res, starts the manager's
 * resource loading and keeps an optional InitData. Update runs whatever _update holds:
 * InitializeProc waits for the read and for the manager to be ready, initializes it, opens a map
 * or starts a script, and shows the UI. After one further frame, UpdateProc forwards every frame
 * to the manager. Unload hides the UI and disposes the manager and the bound file.
 */
using System;

using Alvanix.rLib;

using JaldaVel.Data;

namespace JaldaVel
{
    public class TownScene : rIScene, IDisposable
    {
        /// <summary>
        /// isMap chooses between opening the given place and running the given script.
        /// </summary>
        public class InitData
        {
            public bool isMap;
            public PlaceID place;
            public ResourceID script;
        }

        TownManager _townManager = new TownManager();

        rBindFile _townRes;
        InitData _initData;

        public TownScene()
        {
            _update = InitializeProc;
        }

        ~TownScene() { }

        public void Dispose()
        {
            if (_townRes != null)
            {
                rResourceManager.I.Free<rBindFile>("Town.res", "Town");
                _townRes = null;
            }
        }

        public bool Update(float delta)
        {
            _update(delta);
            return true;
        }

        public bool Render()
        {
            _townManager.Render();
            return true;
        }

        public bool Load(object data)
        {
            _townRes = rResourceManager.I.Get<rBindFile>("Town.res", "Town");
            _townRes.Decompress();
            _townRes.ReadAll();
            _townManager.LoadResource();

            _initData = data as InitData;
            return true;
        }

        public bool Unload()
        {
            GameMain.I.ScriptManager.BustupManager.ClearResource();
            GameMain.I.UIPannel.IsVisible = false;
            GameMain.I.MenuWindow.IsVisible = false;

            _townManager.Dispose();
            this.Dispose();
            return true;
        }

        public bool Puase()
        {
            return true;
        }

        public bool Restart()
        {
            return true;
        }

        public object Backup()
        {
            return null;
        }

        Func<float, bool> _update;

        bool InitializeProc(float delta)
        {
            // Keeps waiting while the bound file is still being read.
            if (_townRes.isReading)
            {
                return true;
            }

            if (!_townManager.IsReady)
            {
                return false;
            }
            _townManager.Initialize();
            if (_initData != null)
            {
                if (_initData.isMap)
                {
                    _townManager.CreateMap(_initData.place, true);
                }
                else
                {
                    GameMain.I.ScriptManager.LoadAndStart(_initData.script, false);
                }
            }
            else
            {
                // Without InitData, the town's main place is opened with its opening script.
                _townManager.CreateMap(PlaceID.TownMain, true);
            }

            GameMain.I.UIPannel.IsVisible = true;
            GameMain.I.MenuWindow.IsVisible = true;


            // One frame passes with a delegate that only swaps in UpdateProc, so
            // TownManager.Update first runs on the frame after that.
            _update = (float dt) =>
            {
                _update = UpdateProc;
                return true;
            };
            return true;
        }

        bool UpdateProc(float delta)
        {
            _townManager.Update(delta);
            return true;
        }
    }
}
