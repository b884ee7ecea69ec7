/*
 * Calls ConfirmResolutionPanel.Setup with no arguments; the initialiser holds no state.
 */
namespace KingdomsClient
{
	public class ConfirmResolutionPanelInitialiser : GamePanelInitialiser
	{
		public ConfirmResolutionPanelInitialiser()
		{
		}
		
		public override bool Initialise(GamePanel panel)
		{
			(panel as ConfirmResolutionPanel).Setup();
			return true;
		}
	}
}
