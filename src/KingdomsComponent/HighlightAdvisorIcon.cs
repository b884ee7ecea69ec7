namespace KingdomsComponent
{
	/// <summary>
	/// Turns the highlight of the advisor icon on or off.
	/// </summary>
	public class HighlightAdvisorIcon : TutorialCommand
	{
		public HighlightAdvisorIcon(bool highlight)
			: base(TutorialCommandType.HighlightAdvisorIcon)
		{
			Highlight = highlight;
		}

		public bool Highlight { get; private set; }
	}
}
