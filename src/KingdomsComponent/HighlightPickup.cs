namespace KingdomsComponent
{
	/// <summary>
	/// Turns the highlight of the pickup on a cell on or off.
	/// </summary>
	public class HighlightPickup : TutorialCommand
	{
		public HighlightPickup(int x, int y, bool highlight)
			: base(TutorialCommandType.HighlightPickup)
		{
			X = x;
			Y = y;
			Highlight = highlight;
		}

		public int X { get; private set; }

		public int Y { get; private set; }

		public bool Highlight { get; private set; }
	}
}
