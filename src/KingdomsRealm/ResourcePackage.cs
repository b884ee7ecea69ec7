/*
 * An amount of one resource type, recorded with the cell type it came from and, optionally, a cell
 * it is tied to.
 */
using System;

namespace KingdomsRealm
{
	public class ResourcePackage
	{
		public ResourcePackage(GridCellType cellOriginType, ResourceType resourceType, int resourceAmount, GridCell associatedCell = null)
		{
			Type = resourceType;
			UnitCount = resourceAmount;
			AssociatedCell = associatedCell;
			CellOriginType = cellOriginType;
		}

		public GridCell AssociatedCell { get; set; }

		public GridCellType CellOriginType { get; private set; }

		public ResourceType Type { get; private set; }

		public int UnitCount { get; set; }

		/// <summary>
		/// The scale depends only on the type and ignores UnitCount.
		/// </summary>
		public int UnitScale {
			get
			{
				switch (Type)
				{
					case ResourceType.Silver:
					case ResourceType.Food:
					case ResourceType.Stone:
					case ResourceType.Wood:
					case ResourceType.Honour:
						return 10;
					default:
						return 1;
				}
			}
		}

		/// <summary>
		/// Hidden only when all three conditions hold: the package has a cell, its type is Soldier
		/// or Church, and that cell is not a connected town.
		/// </summary>
		public bool Visible => AssociatedCell == null || ((Type != ResourceType.Soldier && Type != ResourceType.Church) || AssociatedCell.IsConnectedTown);
	}
}
