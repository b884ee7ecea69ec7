namespace KingdomsComponent
{
	/// <summary>
	/// Highlights a cell and waits until the player selects it.
	/// </summary>
	public class WaitCellSelected : TutorialCommand
	{
		public WaitCellSelected(int x, int y, string advisorText)
			: base(TutorialCommandType.WaitCellSelected)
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
