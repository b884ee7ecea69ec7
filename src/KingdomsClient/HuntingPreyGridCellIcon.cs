/*
 * Draws an icon for prey over a grid cell, lifted 10 units up. Each frame it repositions the icon
 * from the cell's centre plus that offset.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class HuntingPreyGridCellIcon : GridCellIcon
	{
		//
		// Constructor
		//

		public HuntingPreyGridCellIcon(ClientRealmState clientRealmState, GameObject panel, GameObject prefab, ClientGridCell preyCell, string id, IconType iconType)
			: base(clientRealmState, panel, prefab, preyCell, Vector3.up * 10f, id, iconType, Color.white, Vector2.one, false)
		{
			NGUIHelpers.SetActive(GameObject, true);
		}


		//
		// Methods
		//
		
		public override void Update()
		{
			// The offset is divided by the UI scale, so on-screen spacing stays the same at any
			// scale; for example, an offset of (0, 10) at UIScale 2 moves the icon 5 local units
			// up.
			Vector3 pos = Cell.NGUIPosition(UIAnchor.Side.Center);
			pos += (new Vector3(Offset.x, Offset.y, 0f) / NGUIHelpers.UIScale);
			GameObject.transform.localPosition = new Vector3(pos.x, pos.y, 10f);
		}
	}
}
