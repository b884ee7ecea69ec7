using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// A grid that holds all triangles that construct the terrain.
	/// </summary>
	public class TerrainMasterGrid
	{
		/// <summary>
		/// A pre-calculated list of positions along the vertical curve for better performance
		/// </summary>
		public static float[] CurveSteps;
		
		/// <summary>
		/// A pre-calculated list of tangents along the curve for better performance 
		/// </summary>
		public static float[] CurveTangentSteps;
		
		/// <summary>
		/// Number of subdivisions
		/// </summary>
		public int Subdivisions { get; private set; }

		/// <summary>
		/// hexagon width
		/// </summary>
		public float HexagonWidth { get; private set; }

		/// <summary>
		/// Number of columns
		/// </summary>
		public int TriangleColumns { get; private set; }

		/// <summary>
		/// Number of triangles in the master grid
		/// </summary>
		public int TriangleArea { get; private set; }

		private int m_columns;

		private int m_rows;
		
		private int m_triangleRows;

		private float m_triangleScale;

		private static readonly Vector3[] ms_triangleDirections = new Vector3[]
		{
			TerrainUtilities.TangentWSW,
			TerrainUtilities.TangentSouth,
			TerrainUtilities.TangentESE,
			TerrainUtilities.TangentENE,
			TerrainUtilities.TangentNorth,
			TerrainUtilities.TangentWNW
		};

		public readonly List<TerrainTriangle> Triangles;

		public TerrainMasterGrid()
		{
			Triangles = new List<TerrainTriangle>();
		}

		/// <summary>
		/// Generates a master grid of hexagons
		/// </summary>
		/// <param name="gridWidth"></param>
		/// <param name="gridHeight"></param>
		/// <param name="subdivisions"></param>
		/// <param name="borderWidth"></param>
		/// <param name="hexagonWidth"></param>
		/// <param name="verticalDisplacementScale"></param>
		public void GenerateGrid(int gridWidth, int gridHeight, int subdivisions, float borderWidth, float hexagonWidth, float verticalDisplacementScale)
		{
			Triangles.Clear();

			Subdivisions = subdivisions;

			HexagonWidth = hexagonWidth;

			// Set the grid dimensions
			m_columns = gridWidth;
			m_rows = gridHeight;
			TriangleColumns = (gridWidth * 2) + 2;
			m_triangleRows = gridHeight + 1;
			// Triangles per subdivided triangle patch, a triangular number: for Subdivisions = 4
			// it is ceil(8 + 2) = 10 (4+3+2+1); for 5 it is ceil(12.5 + 2.5) = 15.
			TriangleArea = Mathf.CeilToInt((Subdivisions * Subdivisions / 2f) + (Subdivisions / 2f));

			// Spacing between subdivision steps across the border; Subdivisions must be at least
			// 2, since 1 gives a division by zero here and in the curve sampling below.
			m_triangleScale = (1.0f / (Subdivisions - 1)) * borderWidth;

			// These arrays are static, so each call to GenerateGrid replaces the curve for every
			// grid instance, not just this one.
			CurveSteps = new float[Subdivisions];
			CurveTangentSteps = new float[Subdivisions];

			float curvePower = ClientRealm.TerrainSettings.SlopePower;
			bool doubleCurve = ClientRealm.TerrainSettings.SlopeDoubleCurve;

			for (int i = 0; i < Subdivisions; ++i)
			{
				// f runs from 0 to 1 inclusive, so the first and last samples land exactly on the
				// ends of the border.
				float f = i / (float)(Subdivisions-1);
				// With start 0 and end 5 the curve always rises, so the descending branches of
				// EvalCurve and EvalCurveTangent are never taken here.
				CurveSteps[i] = EvalCurve(0, 5, f, curvePower, doubleCurve);
				CurveTangentSteps[i] = EvalCurveTangent(0, 5, f, curvePower, doubleCurve);
			}
			
			// Create the triangle meshes
			var helper = new TerrainTriangleHelper();
			var helper2 = new TerrainTriangleHelper();

			helper.Generate(Subdivisions, false);
			helper2.Generate(Subdivisions, true);
			
			// A zero borderWidth divides by zero here; the absolute value keeps the slope angle in
			// 0 to PI/2 whatever the sign of the scale.
			float verticalToHorizontalRatio = Mathf.Abs(verticalDisplacementScale) / borderWidth;

			float angleOfSlopeFromZero = Mathf.Atan(verticalToHorizontalRatio);
			// This equals PI/2 minus the slope angle, the complement of the slope.
			float angleOfSlopeFromPerpendicular = Mathf.PI - angleOfSlopeFromZero - (Mathf.PI / 2.0f);
			// Example: borderWidth 1 and scale 1 give a slope of PI/4, so the extent is about
			// 0.707 and the border vector about (0.5, 0.5).
			float horizontalExtent = borderWidth * Mathf.Sin(angleOfSlopeFromZero);
			Vector2 BorderInformation = new Vector2(
				horizontalExtent * Mathf.Cos(angleOfSlopeFromPerpendicular),
				horizontalExtent * Mathf.Sin(angleOfSlopeFromPerpendicular)
			);

			for (int i = 0; i < m_triangleRows; i++)
			{
				for (int j = 0; j < TriangleColumns; j++)
				{
					// Identify the type of triangle we are working on
					int type = (j+i+1) % 2;
					
					// Calculate a position in the grid for where we should be
					float fPosX = j * TerrainUtilities.Cos30;
					// Cos30 is sqrt(3)/2, half a triangle's width in unit space; rows are 1.5
					// apart, and the quarter step moves the two orientations to their own
					// centroids.
					float fPosZ = (i * 1.5f) - (0.25f * ((type * 2) - 1));

					// Adjust the position due to the algorithm being used
					fPosX -= TerrainUtilities.Cos30;
					fPosZ -= 0.25f;

					// Adjust for the hexagon width
					var trianglePosition = new Vector3( fPosX, 0.0f, fPosZ ) * ( HexagonWidth / 1.7320508f );

					bool flippedTriangle = type != 0;

					// Pick the helper associated with the type of triangle we are trying to build
					TerrainTriangleHelper helperToUse = flippedTriangle ? helper2 : helper;

					// Calculate the direction to look at neighbours:
					// Each triangle has three edges, we need to use these
					// two know which edges we should link together as <neighbours>
					HexagonalDirection townDirection = HexagonalDirection.North;
					HexagonalDirection normalDirection = HexagonalDirection.North;
					HexagonalDirection reverseDirection = HexagonalDirection.North;

					// The direction pattern repeats every six columns and every two rows; these
					// two values choose one of six orientations, and each pair of conditions below
					// matches exactly one case.
					int modVal = j% 6;
					int modVal2 = (i + 1) % 2;

					if((modVal == 0 && modVal2 == 0) || (modVal == 3 && modVal2 == 1))
					{
						townDirection = HexagonalDirection.NorthEast;
						normalDirection = HexagonalDirection.South;
						reverseDirection = HexagonalDirection.NorthWest;
					}
					if((modVal == 0 && modVal2 == 1) || (modVal == 3 && modVal2 == 0))
					{
						townDirection = HexagonalDirection.SouthEast;
						normalDirection = HexagonalDirection.North;
						reverseDirection = HexagonalDirection.SouthWest;
					}
					if((modVal == 1 && modVal2 == 0) || (modVal == 4 && modVal2 == 1))
					{
						townDirection = HexagonalDirection.North;
						normalDirection = HexagonalDirection.SouthWest;
						reverseDirection = HexagonalDirection.SouthEast;
					}
					if((modVal == 1 && modVal2 == 1) || (modVal == 4 && modVal2 == 0))
					{
						townDirection = HexagonalDirection.South;
						normalDirection = HexagonalDirection.NorthWest;
						reverseDirection = HexagonalDirection.NorthEast;
					}
					if((modVal == 2 && modVal2 == 0) || (modVal == 5 && modVal2 == 1))
					{
						townDirection = HexagonalDirection.NorthWest;
						normalDirection = HexagonalDirection.NorthEast;
						reverseDirection = HexagonalDirection.South;
					}
					if((modVal == 2 && modVal2 == 1) || (modVal == 5 && modVal2 == 0))
					{
						townDirection = HexagonalDirection.SouthWest;
						normalDirection = HexagonalDirection.SouthEast;
						reverseDirection = HexagonalDirection.North;
					}

					// Create a triangle with all our calculated information
					var tri = new TerrainTriangle(Subdivisions, flippedTriangle, townDirection, normalDirection, reverseDirection,
						verticalDisplacementScale, helperToUse, BorderInformation, m_triangleScale, trianglePosition);

					// Add the triangle to our collection
					Triangles.Add(tri);
				}
			}

			// We've added all triangles to our collection. Now we need to
			// go back through all the triangles and link them together
			for (int i = 0; i < m_triangleRows; i++)
			{
				for (int j = 0; j < TriangleColumns; j++)
				{
					// Must agree with the type computed in the first pass: flipped exactly when
					// type is 1.
					bool flippedTriangle = !((j+i+1) % 2 == 0);

					// The position we are looking at right now
					int iPos = j + (i * TriangleColumns);

					// The position we might be looking for properly
					int iPosNeighbourW = (j - 1) + (i * TriangleColumns); // Neighbour to the west
					int iPosNeighbourE = (j + 1) + (i * TriangleColumns); // Neighbour to the east
					int iPosNeighbourN = (j) + ((i + 1) * TriangleColumns); // Neighbour to the north
					int iPosNeighbourS = (j) + ((i - 1) * TriangleColumns); // Neighbour to the south

					// Check if any neighbours exist before trying to link them
					if (flippedTriangle)
					{
						// The bounds checks leave edge slots unset, so triangles on the grid
						// boundary keep fewer neighbours.
						if (j > 0)  // Link with left
							Triangles[iPos].NeighbourTriangles[1] = Triangles[iPosNeighbourW];
						
						if (j < TriangleColumns - 1) // Link with right
							Triangles[iPos].NeighbourTriangles[2] = Triangles[iPosNeighbourE];
						
						if (i > 0) // Link with top
							Triangles[iPos].NeighbourTriangles[0] = Triangles[iPosNeighbourS];
					}
					else
					{
						if (j > 0) // Link with left
							Triangles[iPos].NeighbourTriangles[2] = Triangles[iPosNeighbourW];
						
						if (j < TriangleColumns - 1) // Link with right
							Triangles[iPos].NeighbourTriangles[1] = Triangles[iPosNeighbourE];
						
						if (i < m_triangleRows - 1) // Link with bottom
							Triangles[iPos].NeighbourTriangles[0] = Triangles[iPosNeighbourN];
					}
				}
			}
		}

		public void MakeRiver(int cellX, int cellY, int randomSeed, int riverDirection, bool straight)
		{
			// Assumes the cell lies inside the grid; the index helper does no bounds checking.
			var triangles = GetTriangleIndicesFromCell(cellX, cellY);
			
			// Distance from the centre to a corner of a border of width CellBorderWidth; sin(PI/3)
			// converts the perpendicular half-width into distance along the corner.
			float cornerDistanceFromCenterFor2 = 0.5f * ClientRealm.TerrainSettings.CellBorderWidth / Mathf.Sin(Mathf.PI/3f);
			float cornerRadius = ClientRealm.TerrainSettings.CellRadius;

			// s is a half-radius offset and s2 a full-radius offset, each pulled in by the border
			// and by half the river width.
			float s = 0.5f*cornerRadius - 0.5f * cornerDistanceFromCenterFor2 - 0.5f * ClientRealm.WaterSettings.RiverWidth;
			float s2 = cornerRadius - cornerDistanceFromCenterFor2 - 0.5f * ClientRealm.WaterSettings.RiverWidth;
			
			// direction2 and direction3 are opposite sides of the hexagon, three steps apart.
			int direction2 = (riverDirection + 4) % 6;
			int direction3 = (direction2 + 3) % 6;
			
			Vector3 riverDirVector = -ms_triangleDirections[direction2];
			
			var random = new System.Random(randomSeed);
			
			// Random.Next excludes its upper bound, so the jitter is a whole number from 0 to
			// RiverRandomness - 1. The same seed always gives the same river shape.
			float rand1 = random.Next(ClientRealm.WaterSettings.RiverRandomness);

			Triangles[triangles[(direction2 + 1) % 6]].SetPositionOffset((s + rand1) * riverDirVector);
			Triangles[triangles[(direction3 + 5) % 6]].SetPositionOffset((-s + rand1) * riverDirVector);

			if (straight)
			{
				
				// The draw order matters: rand1 is drawn first, so a given seed yields different
				// values here than if the order changed.
				float rand2 = random.Next(ClientRealm.WaterSettings.RiverRandomness);
				float rand3 = random.Next(ClientRealm.WaterSettings.RiverRandomness);

				Triangles[triangles[direction2]].SetPositionOffset((s2 + rand2) * riverDirVector);
				Triangles[triangles[(direction2 + 5) % 6]].SetPositionOffset((s + rand3) * riverDirVector);

				Triangles[triangles[direction3]].SetPositionOffset((-s2 + rand2) * riverDirVector);
				Triangles[triangles[(direction3 + 1) % 6]].SetPositionOffset((-s + rand3) * riverDirVector);
			}
			else
			{
				Vector3 bendDirection = -ms_triangleDirections[(direction2 + 1) % 6];
				Triangles[triangles[direction2]].SetPositionOffset(s * bendDirection);
				Triangles[triangles[(direction2 + 5) % 6]].SetPositionOffset(-s * bendDirection);

				// A bent river turns its far end 15 degrees to curve toward the bend side.
				Vector3 riverDirectionRotated = riverDirVector.RotateY(15f);
				Triangles[triangles[direction3]].SetPositionOffset(-s2 * riverDirectionRotated);
				bendDirection = bendDirection.RotateY(-15f);
				Triangles[triangles[(direction3 + 1) % 6]].SetPositionOffset(-s2 * bendDirection);
			}
		}


		/// <summary>
		/// Resets every offset in the cell, including ones set by other calls.
		/// </summary>
		public void UndoRiver(int cellX, int cellY)
		{
			var triangles = GetTriangleIndicesFromCell(cellX, cellY);
			foreach (var i in triangles)
				Triangles[i].SetPositionOffset(new Vector3(0, 0, 0));
		}

		/// <summary>
		/// Recalculates the triangle mesh for the given cell.
		/// </summary>
		/// <param name="cellX"></param>
		/// <param name="cellY"></param>
		public void UpdateBuffers(int cellX, int cellY)
		{
			// Shape changes made through the other methods take effect only after this is called.
			int[] triangles = GetTriangleIndicesFromCell(cellX, cellY);

			Triangles[triangles[0]].UpdateShape();
			Triangles[triangles[1]].UpdateShape();
			Triangles[triangles[2]].UpdateShape();
			Triangles[triangles[3]].UpdateShape();
			Triangles[triangles[4]].UpdateShape();
			Triangles[triangles[5]].UpdateShape();
		}

		/// <summary>
		/// Change the displacement type for the corners of the hexagon, may be used when 
		/// a passage is [de/re]moved.
		/// </summary>
		/// <param name="cellX"></param>
		/// <param name="cellY"></param>
		/// <param name="displacementType"></param>
		/// <param name="level"></param>
		public void Displace(int cellX, int cellY, TerrainTriangle.DisplacementType displacementType, int level)
		{
			int[] triangles = GetTriangleIndicesFromCell(cellX, cellY);

			// Adjust displacement level based on position. This is needed because we use
			// a normal cell grid but displace the center corners of the hexagon (which is
			// not aligned with the grid coordinates.
			if (cellX == 0)
			{
				Triangles[triangles[0]].DisplaceLevel(HexagonalDirection.NorthWest, level);
				Triangles[triangles[5]].DisplaceLevel(HexagonalDirection.SouthWest, level);
			}

			if (cellX + 1 == m_columns)
			{
				Triangles[triangles[2]].DisplaceLevel(HexagonalDirection.NorthEast, level);
				Triangles[triangles[3]].DisplaceLevel(HexagonalDirection.SouthEast, level);
			}

			if (cellY == 0)
			{
				Triangles[triangles[0]].DisplaceLevel(HexagonalDirection.South, level);
				Triangles[triangles[2]].DisplaceLevel(HexagonalDirection.South, level);
			}

			if (cellY + 1 == m_rows)
			{
				Triangles[triangles[3]].DisplaceLevel(HexagonalDirection.North, level);
				Triangles[triangles[5]].DisplaceLevel(HexagonalDirection.North, level);
			}

			// Update the corners.
			Triangles[triangles[0]].DisplaceLevel(HexagonalDirection.NorthEast, level);
			Triangles[triangles[1]].DisplaceLevel(HexagonalDirection.North, level);
			Triangles[triangles[2]].DisplaceLevel(HexagonalDirection.NorthWest, level);
			Triangles[triangles[3]].DisplaceLevel(HexagonalDirection.SouthWest, level);
			Triangles[triangles[4]].DisplaceLevel(HexagonalDirection.South, level);
			Triangles[triangles[5]].DisplaceLevel(HexagonalDirection.SouthEast, level);

			// Update the displacement type
			Triangles[triangles[0]].MakeDisplacement(displacementType);
			Triangles[triangles[1]].MakeDisplacement(displacementType);
			Triangles[triangles[2]].MakeDisplacement(displacementType);
			Triangles[triangles[3]].MakeDisplacement(displacementType);
			Triangles[triangles[4]].MakeDisplacement(displacementType);
			Triangles[triangles[5]].MakeDisplacement(displacementType);
		}

		/// <summary>
		/// Updates all triangles around the cell with a specific texture
		/// </summary>
		/// <param name="cellX"></param>
		/// <param name="cellY"></param>
		/// <param name="type"></param>
		/// <param name="subType"></param>
		public void SetTexture(int cellX, int cellY, TextureType type, TextureType subType)
		{
			int[] triangles = GetTriangleIndicesFromCell(cellX, cellY);

			// Set the texture coordinate types on the cell
			Triangles[triangles[0]].SetTexture(HexagonalDirection.SouthWest, type, subType);
			Triangles[triangles[1]].SetTexture(HexagonalDirection.South, type, subType);
			Triangles[triangles[2]].SetTexture(HexagonalDirection.SouthEast, type, subType);
			Triangles[triangles[3]].SetTexture(HexagonalDirection.NorthEast, type, subType);
			Triangles[triangles[4]].SetTexture(HexagonalDirection.North, type, subType);
			Triangles[triangles[5]].SetTexture(HexagonalDirection.NorthWest, type, subType);
		}

		/// <summary>
		/// Sets the blending between a primary texture and a secondary texture on the
		/// border of the hexagon.
		/// </summary>
		/// <param name="cellX"></param>
		/// <param name="cellY"></param>
		/// <param name="blendWeight"></param>
		public void SetSecondaryTexture(int cellX, int cellY, float blendWeight)
		{
			int[] triangles = GetTriangleIndicesFromCell(cellX, cellY);
			
			// Update with secondary texture (e.g. Show the River where it should rest)
			Triangles[triangles[0]].SetSecondaryTexture(HexagonalDirection.SouthWest, blendWeight);
			Triangles[triangles[1]].SetSecondaryTexture(HexagonalDirection.South, blendWeight);
			Triangles[triangles[2]].SetSecondaryTexture(HexagonalDirection.SouthEast, blendWeight);
			Triangles[triangles[3]].SetSecondaryTexture(HexagonalDirection.NorthEast, blendWeight);
			Triangles[triangles[4]].SetSecondaryTexture(HexagonalDirection.North, blendWeight);
			Triangles[triangles[5]].SetSecondaryTexture(HexagonalDirection.NorthWest, blendWeight);
		}

		/// <summary>
		/// Clean the <em>border</em> of the hexagon of the secondary texture to prepare
		/// for another and fresh set to be applied.
		/// </summary>
		/// <param name="cellX"></param>
		/// <param name="cellY"></param>
		public void CleanSecondaryTexture(int cellX, int cellY)
		{
			//Get array of triangle indices
			int[] triangles = GetTriangleIndicesFromCell(cellX, cellY);
			
			// Remove the secondary texture from the border
			Triangles[triangles[0]].CleanSecondaryTexture(HexagonalDirection.SouthWest);
			Triangles[triangles[1]].CleanSecondaryTexture(HexagonalDirection.South);
			Triangles[triangles[2]].CleanSecondaryTexture(HexagonalDirection.SouthEast);
			Triangles[triangles[3]].CleanSecondaryTexture(HexagonalDirection.NorthEast);
			Triangles[triangles[4]].CleanSecondaryTexture(HexagonalDirection.North);
			Triangles[triangles[5]].CleanSecondaryTexture(HexagonalDirection.NorthWest);
		}		

		/// <summary>
		/// Returns a positional list of the cells corners in <em>world space</em> format. The cell
		/// is represented as a list of positions.  
		/// </summary>
		/// <param name="cell"></param>
		public List<Vector3> GetPolygonFromCell(ClientGridCell cell)
		{
			var polygon = new List<Vector3>();

			// The corners are listed counter-clockwise starting at the south-east, which is a
			// different start from the triangle order.
			var triangles = GetTriangleIndicesFromCell(cell.X, cell.Y);
			polygon.Add(Triangles[triangles[2]].GetCornerPosition(HexagonalDirection.SouthEast));
			polygon.Add(Triangles[triangles[3]].GetCornerPosition(HexagonalDirection.NorthEast));
			polygon.Add(Triangles[triangles[4]].GetCornerPosition(HexagonalDirection.North));
			polygon.Add(Triangles[triangles[5]].GetCornerPosition(HexagonalDirection.NorthWest));
			polygon.Add(Triangles[triangles[0]].GetCornerPosition(HexagonalDirection.SouthWest));
			polygon.Add(Triangles[triangles[1]].GetCornerPosition(HexagonalDirection.South));

			return polygon;
		}

		/// <summary>
		/// Returns a list of the <see cref="TerrainTriangle"/>s in the given <see cref="ClientGridCell"/> which are not flat
		/// and border a neighbouring cell without water or sand.
		/// </summary>
		/// <param name="cell"></param>
		/// <returns></returns>
		public IEnumerable<TerrainTriangle> GetTrianglesWithDryDifferentLevels(ClientGridCell cell)
		{
			var list = new List<TerrainTriangle>();

			var triangles = GetTriangleIndicesFromCell(cell.X, cell.Y);

			for (int i = 0; i < 6; i++)
			{
				if (Triangles[triangles[i]].IsFlat)
					continue;

				// Neighbour (i + 4) % 6 is the cell across triangle i's outer edge; neighbours
				// outside the map are null and are skipped.
				if (cell.Neighbours[(i + 4) % 6] != null &&
					!cell.Neighbours[(i + 4) % 6].HasWater && 
					!cell.Neighbours[(i + 4) % 6].IsSand)
					list.Add(Triangles[triangles[i]]);
			}

			return list;
		}

		/// <summary>
		/// Returns a list of <see cref="TerrainTriangle"/>s for the triangles in the given <see cref="ClientGridCell"/>.  
		/// </summary>
		/// <param name="cell"></param>
		/// <returns></returns>
		public List<TerrainTriangle> GetTriangles(ClientGridCell cell)
		{
			var list = new List<TerrainTriangle>();

			var triangles = GetTriangleIndicesFromCell(cell.X, cell.Y);
			for (int i = 0; i < 6; i++)
				list.Add(Triangles[triangles[i]]);

			return list;
		}

		/// <summary>
		/// Returns the triangle index of the 6 triangles that belong to the given cell.
		/// </summary>
		/// <param name="cellX"></param>
		/// <param name="cellY"></param>
		private int[] GetTriangleIndicesFromCell(int cellX, int cellY)
		{
			int[] result = new int[6];

			// The first index in the entire grid
			result[0] = cellX * 2 + TriangleColumns * cellY + (cellY + 1) % 2;

			// The next two triangles follow in the same row
			result[1] = result[0] + 1;
			result[2] = result[1] + 1;

			// Second position in the grid going in the opposite direction
			result[3] = cellX * 2 + 2 + TriangleColumns * (cellY + 1) + (cellY + 1) % 2;

			// The remaining triangles precede it in the same row
			result[4] = result[3] - 1;
			result[5] = result[4] - 1;

			return result;
		}

		/// <summary>
		/// Calculate the height between 2 values by some function. In our case we
		/// make use of a shape curve function that interpolates nicely between them.
		/// </summary>
		/// <param name="startHeight"></param>
		/// <param name="endHeight"></param>
		/// <param name="f"></param>
		/// <param name="power"></param>
		/// <param name="doubleCurve"></param>
		private static float EvalCurve(float startHeight, float endHeight, float f, float power, bool doubleCurve)
		{
			// v is mirrored when the curve falls, so the shape is always computed as if it rises.
			float v = startHeight < endHeight ? f : (1f - f);

			if (doubleCurve)
			{
				// A double curve maps f to a tent shape: it goes up over the first half and back
				// down over the second, and each half is shaped on its own.
				v = f < 0.5f ? (2f * f) : (2f * (1f - f));
			}

			float result;	
			// When power is above 1 the curve eases in; at or below 1 it uses the inverted power
			// 1/power so it eases out. A power of 0 makes 1/power infinite.
			if (power > 1.0f)
			{
				result = Mathf.Pow(v, power);
			}
			else
			{
				result = 1 - Mathf.Pow((1 - v), (1 / power));
			}

			if (doubleCurve)
			{
				// The two halves are placed in [0, 0.5] and [0.5, 1], so the double curve still
				// runs from 0 to 1 and is continuous at 0.5.
				if (f < 0.5f)
					result = 0.5f * result;
				else 
					result = 0.5f + (0.5f * (1 - result));
			}

			if (startHeight > endHeight)
			{
				// The falling result lies in [-1, 0].
				result = doubleCurve ? 1 - result - 1 : -(1 - result);
			}

			return result;
		}

		/// <summary>
		/// Calculates the tangent of the given curve. Which is the derivative of the curve
		/// we calculated above.
		/// </summary>
		/// <param name="startHeight"></param>
		/// <param name="endHeight"></param>
		/// <param name="f"></param>
		/// <param name="power"></param>
		/// <param name="doubleCurve"></param>
		private static float EvalCurveTangent(float startHeight, float endHeight, float f, float power, bool doubleCurve)
		{
			// The tangent mirrors v the same way as EvalCurve, but its double-curve halves are
			// neither halved nor sign-flipped as they are there.
			float v = startHeight < endHeight ? f : (1-f);

			if (doubleCurve)
			{
				v = f < 0.5f ? (2f * f) : (2f * (1f - f));
			}

			float result = 0.0f;

			if (power > 1.0f)
			{
				if(v > 0) //Pow breaks on very small negative numbers leading to NaN
					result = power * Mathf.Pow(v, power - 1) / ClientRealm.TerrainSettings.CellBorderWidth;
			}
			else
			{
				if(v < 1) //Pow(x, y):x -> 1 and y -> infinity leads to NaN
					result = (1 / power) * Mathf.Pow((1 - v), (1 / power) - 1) / ClientRealm.TerrainSettings.CellBorderWidth;
			}

			if (startHeight > endHeight)
			{
				result = -result;
			}

			return result;
		}
	}
}
