/*
 * Wires the dialog's buttons: Showing and Hidden keep IsOpen current, Tweet posts the text with
 * Image and then hides, and Cancel only hides.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;

namespace JaldaVel
{
	public partial class TweetDialog : Dialog
	{
		
		#region addition
		
		public bool IsOpen { get;protected set; }
		public byte[] Image { get; set; }
		
		#endregion
		
		#region SetupNow
		public TweetDialog() : base(null,null)
		{
			InitializeWidget();
			Showing += (sender,e) => { IsOpen = true;};
			Hidden += (sender,e) => {IsOpen = false;};
			TweetButton.ButtonAction += (sender,e)=>{
				if(string.IsNullOrEmpty(TweetTextBox.Text)) {return;}
				// Both buttons are disabled before hiding, so a second press during the hide
				// effect cannot post or hide again.
				CancelButton.Enabled = false;
				TweetButton.Enabled = false;
				GameMain.I.Twitter.Tweet(TweetTextBox.Text,Image);
				Hide();
			};
			CancelButton.ButtonAction += (sender,e)=>{
				CancelButton.Enabled = false;
				TweetButton.Enabled = false;
				Hide();
			};
		}
		#endregion
	}
}
