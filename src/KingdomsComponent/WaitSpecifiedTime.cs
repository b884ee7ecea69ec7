namespace KingdomsComponent
{
	/// <summary>
	/// Delays the next command.
	/// </summary>
	public class WaitSpecifiedTime : TutorialCommand
	{
		public WaitSpecifiedTime(float seconds)
			: base(TutorialCommandType.WaitSpecifiedTime)
		{
			Seconds = seconds;
		}

		public float Seconds { get; private set; }
	}
}
