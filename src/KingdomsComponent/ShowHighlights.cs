namespace KingdomsComponent
{
	/// <summary>
	/// Shows or hides the target cell highlights.
	/// </summary>
	public class ShowHighlights : TutorialCommand
	{
		public ShowHighlights(bool show)
			: base(TutorialCommandType.ShowHighlights)
		{
			Show = show;
		}

		public bool Show { get; private set; }
	}
}
