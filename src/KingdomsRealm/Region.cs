/*
 * A rectangular block of grid cells with its block coordinates, an open flag and links to adjacent
 * blocks.
 */
using System.Collections.Generic;

namespace KingdomsRealm
{
	public class Region
	{
		public bool IsOpen;
		public readonly List<GridCell> Cells = new List<GridCell>();
		/// <summary>
		/// Slots 0 to 3 are east, south, west and north as filled by
		/// RegionGrid.DetermineNeighbours; slots on the grid edge stay null.
		/// </summary>
		public readonly Region[] Neighbours = new Region[4];

		public Region(int x, int y, bool isOpen)
		{
			Y = y;
			X = x;
			IsOpen = isOpen;
		}

		public int X { get; private set; }

		public int Y { get; private set; }

		public void AddGridCell(GridCell cell) => Cells.Add(cell);
	}
}
