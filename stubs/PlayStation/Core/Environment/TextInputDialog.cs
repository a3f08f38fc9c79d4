// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Environment
{
	/// <summary>The on-screen keyboard. Once open, it finishes with OK and the input file's next text line
	/// (one reached on this frame or before, and not taken by an earlier keyboard), at the earliest on the
	/// frame after the one it was opened in. Until then it stays open.</summary>
	public class TextInputDialog : IDisposable
	{
		int _openFrame;
		CommonDialogState _state;

		public string Text { get; set; }
		public CommonDialogResult Result { get; private set; }
		public CommonDialogState State
		{
			get
			{
				if (_state == CommonDialogState.Running && _openFrame < SystemEvents.Frame && InputScript.Texts.Count > 0)
				{
					Text = InputScript.Texts.Dequeue();
					Result = CommonDialogResult.OK;
					_state = CommonDialogState.Finished;
				}
				return _state;
			}
		}

		public void Open()
		{
			_openFrame = SystemEvents.Frame;
			_state = CommonDialogState.Running;
		}

		public void Dispose()
		{
			_state = CommonDialogState.Stopped;
		}
	}
}
