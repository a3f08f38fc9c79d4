using System;

namespace JaldaVel
{
	/// <summary>
	/// Posts the player's tweets through the Twitter sign-in service. The game is held while a
	/// tweet is on its way (IsBusy) and while a failure is shown in an ErrorDialog.
	/// </summary>
	public class LogueTwitter
	{
		TwitterUserData _user;
		string _text;
		byte[] _image;

		public bool IsBusy { get; private set; }

		public LogueTwitter(TwitterUserData user)
		{
			_user = user;
		}

		/// <summary>The tweet is sent on the next Update.</summary>
		public void Tweet(string text, byte[] image)
		{
			_text = text;
			_image = image;
			IsBusy = true;
		}

		public void Update(float delta)
		{
			if (_text == null)
			{
				return;
			}
			string error = Twitter.SignInService.Tweet(_user.AccessToken, _user.AccessTokenSecret, _text, _image);
			_text = null;
			_image = null;
			if (error == null)
			{
				IsBusy = false;
				return;
			}
			// The platform UI takes the touches until the player closes the message.
			ErrorDialog dialog = new ErrorDialog();
			dialog.Message = error;
			dialog.Hidden += (sender, e) =>
			{
				GameMain.I.UIManager.IsEnable = false;
				IsBusy = false;
			};
			GameMain.I.UIManager.IsEnable = true;
			dialog.Show();
		}
	}
}
