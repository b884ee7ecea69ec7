/*
 * Lays out the client's region grid in world space, with one region object per slot under a shared
 * scene container, and keeps an outline of the open regions. Deserialize reads the discovery order
 * and progress indices from text. Each progress change goes through SetCurrentIndex, which
 * rebuilds the outline with the Clipper library. Dirty is raised when loaded progress differs, so
 * callers can react to an expansion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace KingdomsRealm
{
	public class ClientRegionGrid : RegionGrid
	{
		/// <summary>
		/// Clipper works on integer points, so world coordinates are multiplied by this factor,
		/// keeping five decimal places, and divided by it again when converted back.
		/// </summary>
		private const float ClipperScale = 100000f;

		/// <summary>
		/// Mirrors each region's IsOpen at creation and is indexed like Regions; GetLastOpenRegion
		/// only ever sets entries to true.
		/// </summary>
		public readonly List<bool> OpenRegions = new List<bool>();
		public List<Vector3> OpenRegionPolygon = new List<Vector3>();
		public readonly float WorldCellSizeX;
		public readonly float WorldCellSizeY;
		public readonly float WorldRegionSizeX;
		public readonly float WorldRegionSizeY;

		public bool Dirty { get; set; }

		public Vector2 RegionWorldSize
		{
			get { return new Vector2(WorldRegionSizeX, WorldRegionSizeY); }
		}

		private GameObject m_goRegions;

		public ClientRegionGrid(float gridCellSizeX, int regionCellCountX, int regionCellCountY, int regionCountX, int regionCountY)
			: base(regionCellCountX, regionCellCountY, regionCountX, regionCountY)
		{
			Vector3 regionWorldSize = KingdomsClient.ClientHexGrid.Cell2DPosition(gridCellSizeX, regionCellCountX, regionCellCountY);

			WorldCellSizeX = gridCellSizeX;
			// Cell height is taken from the z of cell (1, 1) as placed by the hex layout.
			WorldCellSizeY = KingdomsClient.ClientHexGrid.Cell2DPosition(gridCellSizeX, 1, 1).z;
			WorldRegionSizeX = regionWorldSize.x;
			WorldRegionSizeY = regionWorldSize.z;

			m_goRegions = new GameObject("Regions");

			// Regions are added row by row, so region (i, j) sits at index i + j * RegionCountX,
			// the indexing the other methods use. Each region gets its first cell's coordinates as
			// its origin.
			for (int j = 0; j < RegionCountY; j++)
			{
				for (int i = 0; i < RegionCountX; i++)
				{
					KingdomsClient.ClientRegion region = new KingdomsClient.ClientRegion(i, j, new Vector2(i * RegionCellCountX, j * RegionCellCountY), m_goRegions.transform, false);

					Regions.Add(region);
					OpenRegions.Add(region.IsOpen);
				}
			}

			// Neighbours are linked only after every region exists.
			DetermineNeighbours();

			Dirty = false;
		}

		public void Destroy()
		{
			foreach (KingdomsClient.ClientRegion r in Regions)
			{
				r.Destroy();
			}

			Regions.Clear();
			OpenRegionPolygon.Clear();
			OpenRegions.Clear();

			UnityEngine.Object.Destroy(m_goRegions);
		}

		protected override void SetCurrentIndex(int index)
		{
			base.SetCurrentIndex(index);

			// Every progress change rebuilds the open-region outline.
			CreatePolygon();
		}

		public void Deserialize(TextReader reader)
		{
			// The expected input is a count, that many region indices, then the previous and
			// current progress indices, read as words in turn; a non-integer word makes int.Parse
			// throw.
			int discoveryCount = int.Parse(ParsingHelpers.ReadWord(reader));

			DiscoveryOrder.Clear();

			for (int i = 0; i < discoveryCount; i++)
			{
				int regionIndex = int.Parse(ParsingHelpers.ReadWord(reader));
				DiscoveryOrder.Add(regionIndex);
			}

			int oldProgress = ProgressIndex;
			PreviousProgressIndex = int.Parse(ParsingHelpers.ReadWord(reader));
			SetCurrentIndex(int.Parse(ParsingHelpers.ReadWord(reader)));

			// A previous index of -1 counts as no earlier progress; HasExpanded is not cleared
			// here.
			if (PreviousProgressIndex != -1 && PreviousProgressIndex != ProgressIndex)
			{
				HasExpanded = true;
			}

			if (HasExpanded || oldProgress != ProgressIndex)
			{
				Dirty = true;
			}
		}

		/// <summary>
		/// Returns the last open region in row order, or null when none is open, and marks each
		/// open region in OpenRegions along the way.
		/// </summary>
		public KingdomsClient.ClientRegion GetLastOpenRegion()
		{
			KingdomsClient.ClientRegion regionToZoomTo = null;

			for (int i = 0; i < RegionCountY; i++)
			{
				for (int j = 0; j < RegionCountX; j++)
				{
					Region r = Regions[j + i * RegionCountX];

					if (r != null && r.IsOpen)
					{
						regionToZoomTo = (KingdomsClient.ClientRegion)r;

						if (OpenRegions[j + i * RegionCountX] == false)
						{
							OpenRegions[j + i * RegionCountX] = true;
						}
					}
				}
			}

			return regionToZoomTo;
		}

		public KingdomsClient.ClientRegion GetFirstOpenRegion()
		{
			for (int i = 0; i < RegionCountY; i++)
			{
				for (int j = 0; j < RegionCountX; j++)
				{
					Region r = Regions[j + i * RegionCountX];

					if (r != null && r.IsOpen)
					{
						return (KingdomsClient.ClientRegion)r;
					}
				}
			}

			return null;
		}
		
		private void CreatePolygon()
		{
			List<List<ClipperLib.IntPoint>> polys = new List<List<ClipperLib.IntPoint>>();

			for (int j = 0; j < RegionCountY; j++)
			{
				for (int i = 0; i < RegionCountX; i++)
				{
					bool open = Regions[i + j * RegionCountX].IsOpen;

					if (open)
					{
						List<ClipperLib.IntPoint> regionPoly = new List<ClipperLib.IntPoint>();

						// Rectangles are shifted left by a quarter cell and down by half a cell;
						// with a cell size of 1 the x shift is 25000 scaled units.
						int xOffset = (int)(WorldCellSizeX * ClipperScale * 0.25f);
						int yOffset = (int)(WorldCellSizeY * ClipperScale * 0.5f);
						Vector3 cellPosition = KingdomsClient.ClientHexGrid.Cell2DPosition(WorldCellSizeX, i * RegionCellCountX, j * RegionCellCountY);
						ClipperLib.IntPoint bottomLeft = new ClipperLib.IntPoint((int)(i * WorldRegionSizeX * ClipperScale - xOffset), (int)(cellPosition.z * ClipperScale - yOffset));
						ClipperLib.IntPoint bottomRight = new ClipperLib.IntPoint((int)(bottomLeft.X + WorldRegionSizeX * ClipperScale), (int)bottomLeft.Y);
						ClipperLib.IntPoint topLeft = new ClipperLib.IntPoint((int)bottomLeft.X, (int)(bottomLeft.Y + WorldRegionSizeY * ClipperScale));
						ClipperLib.IntPoint topRight = new ClipperLib.IntPoint((int)(bottomLeft.X + WorldRegionSizeX * ClipperScale), (int)(bottomLeft.Y + WorldRegionSizeY * ClipperScale));

						regionPoly.Add(bottomLeft);
						regionPoly.Add(bottomRight);
						regionPoly.Add(topRight);
						regionPoly.Add(topLeft);

						polys.Add(regionPoly);
					}
				}
			}

			// Offsetting by ClipperScale expands the rectangles by one world unit with mitered
			// corners. Only the first resulting polygon is converted back, and no open regions
			// gives an empty outline.
			polys = ClipperLib.Clipper.OffsetPolygons(polys, ClipperScale, ClipperLib.JoinType.jtMiter);
			if (polys.Count == 0)
			{
				OpenRegionPolygon = new List<Vector3>();
				return;
			}
			OpenRegionPolygon = KingdomsClient.TerrainUtilities.CreatePolygonFromVertices(polys[0], (int)ClipperScale);
		}
	}
}
