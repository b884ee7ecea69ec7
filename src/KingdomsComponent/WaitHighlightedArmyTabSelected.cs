namespace KingdomsComponent
{
	/// <summary>
	/// Highlights a tab of the setups panel group and waits until the player opens it.
	/// </summary>
	public class WaitHighlightedArmyTabSelected : TutorialCommand
	{
		public WaitHighlightedArmyTabSelected(SetupsPanelGroupTabType tabType, string advisorText)
			: base(TutorialCommandType.WaitHighlightedSetupsPanelGroupTabSelected)
		{
			TabType = tabType;
			AdvisorText = advisorText;
		}

		public SetupsPanelGroupTabType TabType { get; private set; }

		public string AdvisorText { get; private set; }
	}
}
