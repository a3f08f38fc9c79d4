using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;

namespace JaldaVel
{
	public partial class TweetDialog : Dialog
	{
		//Do not edit the code that is in this file.
		//This is an automatically generated file.
		
		private Sce.PlayStation.HighLevel.UI.EditableText TweetTextBox;
	
		private Sce.PlayStation.HighLevel.UI.Label TweetLabel;
	
		private Sce.PlayStation.HighLevel.UI.Button CancelButton;
	
		private Sce.PlayStation.HighLevel.UI.Button TweetButton;
	
        private Sce.PlayStation.HighLevel.UI.LayoutOrientation _currentLayoutOrientation;
        
        private void InitializeWidget()
        {
			InitializeWidget(LayoutOrientation.Landscape);
		}

        private void InitializeWidget( Sce.PlayStation.HighLevel.UI.LayoutOrientation orientation)
        {
            // Instantiation
            TweetTextBox = new Sce.PlayStation.HighLevel.UI.EditableText();
            TweetTextBox.Name = "TweetTextBox";
        
            TweetLabel = new Sce.PlayStation.HighLevel.UI.Label();
            TweetLabel.Name = "TweetLabel";
        
            CancelButton = new Sce.PlayStation.HighLevel.UI.Button();
            CancelButton.Name = "CancelButton";
        
            TweetButton = new Sce.PlayStation.HighLevel.UI.Button();
            TweetButton.Name = "TweetButton";
        
			// Appearance Editing 
            this.BackgroundStyle = Sce.PlayStation.HighLevel.UI.DialogBackgroundStyle.Custom;
            this.CustomBackgroundImage = new Sce.PlayStation.HighLevel.UI.ImageAsset("/Application/assets/TweetDialog.png");
            this.CustomBackgroundNinePatchMargin = new Sce.PlayStation.HighLevel.UI.NinePatchMargin(0,0,0,0);
            this.CustomBackgroundColor = new Sce.PlayStation.HighLevel.UI.UIColor(0.000000f,0.000000f,0.000000f,0.000000f);
            //
            // TweetDialog
            //
            this.AddChildLast(this.TweetTextBox);
            this.AddChildLast(this.TweetLabel);
            this.AddChildLast(this.CancelButton);
            this.AddChildLast(this.TweetButton);
            this.ShowEffect = new Sce.PlayStation.HighLevel.UI.BunjeeJumpEffect();
            this.HideEffect = new Sce.PlayStation.HighLevel.UI.TiltDropEffect();
            // 
            // TweetTextBox
            // 
            this.TweetTextBox.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1.000000f,1.000000f,1.000000f,1.000000f);
            this.TweetTextBox.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 28, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
            this.TweetTextBox.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Normal;
            this.TweetTextBox.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Top;
            // 
            // TweetLabel
            // 
            this.TweetLabel.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1.000000f,1.000000f,1.000000f,1.000000f);
            this.TweetLabel.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 28, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
            this.TweetLabel.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Normal;
            // 
            // CancelButton
            // 
            this.CancelButton.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1.000000f,1.000000f,1.000000f,1.000000f);
            this.CancelButton.TextFont = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 28, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
            // 
            // TweetButton
            // 
            this.TweetButton.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1.000000f,1.000000f,1.000000f,1.000000f);
            this.TweetButton.TextFont = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 28, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
        
            // Layout Setting
            SetWidgetLayout(orientation);
            
			// Update Language of Widgets
			UpdateLanguage();
        }
        
    public void SetWidgetLayout(Sce.PlayStation.HighLevel.UI.LayoutOrientation orientation)
        {
            if (orientation == Sce.PlayStation.HighLevel.UI.LayoutOrientation.Portrait) {
                //
                // TweetDialog
                //
                this.SetPosition(0.000000f,0.000000f);
                this.SetSize(300.000000f,640.000000f);
                this.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
            
                // 
                // TweetTextBox
                // 
                this.TweetTextBox.SetPosition(123.000000f,181.000000f);
                this.TweetTextBox.SetSize(360.000000f,56.000000f);
                this.TweetTextBox.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
                this.TweetTextBox.Visible = true;
                
                // 
                // TweetLabel
                // 
                this.TweetLabel.SetPosition(-43.000000f,18.000000f);
                this.TweetLabel.SetSize(214.000000f,36.000000f);
                this.TweetLabel.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
                this.TweetLabel.Visible = true;
                
                // 
                // CancelButton
                // 
                this.CancelButton.SetPosition(22.000000f,238.000000f);
                this.CancelButton.SetSize(214.000000f,56.000000f);
                this.CancelButton.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
                this.CancelButton.Visible = true;
                
                // 
                // TweetButton
                // 
                this.TweetButton.SetPosition(22.000000f,238.000000f);
                this.TweetButton.SetSize(214.000000f,56.000000f);
                this.TweetButton.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
                this.TweetButton.Visible = true;
                
            } else {
                //
                // TweetDialog
                //
                this.SetPosition(0.000000f,0.000000f);
                this.SetSize(640.000000f,320.000000f);
                this.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
            
                // 
                // TweetTextBox
                // 
                this.TweetTextBox.SetPosition(118.000000f,65.000000f);
                this.TweetTextBox.SetSize(481.000000f,159.000000f);
                this.TweetTextBox.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
                this.TweetTextBox.Visible = true;
                
                // 
                // TweetLabel
                // 
                this.TweetLabel.SetPosition(141.000000f,18.000000f);
                this.TweetLabel.SetSize(459.000000f,36.000000f);
                this.TweetLabel.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
                this.TweetLabel.Visible = true;
                
                // 
                // CancelButton
                // 
                this.CancelButton.SetPosition(51.000000f,242.000000f);
                this.CancelButton.SetSize(214.000000f,56.000000f);
                this.CancelButton.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
                this.CancelButton.Visible = true;
                
                // 
                // TweetButton
                // 
                this.TweetButton.SetPosition(374.000000f,242.000000f);
                this.TweetButton.SetSize(214.000000f,56.000000f);
                this.TweetButton.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
                this.TweetButton.Visible = true;
                
            }
            
			_currentLayoutOrientation = orientation;
        }  
        
        public void UpdateLanguage() 
        {
            this.TweetTextBox.Text = UIStringTable.Get(UIStringID.RESID_DEFAULT_MESSAGE);
            this.TweetTextBox.DefaultText = UIStringTable.Get(UIStringID.RESID_DEFAULT_MESSAGE);
            this.TweetLabel.Text = UIStringTable.Get(UIStringID.RESID_INPUT_MESSAGE);
            this.CancelButton.Text = UIStringTable.Get(UIStringID.RESID_CANCEL);
            this.TweetButton.Text = UIStringTable.Get(UIStringID.RESID_TWEET);
        }
	
        private void onShowing(object sender, EventArgs e) {
            switch(_currentLayoutOrientation) {
    	    case Sce.PlayStation.HighLevel.UI.LayoutOrientation.Landscape:
    			break;
    		case Sce.PlayStation.HighLevel.UI.LayoutOrientation.Portrait:
    			break;
    		}
    		
        }
        private void onShown(object sender, EventArgs e) {
            switch(_currentLayoutOrientation) {
    	    case Sce.PlayStation.HighLevel.UI.LayoutOrientation.Landscape:
    			break;
    		case Sce.PlayStation.HighLevel.UI.LayoutOrientation.Portrait:
    			break;
    		}
    		
        }
	
    }
}
