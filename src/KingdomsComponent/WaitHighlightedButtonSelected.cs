namespace KingdomsComponent
{
	/// <summary>
	/// Highlights a button and waits until the player clicks it.
	/// </summary>
	public class WaitHighlightedButtonSelected : TutorialCommand
	{
		public WaitHighlightedButtonSelected(string buttonName, string advisorText)
			: base(TutorialCommandType.WaitHighlightedButtonSelected)
		{
			ButtonName = buttonName;
			AdvisorText = advisorText;
		}

		/// <summary>
		/// Path of the button, from its panel node down.
		/// </summary>
		public string ButtonName { get; private set; }

		public string AdvisorText { get; private set; }
	}
}
