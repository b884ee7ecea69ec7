/*
 * When enabled, asks the game panel manager to recreate the portrait through the main camera's
 * realm state, if that state exists.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class PortraitSetupPanelOnEnable : MonoBehaviour
    {
        private void OnEnable()
        {
            var clientRealmState = Camera.main.GetComponent<ClientRealm>().ClientRealmState;
            if (clientRealmState != null)
                clientRealmState.UIManager.GamePanelManager.RecreatePortrait();
        }
    }
}
