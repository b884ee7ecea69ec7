namespace KingdomsComponent
{
	/// <summary>
	/// Locks or unlocks the player's control of the realm camera.
	/// </summary>
	public class LockCameraInput : TutorialCommand
	{
		public LockCameraInput(bool lockInput)
			: base(TutorialCommandType.LockCameraInput)
		{
			Lock = lockInput;
		}

		public bool Lock { get; private set; }
	}
}
