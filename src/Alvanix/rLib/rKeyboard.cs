using System;
using Sce.PlayStation.Core.Environment;

namespace Alvanix.rLib
{
	/// <summary>
	/// The host's on-screen keyboard.
	/// </summary>
	public class rKeyboard : IDisposable
	{
		TextInputDialog _dialog = new TextInputDialog();

		/// <summary>The text shown when it opens; once Completed, the text entered.</summary>
		public string Text
		{
			get { return _dialog.Text; }
			set { _dialog.Text = value; }
		}

		public rDialogState State
		{
			get
			{
				switch (_dialog.State)
				{
					case CommonDialogState.Running: return rDialogState.Active;
					case CommonDialogState.Finished: return rDialogState.Completed;
					default: return rDialogState.Sleeping;
				}
			}
		}

		/// <summary>0 when the user confirmed the text.</summary>
		public int Result
		{
			get { return (int)_dialog.Result; }
		}

		public void Open()
		{
			_dialog.Open();
		}

		public void Dispose()
		{
			_dialog.Dispose();
		}
	}
}
