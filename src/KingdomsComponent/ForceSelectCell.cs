namespace KingdomsComponent
{
	/// <summary>
	/// Selects a cell for the player.
	/// </summary>
	public class ForceSelectCell : TutorialCommand
	{
		public ForceSelectCell(int x, int y)
			: base(TutorialCommandType.ForceSelectCell)
		{
			X = x;
			Y = y;
		}

		public int X { get; private set; }

		public int Y { get; private set; }
	}
}
