namespace KingdomsComponent
{
	/// <summary>
	/// Turns the highlight of the worker panel on or off.
	/// </summary>
	public class HighlightWorkerPanel : TutorialCommand
	{
		public HighlightWorkerPanel(bool highlight)
			: base(TutorialCommandType.HighlightWorkerPanel)
		{
			Highlight = highlight;
		}

		public bool Highlight { get; private set; }
	}
}
