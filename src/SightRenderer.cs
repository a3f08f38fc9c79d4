/*
 * Draws the dark overlay that limits what the target character can see. Create must be called once
 * before Render; it builds a 960 by 544 quad of half-transparent black. Render first draws a faint
 * lit area from the target's Sight rectangle at depth -899, then draws the overlay at -900 around
 * the target. The caller's camera and render state are swapped out and restored at the end.
 */
using System;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    /// <summary>
    /// 視界のレンダラ
    /// </summary>
    public class SightRenderer : rIRenderer , IDisposable
    {
        private rVerticesBuffer<rVerticesP3C> _darkVBuffer;

        /// <summary>
        /// 視界を取る対象
        /// </summary>
        public DungeonCharacter Target
        {
            get;
            set;
        }

        public SightRenderer()
        {

        }

        public void Dispose()
        {
            if (_darkVBuffer != null)
            {
                _darkVBuffer.Dispose();
            }
        }

        /// <summary>
        /// 暗視界を作る
        /// </summary>
        public void Create()
        {
            _darkVBuffer = new rVerticesBuffer<rVerticesP3C>();
            rVerticesP3C vertices = new rVerticesP3C();
            vertices.Create(4);
            _darkVBuffer.Create(vertices);

            rVector3[] v = vertices.Pos;
            v[0].x = -480.0f; v[0].y = -272.0f;
            v[1].x = -480.0f; v[1].y = 272.0f;
            v[2].x = 480.0f; v[2].y = -272.0f;
            v[3].x = 480.0f; v[3].y = 272.0f;
            rVector4[] c = vertices.Color;
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = new rVector4(0.0f, 0.0f, 0.0f, 0.5f);
            }

            _darkVBuffer.Bind(vertices);
        }

        /// <summary>
        /// レンダリング
        /// </summary>
        public void Render()
        {
            // Saved so the caller's camera can be restored after drawing with the default camera.
            rCamera camera = rGraphics.I.Camera;

            rGraphics.I.Camera = GameMain.I.DefaultCamera;

            rGraphics.I.PushRenderState();
            rGraphics.I.AlphaBlend = true;
            
            rRecti r = Target.Sight;
            // A sight 1 wide or 1 tall draws no lit area. Sights up to 3 by 3 get a circle of
            // radius 75 around the target, and larger sights get a rectangle padded around the
            // tile bounds.
            if (r.width != 1 && r.height != 1)
            {
                if (r.width <= 3 && r.height <= 3)
                {
                    rVector2 p = Target.RenderPos;
                    rGraphicsUtil2D.FillCircle(p.x, Target.RenderPos.y, -899.0f, 75.0f, new rVector4(1, 1, 1, 0.01f));
                }
                else
                {
                    // Tiles are 48 units. A sight at x 2, y 4, sized 5 by 5, gives a rect at
                    // (1.25*48, 2.5*48) = (60, 120), sized 6.5*48 by 7.25*48 = 312 by 348.
                    rGraphicsUtil2D.FillRect(new rRect((r.x - 0.75f) * 48.0f, (r.y - 1 - 0.5f) * 48.0f,
                                                    (r.width + 1.5f) * 48.0f, (r.height + 1.0f + 1.25f) * 48.0f),
                                        -899.0f, new rVector4(1, 1, 1, 0.01f));
                }

            }

            // The quad's vertices are fixed around the origin, so these parameters carry the
            // target's render position and make the darkness follow the character.
            rGraphics.I.VertexColorShader.SetParameter(0,
                Target.RenderPos.x, Target.RenderPos.y, -900.0f, 1.0f, 1.0f);
            rGraphics.I.VertexColorShader.Set();
            _darkVBuffer.Draw(rDrawMode.TRIANGLE_STRIP);

            rGraphics.I.PopRenderState();

            rGraphics.I.Camera = camera;
        }




    }
}
