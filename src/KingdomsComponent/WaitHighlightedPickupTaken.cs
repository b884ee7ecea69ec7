namespace KingdomsComponent
{
	/// <summary>
	/// Highlights the pickup on a cell and waits until the player collects it.
	/// </summary>
	public class WaitHighlightedPickupTaken : TutorialCommand
	{
		public WaitHighlightedPickupTaken(int x, int y, string advisorText)
			: base(TutorialCommandType.WaitHighlightedPickupTaken)
		{
			X = x;
			Y = y;
			AdvisorText = advisorText;
		}

		public int X { get; private set; }

		public int Y { get; private set; }

		public string AdvisorText { get; private set; }
	}
}
