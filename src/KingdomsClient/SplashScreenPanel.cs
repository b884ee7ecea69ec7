/*
 * Splash screen panel with no behaviour beyond the base panel.
 */
namespace KingdomsClient 
{
    public class SplashScreenPanel : GamePanel 
    {
        public SplashScreenPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.SplashScreenPanel)
        {
        }
    }
}
