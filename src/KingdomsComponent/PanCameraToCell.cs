namespace KingdomsComponent
{
	/// <summary>
	/// Pans the realm camera to a cell and waits until the pan has finished.
	/// </summary>
	public class PanCameraToCell : TutorialCommand
	{
		public PanCameraToCell(int targetCellX, int targetCellY, float zoom, float panTime)
			: base(TutorialCommandType.PanCameraToCell)
		{
			TargetCellX = targetCellX;
			TargetCellY = targetCellY;
			Zoom = zoom;
			PanTime = panTime;
		}

		public int TargetCellX { get; private set; }

		public int TargetCellY { get; private set; }

		/// <summary>
		/// Normalised zoom the camera ends at; also the height of the tutorial's first camera position.
		/// </summary>
		public float Zoom { get; private set; }

		/// <summary>
		/// Seconds the pan takes.
		/// </summary>
		public float PanTime { get; private set; }
	}
}
