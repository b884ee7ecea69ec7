/*
 * Clears the realm selection when this object stops being rendered by every camera, but only on
 * small screens, outside the tutorial, and when the main camera carries a ClientRealm with a
 * state.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class HexSelection : MonoBehaviour
	{
		//
		// Methods
		//

		private void OnBecameInvisible()
		{
			ClientRealm clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm>() : null;
			if (clientRealm != null && clientRealm.ClientRealmState != null && !clientRealm.ClientRealmState.TutorialActive)
			{
				// Auto clear on small screens
				if (Client.IsSmallScreen)
				{
					clientRealm.ClientRealmState.ClearSelection();
				}
			}
		}
	}
}
