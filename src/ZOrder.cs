/*
 * Layer constants for drawing order, and helpers that add a vertical position to a layer so that,
 * within one layer, things lower on the map get larger values than things above them.
 */
using System.Runtime.CompilerServices;
using Alvanix;
using Alvanix.rLib;
using JaldaVel;
using JaldaVel.Script;

namespace JaldaVel
{
    /// <summary>
    /// ZOrder定数
    /// </summary>
    public static class ZOrder
    {
        #region 描画順上から順に並んでいる

        public const int Mapchip    = -5000;                // マップチップ
        /// <summary>
        /// Same value as Mapchip, so tiles and characters share one range and are ordered within it
        /// by the y offset from GetZOrder.
        /// </summary>
        public const int Character  = -5000;                  // キャラクターのベース
        public const int Effect     = -1000;                    // エフェクト

        public const int Sight      = -900;                           // 視界表現

        public const int MiniMap    = -150;                  // UIミニマップ系


        public const int BackGround = -120;                     // チャットの背景

        public const int UIPannel   = -100;                       // UIパネル一般

        public const int Fade       = -80;                          // フェイド

        public const int Message    = -70;                       // システム系メッセージUI

        public const int UIMenu     = -50;                        // UIメニュー系

        #endregion

        #region ZOrder算出関数

        /// <summary>
        /// ZOrder計算
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="baseZ">baseZ</param>
        public static float GetZOrder( float x,float y, float baseZ )
        {
            // x is ignored and only y shifts the layer: a character at y 12 gives -5000 + 12 =
            // -4988.
            return baseZ + y;
        }

        /// <summary>
        /// ZOrder計算
        /// </summary>
        /// <param name="p">p</param>
        /// <param name="baseZ">baseZ</param>
        public static float GetZOrder( TilePos p, float baseZ )
        {
            return baseZ + p.y;
        }
        #endregion
    }
}
