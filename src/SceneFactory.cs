/*
 * Builds the scene object for a scene number on request through rISceneFactory, and forces a
 * garbage collection on every call so the memory of the previous scene is reclaimed.
 */
using System;
using Alvanix.rLib;

namespace JaldaVel
{
    /// <summary>
    /// シーン生成
    /// </summary>
    public class SceneFactory : rISceneFactory
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SceneFactory()
        {
        }

        /// <summary>
        /// シーン作成
        /// </summary>
        /// <param name="sceneNo">シーン番号</param>
        /// <returns>作成したシーン本体</returns>
        public rIScene Create( int sceneNo )
        {
            rIScene     scene   =   null;
            // Any int is cast; a number other than Dungeon, Town or Title returns null, and the
            // collection below still runs.
            switch( (SceneID)sceneNo )
            {
            case SceneID.Dungeon:
                scene = new DungeonScene();
                break;

            case SceneID.Town:
                scene   = new TownScene();
                break;

            case SceneID.Title:
                scene   =   new TitleScene();
                break;
            default:
                break;
            }

            // 古いシーンのメモリ回収を強制実行する。
            System.GC.Collect();
            return scene;
        }
    }
}
