namespace KingdomsComponent
{
	/// <summary>
	/// Turns the highlight of the quest panel on or off.
	/// </summary>
	public class HighlightQuestPanel : TutorialCommand
	{
		public HighlightQuestPanel(bool highlight)
			: base(TutorialCommandType.HighlightQuestPanel)
		{
			Highlight = highlight;
		}

		public bool Highlight { get; private set; }
	}
}
