namespace KingdomsComponent
{
	/// <summary>
	/// Shows the advisor's story panel with a text.
	/// </summary>
	public class ShowAdvisorStoryPanel : TutorialCommand
	{
		public ShowAdvisorStoryPanel(bool hideDismiss, string textID, AdvisorPanelMode advisorMode)
			: base(TutorialCommandType.ShowAdvisorStory)
		{
			HideDismiss = hideDismiss;
			TextID = textID;
			AdvisorMode = advisorMode;
		}

		public bool HideDismiss { get; private set; }

		/// <summary>
		/// A localisation key, or text used as it is when it starts with "&lt;".
		/// </summary>
		public string TextID { get; private set; }

		/// <summary>
		/// Registration texts are not shown to registered players.
		/// </summary>
		public AdvisorPanelMode AdvisorMode { get; private set; }
	}
}
