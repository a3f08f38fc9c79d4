/*
 * Shows an error message with a single OK button. The constructor builds a label and a button,
 * styles them, lays them out for horizontal orientation and wires the button to hide the dialog.
 * Callers set Message before showing it. SetWidgetLayout can be called again to switch between the
 * two fixed pixel layouts, and it records the chosen orientation for the show handlers to read.
 */
using System;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Input;

namespace JaldaVel
{
	public class ErrorDialog : Sce.PlayStation.HighLevel.UI.Dialog
	{
		/// <summary>
		/// Holds the error text; its Text is read and written through the Message property.
		/// </summary>
		private Sce.PlayStation.HighLevel.UI.Label MessageLabel;
		private Sce.PlayStation.HighLevel.UI.Button OKButton;

		/// <summary>
		/// Used by the constructor, so the dialog always starts in the horizontal layout.
		/// </summary>
		private void InitializeWidget()
		{
			this.InitializeWidget(LayoutOrientation.Horizontal);
		}

		/// <summary>
		/// Orientation last applied by SetWidgetLayout; read by onShowing and onShown.
		/// </summary>
		private LayoutOrientation _currentLayoutOrientation;
		
		/// <summary>
		/// Both children must be created and added before SetWidgetLayout runs, because the layout
		/// sets their positions and sizes; UpdateLanguage then fills the button caption.
		/// </summary>
		private void InitializeWidget(LayoutOrientation orientation)
		{
			this.MessageLabel = new Sce.PlayStation.HighLevel.UI.Label();
			this.MessageLabel.Name = "MessageLabel";
			
			this.OKButton = new Sce.PlayStation.HighLevel.UI.Button();
			this.OKButton.Name = "OKButton";
			
			this.AddChildLast((Sce.PlayStation.HighLevel.UI.Widget)this.MessageLabel);
			this.AddChildLast((Sce.PlayStation.HighLevel.UI.Widget)this.OKButton);
			
			this.ShowEffect = new Sce.PlayStation.HighLevel.UI.BunjeeJumpEffect();
			this.HideEffect = new Sce.PlayStation.HighLevel.UI.TiltDropEffect();
			
			this.MessageLabel.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0f, 0f, 0f, 1f);
			this.MessageLabel.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System,
			                                                            (int)25,
			                                                            Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			// Breaking by character lets long messages wrap inside the fixed label width even when
			// they have no spaces.
			this.MessageLabel.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			this.MessageLabel.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
			
			this.OKButton.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0f, 0f, 0f, 1f);
			this.OKButton.TextFont = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System,
			                                                            (int)25,
			                                                            Sce.PlayStation.Core.Imaging.FontStyle.Regular);

			this.SetWidgetLayout(orientation);
			this.UpdateLanguage();
		}

		/// <summary>
		/// Uses absolute pixel positions with Anchors.None, so nothing resizes with the parent.
		/// Only Vertical gets the narrow 120 by 480 frame; Horizontal and any other value fall to
		/// the 480 by 180 default.
		/// </summary>
		public void SetWidgetLayout(LayoutOrientation orientation)
		{
			switch (orientation)
			{
			case LayoutOrientation.Vertical :
				this.SetPosition(0f, 0f);
				this.SetSize(120f, 480f);
				this.Anchors = Anchors.None;

				this.MessageLabel.SetPosition(84f, 32f);
				this.MessageLabel.SetSize(214f, 36f);
				this.MessageLabel.Anchors = Anchors.None;
				this.MessageLabel.Visible = true;

				this.OKButton.SetPosition(97f, 104f);
				this.OKButton.SetSize(214f, 56f);
				this.OKButton.Anchors = Anchors.None;
				this.OKButton.Visible = true;

				break;
			
			default :
				this.SetPosition(0f, 0f);
				this.SetSize(480f, 180f);
				this.Anchors = Anchors.None;

				this.MessageLabel.SetPosition(45f, 31f);
				this.MessageLabel.SetSize(389f, 58f);
				this.MessageLabel.Anchors = Anchors.None;
				this.MessageLabel.Visible = true;

				// In the 480-wide frame, the 214-wide button at x 133 leaves (480 - 214) / 2 = 133
				// on each side, so it sits centered.
				this.OKButton.SetPosition(133f, 102f);
				this.OKButton.SetSize(214f, 56f);
				this.OKButton.Anchors = Anchors.None;
				this.OKButton.Visible = true;
				break;
			}
			
			_currentLayoutOrientation = orientation;
		}
		
		/// <summary>
		/// The caption is fixed text and does not change with any language setting.
		/// </summary>
		public void UpdateLanguage()
		{
			this.OKButton.Text = "OK";
		}

		private void onShowing(object sender, System.EventArgs e)
		{
			switch (_currentLayoutOrientation)
			{
			default : break;
			}
		}
		
		private void onShown(object sender, System.EventArgs e)
		{
			switch (_currentLayoutOrientation)
			{
			default : break;
			}
		}

		/// <summary>
		/// Reads and writes the label text directly; the dialog keeps no separate copy of the
		/// message.
		/// </summary>
		public string Message
		{
			get
			{
				return this.MessageLabel.Text;
			}
			set
			{
				this.MessageLabel.Text = value;
			}
		}

		/// <summary>
		/// Passes null for both base constructor arguments. Pressing OK calls Hide, which plays the
		/// HideEffect set in InitializeWidget.
		/// </summary>
		public ErrorDialog() : base(null, null)
		{
			this.InitializeWidget();
			this.OKButton.ButtonAction += (object sender, TouchEventArgs e) =>
			{
				this.Hide();
			};
		}
	}
}
