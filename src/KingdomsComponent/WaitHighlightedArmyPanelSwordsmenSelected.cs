namespace KingdomsComponent
{
	/// <summary>
	/// Highlights the swordsmen item of the army setup panel and waits until the player clicks it.
	/// </summary>
	public class WaitHighlightedArmyPanelSwordsmenSelected : TutorialCommand
	{
		public WaitHighlightedArmyPanelSwordsmenSelected(string advisorText)
			: base(TutorialCommandType.WaitHighlightedArmyPanelSwordsmenSelected)
		{
			AdvisorText = advisorText;
		}

		public string AdvisorText { get; private set; }
	}
}
