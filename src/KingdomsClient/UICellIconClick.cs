/*
 * On click, gets the realm from the main camera and maps this icon back to its grid cell. It then
 * sends a finger-up on that cell, and does nothing if any lookup is null.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class UICellIconClick : UIButtonClick
	{
		public override void OnClick()
		{
			ClientRealm realm = Camera.main.GetComponent<ClientRealm>();
			if (realm != null && realm.ClientRealmState != null)
			{
				KingdomsRealm.GridCell cell = realm.ClientRealmState.UIManager.ActionIconCell(gameObject);
				if (cell != null)
				{
					realm.ClientRealmState.FingerUp((ClientGridCell) cell, gameObject);
				}
			}
		}
	}
}
