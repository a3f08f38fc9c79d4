using System;
using System.Xml.Serialization;
using Alvanix.rLib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace JaldaVel
{
    /// <summary>
    /// Placeholder map object: the position, direction and move calls are no-ops, and it has no
    /// renderer, so it only stores properties set directly.
    /// </summary>
    public class MapObjectDammy : iMapObject
    {
        /// <summary>
        /// ダミーオブジェクト用コンストラクタ
        /// </summary>
        /// <param name="map"></param>
        public MapObjectDammy( MapData map )
        {
            // The map is kept only so RenderPos can convert the tile position to screen
            // coordinates.
            _map = map;
        }

        #region iMapObject メンバ
        /// <summary>
        /// 名前
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 種類
        /// </summary>
        public ObjectType Type { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 有効か
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// 移動中か
        /// </summary>
        public bool IsMove{ get; set; }

        /// <summary>
        /// 座標
        /// </summary>
        public TilePos Pos { get; set; }

        /// <summary>
        /// 向き
        /// </summary>
        public Direction Dir
        {
            get;
            set;
        }

        /// <summary>
        /// 描画座標
        /// </summary>
        public rVector2 RenderPos
        {
            get
            {
                // Computed on every read from the current Pos, so it follows any direct assignment
                // to Pos.
                return _map.GetRenderPos( Pos );
            }
        }

        /// <summary>
        /// 座標を設定する
        /// </summary>
        /// <param name="pos"></param>
        public void SetPosition( TilePos pos )
        {
        }

        /// <summary>
        /// 方向を設定する
        /// </summary>
        /// <param name="dir"></param>
        public void SetDirection( Direction dir )
        {
        }

        /// <summary>
        /// 移動する
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="speed"></param>
        public void Move( TilePos pos, float speed )
        {
        }
        #endregion

        #region rIActor メンバ
        public void Dispose()
        {
        }

        public void Update( float delta )
        {
        }

        public rIRenderer Renderer
        {
            get
            {
                // Callers must handle a null renderer, since this object never draws anything.
                return null;
            }
        }
        #endregion

        private MapData _map;
    }
}
