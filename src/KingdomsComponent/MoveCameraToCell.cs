namespace KingdomsComponent
{
	/// <summary>
	/// Moves the realm camera straight to a cell.
	/// </summary>
	public class MoveCameraToCell : TutorialCommand
	{
		public MoveCameraToCell(int targetCellX, int targetCellY)
			: base(TutorialCommandType.MoveCameraToCell)
		{
			TargetCellX = targetCellX;
			TargetCellY = targetCellY;
		}

		public int TargetCellX { get; private set; }

		public int TargetCellY { get; private set; }
	}
}
