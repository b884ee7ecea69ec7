/*
 * Shows a region name plate on the map, anchored at a tower cell. The constructor activates the
 * icon and its label, draws the label one depth above the background sprite and wraps the name in
 * bullet markers. Update recomputes the position on every call from the cell's neighbours, then
 * adds the icon offset divided by the UI scale.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class RegionPlateGridCellIcon : GridCellIcon
	{
		public RegionPlateGridCellIcon(ClientRealmState clientRealmState, GameObject panel, GameObject prefab, ClientGridCell towerCell, string id, IconType iconType, string regionName) : 
			base(clientRealmState, panel, prefab, towerCell, Vector3.zero, id, iconType, Color.white, Vector2.one, true, 0, false)
		{
			NGUIHelpers.SetActive(GameObject,true);
			UILabel label = TransformHelpers.FindIncludingInactive(GameObject.transform, "Label").GetComponent<UILabel>();
			NGUIHelpers.SetActive(label.gameObject, true);
			label.depth = TransformHelpers.FindIncludingInactive(GameObject.transform, "Background").GetComponent<UISprite>().depth + 1;
			label.text = "<BULLET> " + regionName + " <BULLET>";
		}

		public override void Update()
		{
			Vector3 pos = Cell.NGUIPosition();

			// When the west neighbour is locked, the plate moves up to one more cell
			// west and then north-west, past the locked area.
			GridCell upLeftNeighbour = Cell.NeighboursIncludingHardLocked[HexDirection.W];

			if (upLeftNeighbour != null && upLeftNeighbour.LockType != GridCellLockingType.Unlocked)
			{
				// Steps one more cell west if there is one, then north-west if there is one. Each
				// step is skipped when that neighbour is missing.
				GridCell temp = upLeftNeighbour.NeighboursIncludingHardLocked[HexDirection.W];
				if (temp != null)
					upLeftNeighbour = temp;
				if (upLeftNeighbour.NeighboursIncludingHardLocked[HexDirection.NW] != null)
					upLeftNeighbour = upLeftNeighbour.NeighboursIncludingHardLocked[HexDirection.NW];
				pos = ((ClientGridCell)upLeftNeighbour).NGUIPosition();
			}
			else
			{
				// If either upper neighbour is missing, the plate stays at the cell's own
				// position.
				GridCell upLeftNeighbourTemp = Cell.NeighboursIncludingHardLocked[HexDirection.NW];
				GridCell upRightNeighbourTemp = Cell.NeighboursIncludingHardLocked[HexDirection.NE];
				if (upLeftNeighbourTemp != null && upRightNeighbourTemp != null)
				{
					// Prefers the cell at Y+4, taking its vertical position but keeping this
					// cell's x. Without that cell, the plate sits halfway between the north-west
					// and north-east neighbours.
					GridCell currentUpNeighbourTemp = Cell.HexGrid.GetCell(Cell.X, Cell.Y+4);
					if (currentUpNeighbourTemp != null)
					{
						pos = ((ClientGridCell)currentUpNeighbourTemp).NGUIPosition();
						pos.x = Cell.NGUIPosition().x;
					}
					else
					{
						pos = Vector3.Lerp(((ClientGridCell)upLeftNeighbourTemp).NGUIPosition(), ((ClientGridCell)upRightNeighbourTemp).NGUIPosition(), 0.5f);
					}
				}
			}
			pos += new Vector3(Offset.x, Offset.y, 0)/NGUIHelpers.UIScale;
			// Depth is fixed at 10, whatever z the cell position had.
			GameObject.transform.localPosition = new Vector3(pos.x, pos.y, 10);
		}
	}
}
