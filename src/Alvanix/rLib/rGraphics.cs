using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;

namespace Alvanix.rLib
{
	/// <summary>
	/// The drawing state, one instance reached through I: the host display, the camera, the render
	/// state (blend, depth, scissor) with its stack, the world matrix stack, the bound shader and
	/// textures, and the engine's own shaders. Initialize creates the display.
	/// </summary>
	public class rGraphics
	{
		struct RenderState
		{
			public bool AlphaBlend, DepthTest, ScissorTest, DepthWrite;
			public rBlendFuncMode BlendMode;
			public rBlendFuncFactor BlendSrc, BlendDst;
			public rDepthFuncMode DepthFunc;
			public rRecti Scissor;
		}

		static rGraphics _instance;
		public static rGraphics I { get { return _instance ?? (_instance = new rGraphics()); } }

		RenderState _state;
		Stack<RenderState> _states = new Stack<RenderState>();
		Stack<rMatrix4> _matrices = new Stack<rMatrix4>();
		rCamera _camera;

		public GraphicsContext Graphics { get; private set; }
		public rShader SpriteShader { get; private set; }
		public rShader SpriteColorShader { get; private set; }
		public rShader VertexColorShader { get; private set; }
		/// <summary>The size the game draws for; the cameras map it onto the screen.</summary>
		public rVector2 TargetScreenSize { get; set; }

		internal rShader Shader { get; set; }
		internal rTexture[] Textures = new rTexture[8];
		internal rMatrix4 World = rMatrix4.Identity;

		rGraphics()
		{
			_state.DepthTest = _state.DepthWrite = true;
			_state.BlendMode = rBlendFuncMode.Add;
			_state.BlendSrc = rBlendFuncFactor.SrcAlpha;
			_state.BlendDst = rBlendFuncFactor.OneMinusSrcAlpha;
			_state.DepthFunc = rDepthFuncMode.Less;
		}

		public void Initialize()
		{
			Graphics = new GraphicsContext();
			if (TargetScreenSize.x == 0) TargetScreenSize = ScreenSize;
			string[] uniform = { "WorldViewProj" };
			SpriteShader = new rShader("shaders/Sprite.cgx", new string[] { "a_Position", "a_TexCoord" }, uniform);
			SpriteColorShader = new rShader("shaders/SpriteColor.cgx", new string[] { "a_Position", "a_TexCoord", "a_Color" }, uniform);
			VertexColorShader = new rShader("shaders/VertexColor.cgx", new string[] { "a_Position", "a_Color" }, uniform);
		}

		public int width { get { return Graphics.Screen.Width; } }
		public int height { get { return Graphics.Screen.Height; } }
		public rVector2 ScreenSize { get { return new rVector2(width, height); } }

		/// <summary>Draws go through this camera, into its viewport.</summary>
		public rCamera Camera
		{
			get { return _camera; }
			set
			{
				_camera = value;
				if (value == null) return;
				rRecti v = value.Viewport;
				if (v.width == 0) v = new rRecti(0, 0, width, height);
				Graphics.SetViewport(v.x, v.y, v.width, v.height);
			}
		}

		public bool AlphaBlend { get { return _state.AlphaBlend; } set { _state.AlphaBlend = value; } }
		public bool DepthTest { get { return _state.DepthTest; } set { _state.DepthTest = value; } }
		public bool ScissorTest { get { return _state.ScissorTest; } set { _state.ScissorTest = value; } }

		public void SetBlendFunc(rBlendFuncMode mode, rBlendFuncFactor src, rBlendFuncFactor dst)
		{
			_state.BlendMode = mode; _state.BlendSrc = src; _state.BlendDst = dst;
		}

		public void SetDepthFunc(rDepthFuncMode func, bool write)
		{
			_state.DepthFunc = func; _state.DepthWrite = write;
		}

		/// <summary>The scissor box is given in the camera's coordinates and kept in screen pixels.</summary>
		public void SetScissor(rCamera camera, int x, int y, int w, int h)
		{
			rRect r = camera.AllMatrix.TransformPoint(new rRect(x, y, w, h));
			_state.Scissor = new rRecti((int)r.x, (int)r.y, (int)r.width, (int)r.height);
		}

		public void PushRenderState() { _states.Push(_state); }
		public void PopRenderState() { _state = _states.Pop(); }

		/// <summary>Later draws are transformed by m, then by the matrices pushed before it.</summary>
		public void PushMatrix(ref rMatrix4 m)
		{
			_matrices.Push(World);
			World = World * m;
		}

		public void PopMatrix() { World = _matrices.Pop(); }

		public void SetClearColor(float r, float g, float b, float a)
		{
			Graphics.SetClearColor(r, g, b, a);
		}

		/// <summary>Hands count vertices (or indices) to the display, with the state above.</summary>
		internal void Draw(rDrawMode mode, int count)
		{
			Graphics.DrawArrays(mode == rDrawMode.TRIANGLE_STRIP ? DrawMode.TriangleStrip : DrawMode.Triangles, 0, count);
		}
	}
}
