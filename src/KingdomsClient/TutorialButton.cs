namespace KingdomsClient
{
	/// <summary>
	/// Tutorial button, which flashes to indicate that some important action is available
	/// </summary>
	public class TutorialButton : FlashingButton
	{
	}
}
