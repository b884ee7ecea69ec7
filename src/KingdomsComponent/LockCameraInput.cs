namespace KingdomsComponent
{
	/// <summary>
	/// Locks or unlocks the player's control of the realm camera.
	/// </summary>
	public class LockCameraInput : TutorialCommand
	{
		public LockCameraInput(bool lock)
			: base(TutorialCommandType.LockCameraInput)
		{
			Lock = lock;
		}

		public bool Lock { get; private set; }
	}
}
