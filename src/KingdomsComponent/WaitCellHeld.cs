namespace KingdomsComponent
{
	/// <summary>
	/// Highlights a cell and waits until the player holds a finger on it.
	/// </summary>
	public class WaitCellHeld : TutorialCommand
	{
		public WaitCellHeld(int x, int y, string advisorText)
			: base(TutorialCommandType.WaitCellHeld)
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
