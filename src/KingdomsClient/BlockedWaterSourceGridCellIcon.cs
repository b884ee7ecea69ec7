/*
 * Grid cell icon placed on a given cell and made active at construction. Clicks on its "Frame"
 * child go to the UI manager's blocked-water-source handler, and each Update moves it back to the
 * cell's centre.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class BlockedWaterSourceGridCellIcon : GridCellIcon
	{
		public BlockedWaterSourceGridCellIcon(ClientRealmState realmState, GameObject panel, GameObject prefab,
			ClientGridCell towerCell, string id, IconType iconType)
			: base(realmState, panel, prefab, towerCell, Vector2.zero, id, IconType.None,
			  Color.white, Vector2.one, true, 0.0f, false)
		{
			NGUIHelpers.SetActive(GameObject, true);

			TransformHelpers.FindIncludingInactive(GameObject.transform, "Frame").GetComponent<UIButtonClick>().OnClicked = OnClicked;
		}

		public override void Update()
		{
			Vector3 pos = Cell.NGUIPosition(UIAnchor.Side.Center);
			// Only x and y follow the cell; the depth stays fixed at 10.
			GameObject.transform.localPosition = new Vector3(pos.x, pos.y, 10.0f);
		}

		private void OnClicked(GameObject button)
		{
			m_realmState.UIManager.OnWaterSourceBlockedIconClicked();
		}
	}
}
