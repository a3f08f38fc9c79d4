using System;
using Sce.PlayStation.Core.Environment;

namespace Alvanix.rLib
{
	/// <summary>
	/// The program's start and frame loop. Run calls Initialize, then Start once IsReady holds, then each
	/// frame Update, Render, the swap and PostSwap, until the host closes the program; then Terminate.
	/// </summary>
	public class rGameFramework : IDisposable
	{
		/// <summary>The frame period of the 60 Hz display, whatever time really passes.</summary>
		public float DeltaTime { get { return 1f / 60f; } }
		public rInputPad Pad { get; private set; }
		public rTouchController Touch { get { return rTouchController.I; } }
		public rRenderLayer RootLayer { get; private set; }
		public rSceneManager SceneManager { get; private set; }

		public rGameFramework()
		{
			Pad = new rInputPad();
			RootLayer = new rRenderLayer();
			SceneManager = new rSceneManager();
		}

		public void Run(string[] args)
		{
			Initialize();
			bool started = false;
			while (true)
			{
				rSimpleTask.WaitIdle();
				SystemEvents.CheckEvents();
				if (SystemEvents.ExitRequested) break;
				if (!started && IsReady())
				{
					Start();
					started = true;
				}
				if (started)
				{
					Pad.Update(DeltaTime);
					Update();
					Render();
				}
				rGraphics.I.Graphics.SwapBuffers();
				PostSwap();
			}
			Terminate();
		}

		public void Dispose()
		{
			rGraphics.I.Graphics.Dispose();
		}

		/// <summary>Sets up the graphics (for rGraphics.TargetScreenSize, set before).</summary>
		protected virtual void Initialize()
		{
			rGraphics.I.Initialize();
		}

		protected virtual void Terminate() { }
		protected virtual bool IsReady() { return true; }
		protected virtual void Start() { }
		protected virtual void Update() { }
		protected virtual void Render() { }
		protected virtual void PostSwap() { }
	}
}
