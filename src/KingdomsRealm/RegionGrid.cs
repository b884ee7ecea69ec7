/*
 * Divides the cell grid into RegionCountX by RegionCountY blocks of RegionCellCountX by
 * RegionCellCountY cells, stored row-major in Regions. DiscoveryOrder lists region indices in the
 * order they open. ProgressIndex is the position in that list of the last open region, and is -1
 * when none are open. Subclasses must fill Regions before calling DetermineNeighbours or
 * InitialiseDefaultValues, since both index into it. SetCurrentIndex recomputes every region's
 * IsOpen from DiscoveryOrder, and TryOpenNextRegion advances it by one.
 */
using System.Collections.Generic;

namespace KingdomsRealm
{
	public abstract class RegionGrid
	{
		public readonly List<Region> Regions = new List<Region>();
		public readonly List<int> DiscoveryOrder = new List<int>();

		protected RegionGrid(int regionCellCountX, int regionCellCountY, int regionCountX, int regionCountY)
		{
			ProgressIndex = -1;
            PreviousProgressIndex = -1;
			RegionCellCountX = regionCellCountX;
			RegionCellCountY = regionCellCountY;
			RegionCountX = regionCountX;
			RegionCountY = regionCountY;
			RegionCount = RegionCountX * RegionCountY;
		}

		public bool HasExpanded { get; set; }
		
		public int RegionCellCountX { get; private set; }

		public int RegionCellCountY { get; private set; }

		public int RegionCountX { get; private set; }

		public int RegionCountY { get; private set; }

		public int RegionCount { get; private set; }

		public int ProgressIndex { get; private set; }

		public int OpenCount => ProgressIndex + 1;
		
		public bool AreAllRegionsOpen => ProgressIndex == Regions.Count - 1;

		public Region GetRegion(int regionIndex) => (0 <= regionIndex && regionIndex < Regions.Count) ? Regions[regionIndex] : null;

		/// <summary>
		/// Requires at least one open region; with ProgressIndex at -1 the list lookup throws.
		/// </summary>
		public Region GetCurrentRegion() => Regions[DiscoveryOrder[ProgressIndex]];

		public Region GetRegionFromCellCoordinates(int x, int y)
		{
			// Integer division maps a cell to its block. Example: with 10x10-cell blocks and 3
			// blocks across, cell (25, 14) gives block (2, 1) and index 2 + 1*3 = 5.
			int regionX = x / RegionCellCountX;
			int regionY = y / RegionCellCountY;
			int regionIndex = regionX + (regionY * RegionCountX);
			// Only indices past the end of the list return null. An x beyond the grid width yields
			// an index in the following row.
			return regionIndex < Regions.Count ? Regions[regionIndex] : null;
		}

		/// <summary>
		/// The out value is the new position in DiscoveryOrder, not a region index. Example: with 6
		/// regions and ProgressIndex 2, position 3 opens and true is returned. At position 5
		/// nothing changes, false is returned and the out value is 5.
		/// </summary>
		public bool TryOpenNextRegion(out int regionOpened)
		{
			regionOpened = ProgressIndex;
			if (regionOpened < RegionCount - 1)
			{
                PreviousProgressIndex = regionOpened;
				SetCurrentIndex(++regionOpened);
                return true;
			}

            return false;
		}
		
        /// <summary>
        /// Position before the last successful TryOpenNextRegion; it stays -1 until one happens.
        /// </summary>
        protected int PreviousProgressIndex { get; set; }

		protected void DetermineNeighbours()
		{
			for (int y = 0; y < RegionCountY; ++y)
			{
				for (int x = 0; x < RegionCountX; ++x)
				{
					int regionIndex = x + (y * RegionCountX);
					int regionIndexWest = -1;
					if (x > 0)
					{
						regionIndexWest = (x - 1) + (y * RegionCountX);
					}
					int regionIndexEast = -1;
					if (x < (RegionCountX - 1))
					{
						regionIndexEast = (x + 1) + (y * RegionCountX);
					}
					int regionIndexNorth = -1;
					if (y > 0)
					{
						regionIndexNorth = x + ((y - 1) * RegionCountX);
					}
					int regionIndexSouth = -1;
					if (y < (RegionCountY - 1))
					{
						regionIndexSouth = x + ((y + 1) * RegionCountX);
					}

					if (regionIndexEast >= 0) Regions[regionIndex].Neighbours[0] = Regions[regionIndexEast];
					if (regionIndexSouth >= 0) Regions[regionIndex].Neighbours[1] = Regions[regionIndexSouth];
					if (regionIndexWest >= 0) Regions[regionIndex].Neighbours[2] = Regions[regionIndexWest];
					if (regionIndexNorth >= 0) Regions[regionIndex].Neighbours[3] = Regions[regionIndexNorth];
				}
			}
		}

        /// <summary>
        /// Clears every IsOpen and then reopens the first index + 1 regions in DiscoveryOrder, so
        /// it can move progress forward or back. DiscoveryOrder must hold at least index + 1
        /// entries.
        /// </summary>
        protected virtual void SetCurrentIndex(int index)
        {
			foreach (Region region in Regions)
            {
                region.IsOpen = false;
            }
			
            ProgressIndex = index;
            for (var i = 0; i < ProgressIndex + 1; i++)
            {
                Regions[DiscoveryOrder[i]].IsOpen = true;
            }
        }

		protected void InitialiseDefaultValues()
		{
			DiscoveryOrder.Clear();

			for (int i = 0; i < RegionCount; i++)
			{
				DiscoveryOrder.Add(i);
			}

			// Uses the identity discovery order and then opens every region.
			SetCurrentIndex(RegionCount - 1);
		}
	}
}
