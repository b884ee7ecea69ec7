/*
 * Builds an empty game panel of its type through the base constructor, adding no behaviour.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class RegistrationSuccessfulPanel : GamePanel
    {
        public RegistrationSuccessfulPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.RegistrationSuccessfulPanel, null)
        {
    
        }
    }
}
