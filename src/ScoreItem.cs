/*
 * A row widget for a score list that shows four text labels (rank, name, score and explain) side
 * by side. The constructor builds and styles the labels, adds them as children, then lays them out
 * horizontally. SetWidgetLayout can be called again to reposition the labels, and it records the
 * orientation that the two effect methods switch on. Creator supplies new rows to a list, and
 * onUpdate fills a row's four labels with text.
 */
using Sce.PlayStation.HighLevel.UI;

namespace JaldaVel
{
	/// <summary>
	/// Each instance is one list row. The row gets its text only through onUpdate; until then its
	/// labels stay empty.
	/// </summary>
	public class ScoreItem : ListPanelItem
	{
		private Label rank;
		private Label name;
		private Label score;
		private Label explain;
		public ScoreItem()
		{
			// The parameterless path always starts in the horizontal (landscape) layout.
			InitializeWidget();
		}
		
		// Widget Initialize Function
		private LayoutOrientation _currentLayoutOrientation;
		private void InitializeWidget()
		{
			this.InitializeWidget(LayoutOrientation.Horizontal);
		}
		/// <summary>
		/// The steps must run in order: labels are created before they are added, styled or
		/// positioned, and SetWidgetLayout needs all four to exist.
		/// </summary>
		private void InitializeWidget(LayoutOrientation orientation)
		{
			// init widget
			this.rank = new Label();
			this.rank.Name = "rank";
			this.name = new Label();
			this.name.Name = "name";
			this.score = new Label();
			this.score.Name = "score";
			this.explain = new Label();
			this.explain.Name = "explain";
			
			// set widget properties
			this.BackgroundColor = new UIColor((float)0.768627450000f,(float)0.764705900000f,(float)0.772549010000f,(float)1.000000000000f);
			

			// set widget hierarchy
			this.AddChildLast(this.rank);
			// AddChildLast appends, so the children end up in the order rank, name, score,
			// explain.
			this.AddChildLast(this.name);
			this.AddChildLast(this.score);
			this.AddChildLast(this.explain);
			
			// set widget text
			this.rank.TextColor = new UIColor((float)0.000000000000f,(float)0.000000000000f,(float)0.000000000000f,(float)1.000000000000f);
			// All four labels use the same 25-point regular system font, which fits within the 35
			// to 36 unit label heights set in SetWidgetLayout.
			this.rank.Font = new UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			// Character line breaking lets long text wrap at any character rather than only at
			// word boundaries.
			this.rank.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			this.name.TextColor = new UIColor((float)0.000000000000f,(float)0.000000000000f,(float)0.000000000000f,(float)1.000000000000f);
			this.name.Font = new UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			this.name.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			this.score.TextColor = new UIColor((float)0.000000000000f,(float)0.000000000000f,(float)0.000000000000f,(float)1.000000000000f);
			this.score.Font = new UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			this.score.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			this.explain.TextColor = new UIColor((float)0.000000000000f,(float)0.000000000000f,(float)0.000000000000f,(float)1.000000000000f);
			this.explain.Font = new UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			this.explain.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			
			// Set layout
			this.SetWidgetLayout(orientation);
			
			// Update Language;
			this.UpdateLanguage();
		}
		
		/// <summary>
		/// Method : SetWidgetLayout
		/// Change the widgets layout
		/// </summary>
		/// <param name="orientation">
		/// A <see cref="LayoutOrientation"/>
		/// The layout orientation. (Landscape or Portrait)
		/// </param>
		public void SetWidgetLayout(LayoutOrientation orientation)
		{
			// Only Vertical selects the portrait branch; Horizontal or any other value falls
			// through to the landscape default.
			switch(orientation)
			{
			case Sce.PlayStation.HighLevel.UI.LayoutOrientation.Vertical: // Portrait
				this.SetSize(50.000000f, 917.000000f);
				this.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.rank.SetPosition(7.000000f, 7.000000f);
				this.rank.SetSize(214.000000f, 36.000000f);
				this.rank.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.rank.Visible = true;
				this.name.SetPosition(281.000000f, 7.000000f);
				this.name.SetSize(214.000000f, 36.000000f);
				this.name.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.name.Visible = true;
				this.score.SetPosition(620.000000f, 7.000000f);
				this.score.SetSize(214.000000f, 36.000000f);
				this.score.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.score.Visible = true;
				this.explain.SetPosition(620.000000f, 7.000000f);
				this.explain.SetSize(214.000000f, 36.000000f);
				this.explain.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.explain.Visible = true;
				break;
			default: // Landscape
				this.SetSize(917.000000f, 50.000000f);
				this.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				// In landscape the columns abut, each starting where the previous one ends: rank 8
				// to 115, name 115 to 365, score 365 to 565, explain 565 to 916, inside the
				// 917-wide row.
				this.rank.SetPosition(8.000000f, 7.000000f);
				this.rank.SetSize(107.000000f, 35.000000f);
				this.rank.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.rank.Visible = true;
				this.name.SetPosition(115.000000f, 7.000000f);
				this.name.SetSize(250.000000f, 35.000000f);
				this.name.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.name.Visible = true;
				this.score.SetPosition(365.000000f, 7.000000f);
				this.score.SetSize(200.000000f, 35.000000f);
				this.score.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.score.Visible = true;
				this.explain.SetPosition(565.000000f, 7.000000f);
				this.explain.SetSize(351.000000f, 35.000000f);
				this.explain.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.explain.Visible = true;
				break;
			}
			// The orientation is stored after positioning, so InitializeDefaultEffect and
			// StartDefaultEffect branch on the layout that was last applied.
			this._currentLayoutOrientation = orientation;
		}
		
		/// <summary>
		/// Method : UpdateLanguage
		/// Change the text language
		/// </summary>
		public void UpdateLanguage()
		{
		}
		
		public void InitializeDefaultEffect()
		{
			switch(this._currentLayoutOrientation)
			{
			case LayoutOrientation.Vertical: // Portrait
				break;
			default: // Landscape
				break;
			}
		}
		
		public void StartDefaultEffect()
		{
			switch(this._currentLayoutOrientation)
			{
			case LayoutOrientation.Vertical: // Portrait
				break;
			default: // Landscape
				break;
			}
		}
		
		// This function is used in widget creation
		public static ListPanelItem Creator()
		{
			// Each call returns a new row that is already laid out horizontally, so a list can
			// build rows without setting them up further.
			return new ScoreItem();
		}
		
		/// <summary>
		/// All four texts are replaced together, with no formatting, so the caller must pass
		/// display-ready strings, for example a score already converted to text.
		/// </summary>
		public void onUpdate(string rank, string name, string score, string explain)
		{
			this.rank.Text = rank;
			this.name.Text = name;
			this.score.Text = score;
			this.explain.Text = explain;
		}
	}
}
