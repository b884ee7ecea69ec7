/*
 * Builds and owns the renderable surface for one body of water. The cells passed to AddWaterCell
 * become hex polygons, which are joined by strips to their neighbours, ringed with bank, shallow,
 * sea-edge or waterfall hexes, and faded toward a sea colour near the map edges. The constructor
 * creates the GameObject, mesh and material once. Each Update destroys the previous waterfall
 * objects and rebuilds the whole mesh from scratch, so WaterHeight, WaterLevel and the cell set
 * should be in place before it. The hex builder reads WaterHeight as the surface y, and one pass
 * lowers it for a moment for waterfall tops; Destroy releases everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class WaterMesh
	{
		private readonly TerrainMasterGrid m_terrainMasterGrid;
		private readonly WaterSection m_waterSection;
		private readonly WaterLevelManager m_waterLevelManager;
		private readonly int m_x;
		private readonly int m_y;
		private readonly int m_indexPool;
		private GameObject m_gameObject;
		private Mesh m_mesh;
		private Material m_material;
		private int m_waterLevel;
		private readonly List<GameObject> m_waterfalls = new List<GameObject>();
		/// <summary>
		/// Horizontal unit vectors for the six hex directions, used to face straight waterfalls.
		/// Index i points at 90 - 60*i degrees measured from +z toward +x, so index 0 is +x and
		/// index 1 is (0.5, 0, 0.866).
		/// </summary>
		private readonly Vector3[] m_waterfallsDir = new Vector3[6];
		/// <summary>
		/// The same directions turned back 30 degrees onto the hex corners, for outer-corner
		/// waterfalls. Corner i lies between directions i and i+1; index 0 is (0.866, 0, 0.5).
		/// </summary>
		private readonly Vector3[] m_waterfallsCornerDir = new Vector3[6];
		/// <summary>
		/// Cells whose surface this mesh draws; being a set, adding the same cell twice keeps one
		/// entry.
		/// </summary>
		private readonly HashSet<ClientGridCell> m_waterCells = new HashSet<ClientGridCell>();

		public WaterMesh(WaterSection waterSection, int x, int y, int ipool, TerrainMasterGrid terrainMasterGrid, bool bSea, WaterLevelManager waterLevelManager)
		{
			m_waterSection = waterSection;
			m_terrainMasterGrid = terrainMasterGrid;
			m_waterLevelManager = waterLevelManager;
			// Level and height stay at 1000 until the caller assigns WaterLevel and WaterHeight;
			// both are read only when Update rebuilds the mesh.
			m_waterLevel = 1000;
			WaterHeight = 1000f;
			m_x = x;
			m_y = y;
			m_indexPool = ipool;
			IsSea = bSea;
			for (int i = 0; i < 6; i++)
			{
				float angle = 90.0f - i * 60.0f;
				float angleRad = angle * Mathf.Deg2Rad;
				m_waterfallsDir[i] = new Vector3(Mathf.Sin(angleRad), 0, Mathf.Cos(angleRad));

				float angle2 = 60.0f - i * 60.0f;
				float angleRad2 = angle2 * Mathf.Deg2Rad;
				m_waterfallsCornerDir[i] = new Vector3(Mathf.Sin(angleRad2), 0, Mathf.Cos(angleRad2));
			}
			// Must come after IsSea is assigned, because CreateObject picks the sea or lake
			// material from it.
			CreateObject();
		}

		private bool IsSea { get; set; }

		public float WaterHeight { private get; set; }

		public int WaterLevel
		{
			set { m_waterLevel = value; }
		}

		public void AddWaterCell(ClientGridCell cell)
		{
			m_waterCells.Add(cell);
		}

		/// <summary>
		/// Earlier waterfalls are destroyed first because CreateMesh instantiates a fresh set for
		/// the current cells and appends it to the same list.
		/// </summary>
		public void Update(Transform parent)
		{
			foreach (GameObject go in m_waterfalls)
			{
				UnityEngine.Object.Destroy(go);
			}
			m_waterfalls.Clear();
			CreateMesh(parent);
		}

		public void Destroy()
		{
			DestroyObject();
		}

		private void WaterfallShadowsOff(GameObject waterfall)
		{
			if (!Client.PlatformQualitySettings.HighQuality)
			{
				GameObjectHelpers.RecursiveShadowsOff(waterfall);
			}
		}

		/// <summary>
		/// Places one straight waterfall on cell's edge facing direction i, at the snapped height
		/// passed in. The prefab variant is picked by (X + Y) modulo the prefab count, so
		/// neighbouring cells alternate variants and the array must not be empty. Outside winter,
		/// the particles are aimed at the neighbour's pool: its water height plus a fixed lift,
		/// which is larger for sea pools.
		/// </summary>
		private void CreateWaterfallStraight(float height, ClientGridCell cell, int i, ClientGridCell cellNeighbour)
		{
			Vector3 position = cell.Position;
			position.y = height;

			int prefab = (cell.X + cell.Y) % ClientRealm.WaterSettingsQuality.WaterfallStraightPrefab.Length;
			var waterfall = UnityEngine.Object.Instantiate(ClientRealm.WaterSettingsQuality.WaterfallStraightPrefab[prefab], position + new Vector3(0.0f, ClientRealm.WaterSettings.WaterfallStraightOffsetHeight, 0.0f), Quaternion.LookRotation(m_waterfallsDir[i], Vector3.up));
			waterfall.name += m_waterfalls.Count;
			waterfall.transform.parent = cell.GroupNode;
			// The prefab is rotated -90 degrees about y before being pushed along its right axis
			// by WaterfallOffset; the shift uses the rotated axis, so the order matters.
			waterfall.transform.Rotate(Vector3.up, -90.0f);
			waterfall.transform.position += waterfall.transform.right * ClientRealm.WaterSettings.WaterfallOffset;
			waterfall.tag = "Waterfalls";
			waterfall.transform.localScale = new Vector3(waterfall.transform.localScale.x, waterfall.transform.localScale.y, waterfall.transform.localScale.y);

			if (m_waterSection.WaterRendering.RealmRendering.HexGrid.ClientRealmState.Season != SeasonType.Winter)
			{
				int iwaterpool = m_waterLevelManager.GetIndexOfWaterpool(cellNeighbour);
				float waterHeightNeighbour = m_waterLevelManager.GetWaterHeight(iwaterpool);
				waterHeightNeighbour += 1.125f + (m_waterLevelManager.IsSea(iwaterpool) ? 0.375f : 0.0f);
				ClientRealm.WaterfallParticlesSettings.SetParticle(waterfall, cellNeighbour, waterHeightNeighbour);
			}

			WaterfallShadowsOff(waterfall);
			m_waterfalls.Add(waterfall);
		}

		/// <summary>
		/// Corner waterfall for a convex corner; i indexes m_waterfallsCornerDir, the corner
		/// between directions i and i+1.
		/// </summary>
		private void CreateWaterfallOuter(float height, ClientGridCell cell, int i)
		{
			Vector3 position = cell.Position;
			position.y = height;

			int prefab = (cell.X + cell.Y) % ClientRealm.WaterSettingsQuality.WaterfallOuterCornerPrefab.Length;
			var waterfall = UnityEngine.Object.Instantiate(ClientRealm.WaterSettingsQuality.WaterfallOuterCornerPrefab[prefab], position + new Vector3(0.0f, ClientRealm.WaterSettings.WaterfallOuterOffsetHeight, 0.0f), Quaternion.LookRotation(m_waterfallsCornerDir[i], Vector3.up));
			waterfall.name = "waterfallouter " + m_waterfalls.Count;
			waterfall.transform.parent = cell.GroupNode;
			waterfall.transform.Rotate(Vector3.up, -90.0f);
			waterfall.transform.position += waterfall.transform.right * ClientRealm.WaterSettings.WaterfallOffset;
			waterfall.tag = "Waterfalls";
			waterfall.transform.localScale = new Vector3(waterfall.transform.localScale.x, waterfall.transform.localScale.y, waterfall.transform.localScale.y);
			WaterfallShadowsOff(waterfall);
			m_waterfalls.Add(waterfall);
		}

		/// <summary>
		/// The piece sits midway between cell and neighbourlast and faces the sum of (neighbour -
		/// neighbourlast) and (neighbour - cell), flattened onto the ground plane. Nothing is
		/// placed if any of the three cells is null.
		/// </summary>
		private void CreateWaterfallInner(float height, ClientGridCell cell, ClientGridCell neighbour, ClientGridCell neighbourlast)
		{
			if (cell != null && neighbour != null && neighbourlast != null)
			{
				Vector3 dir = neighbour.Position - neighbourlast.Position + (neighbour.Position - cell.Position);
				dir.y = 0;
				dir.Normalize();
				Vector3 position = (cell.Position + neighbourlast.Position) * 0.5f;
				position.y = height;

				int prefab = (cell.X + cell.Y) % ClientRealm.WaterSettingsQuality.WaterfallInnerCornerPrefab.Length;
				var waterfall = UnityEngine.Object.Instantiate(ClientRealm.WaterSettingsQuality.WaterfallInnerCornerPrefab[prefab], position + new Vector3(0.0f, ClientRealm.WaterSettings.WaterfallInnerOffsetHeight, 0.0f), Quaternion.LookRotation(dir, Vector3.up));
				waterfall.name = "waterfallinner " + m_waterfalls.Count;
				waterfall.transform.parent = cell.GroupNode;
				waterfall.transform.Rotate(Vector3.up, -90.0f);
				waterfall.transform.position += waterfall.transform.right * ClientRealm.WaterSettings.WaterfallOffset;
				waterfall.tag = "Waterfalls";
				waterfall.transform.localScale = new Vector3(waterfall.transform.localScale.x, waterfall.transform.localScale.y, waterfall.transform.localScale.y);
				WaterfallShadowsOff(waterfall);
				m_waterfalls.Add(waterfall);
			}
		}

		/// <summary>
		/// Chooses the waterfall pieces for direction i of cell; ilast is the previous direction
		/// that also spilled over, or -1. If neighbour i holds no water, only a corner piece is
		/// placed. Otherwise a straight piece goes on edge i, plus a corner piece toward direction
		/// i-1.
		/// </summary>
		private void CreateWaterfall(ClientGridCell cell, int i, int ilast, ClientGridCell cellNeighbour)
		{
			// Snaps the surface down to a whole number of cell levels above the cell; the
			// expression reduces to WaterHeight - (WaterHeight - y) % CellLevelHeight. Example: y
			// = 2, WaterHeight = 13 and level height 5 give 2 + 11 - 1 = 12.
			float baseheight = cell.Position.y + (WaterHeight - cell.Position.y) - (WaterHeight - cell.Position.y) % ClientRealm.TerrainSettings.CellLevelHeight;

			if (!cell.NeighboursIncludingHardLocked[i].HasWater)
			{
				ClientGridCell cellLast = (ClientGridCell)cell.NeighboursIncludingHardLocked[ilast];
				ClientGridCell cellCurrent = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
				// Gap between the neighbour and the cell's water top, which climbs a fifth of a
				// level per WaterCount step. More than 5 units means a cliff and gets an outer
				// corner; otherwise the inner piece is used. Example: level height 5, WaterCount 2
				// and cell y 10 give a top of 13, so a neighbour at 20 is 7 away and gets an outer
				// corner.
				float heightdelta = cellCurrent.Position.y - (cell.Position.y + ClientRealm.TerrainSettings.CellLevelHeight / 5.0f * (1 + cell.WaterCount));
				if (Mathf.Abs(heightdelta) > 5.0f)
				{
					CreateWaterfallOuter(baseheight, cell, ilast);
				}
				else
				{
					CreateWaterfallInner(baseheight, cell, cellLast, cellCurrent);
				}
				return;
			}

			CreateWaterfallStraight(baseheight, cell, i, cellNeighbour);

			// The previous direction also spilled, so the corner between the two gets an outer
			// piece indexed by i-1, computed as (i + 5) % 6.
			if (ilast != -1)
			{
				i = (i + 5) % 6;
				CreateWaterfallOuter(baseheight, cell, i);
			}
			else
			{
				// With no waterfall before this one, the corner toward direction i-1 is chosen
				// from that neighbour's height by the same 5-unit rule.
				ilast = (i + 5) % 6;
				ClientGridCell cellCurrent = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
				ClientGridCell cellLast = (ClientGridCell)cell.NeighboursIncludingHardLocked[ilast];
				if (cellCurrent != null && cellLast != null)
				{
					float heightdelta = cellLast.Position.y - (cell.Position.y + ClientRealm.TerrainSettings.CellLevelHeight / 5.0f * (1 + cell.WaterCount));
					if (Mathf.Abs(heightdelta) > 5.0f)
					{
						CreateWaterfallOuter(baseheight, cell, ilast);
					}
					else
					{
						CreateWaterfallInner(baseheight, cell, cellCurrent, cellLast);
					}
				}
			}
		}

		/// <summary>
		/// Appends one hex: the cell's terrain polygon, scaled about the cell centre by scale and
		/// laid flat at WaterHeight. Each vertex gets uv (reflection, shallow), uv2 (WaterCount /
		/// 5, 0) and the colour. Triangles built elsewhere address these vertices as start index
		/// plus 0 to 5, so the polygon is expected to have six corners in order.
		/// </summary>
		private void CreateMeshAddVertexHex(List<Vector3> vertices, List<Vector2> data0, List<Vector2> data1, List<Color> colors, ClientGridCell cell, Color color, float reflection, float shallow, float scale)
		{
			var polygon = m_terrainMasterGrid.GetPolygonFromCell(cell);
			foreach (Vector3 vert in polygon)
			{
				vertices.Add(new Vector3((vert.x - cell.Position.x) * scale + cell.Position.x, WaterHeight, (vert.z - cell.Position.z) * scale + cell.Position.z));
				data0.Add(new Vector2(reflection, shallow));
				data1.Add(new Vector2(cell.WaterCount / 5.0f, 0.0f));
				colors.Add(color);
			}
		}

		/// <summary>
		/// Same-surface water means any sea cell, or a cell holding water whose aligned pool level
		/// equals this mesh's level.
		/// </summary>
		private bool HasWater(ClientGridCell cell)
		{
			if (cell.IsSea)
			{
				return true;
			}
			int waterLevel = cell.GlobalWaterLevelAlign;
			return cell.HasWater && m_waterLevel == waterLevel;
		}

		/// <summary>
		/// A neighbour holding water at a lower aligned level, so this surface spills down into it.
		/// </summary>
		private bool HasWaterfall(ClientGridCell cell)
		{
			int waterLevel = cell.GlobalWaterLevelAlign;
			return cell.HasWater && waterLevel < m_waterLevel;
		}

		/// <summary>
		/// Shapes a sea-edge hex whose six vertices start at index s. Each water neighbour n adds
		/// its direction to corners n and n+1, the edge facing it. A corner hit once copies an
		/// adjacent corner hit twice, which smooths the ends of a run. The z component of each
		/// normal is remapped from [-1, 1] to [0, 1] into uv2.y, so a zero normal gives 0.5, and
		/// every vertex is moved by offset.
		/// </summary>
		private void SeaWaterEdge(ClientGridCell cell, int s, Vector3 offset, List<Vector3> vertices, List<Vector2> data1)
		{
			Vector3[] normals = new Vector3[6];
			int[] normalsCount = new int[6];

			// Uses Neighbours rather than NeighboursIncludingHardLocked, and indexes six-slot
			// arrays with n, so at most six neighbours are expected.
			for (int n = 0; n < cell.Neighbours.Count; n++)
			{
				ClientGridCell neighbour = (ClientGridCell)cell.Neighbours[n];
				if (neighbour != null && neighbour.HasWater)
				{
					Vector3 dir = neighbour.Position - cell.Position;
					Vector3 normal = dir.normalized;
					normalsCount[n]++;
					normals[n] += normal;
					normalsCount[(n + 1) % 6]++;
					normals[(n + 1) % 6] += normal;
				}
			}
			for (int n = 0; n < normals.Length; n++)
			{
				if (normals[n].sqrMagnitude > 0.0f)
				{
					normals[n] = normals[n].normalized;
				}
			}
			for (int n = 0; n < normalsCount.Length; n++)
			{
				if (normalsCount[n] == 1)
				{
					if (normalsCount[(n + 1) % 6] == 2)
					{
						normals[n] = normals[(n + 1) % 6];
					}
					else if (normalsCount[(n + 5) % 6] == 2)
					{
						normals[n] = normals[(n + 5) % 6];
					}
				}
			}

			for (int i = s; i < vertices.Count; i++)
			{
				data1[i] = new Vector2(data1[i].x, Vector3.Dot(normals[i - s], Vector3.forward) * 0.5f + 0.5f);
				vertices[i] += offset;
			}
		}

		private void CreateMesh(Transform parent)
		{
			m_gameObject.transform.parent = parent;

			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> data0 = new List<Vector2>();
			List<Vector2> data1 = new List<Vector2>();
			List<int> triangles = new List<int>();
			List<Color> colors = new List<Color>();

			// Maps each cell to the index of its first hex vertex. A cell gets one hex however
			// many passes meet it, and a key being present tells later passes that a neighbour
			// already has geometry.
			Dictionary<ClientGridCell, int> waterVertexIndices = new Dictionary<ClientGridCell, int>();

			// Deep water
			foreach (ClientGridCell cell in m_waterCells)
			{
				int i = vertices.Count;
				waterVertexIndices[cell] = i;
				// deepFactor falls by DeepWaterColorStep per WaterCount and is clamped to [0, 1],
				// blending from WaterDeepColor toward WaterDeepColorDeep. The colour's alpha moves
				// into uv as the reflection amount and is then set to 1, which later marks the
				// vertex for the sea-colour fade.
				float deepFactor = Mathf.Clamp(1.0f - cell.WaterCount * ClientRealm.WaterSettings.DeepWaterColorStep, 0.0f, 1.0f);
				Color color = ClientRealm.WaterSettingsQuality.WaterDeepColor * deepFactor + ClientRealm.WaterSettingsQuality.WaterDeepColorDeep * (1.0f - deepFactor);
				float reflection = color.a;
				color.a = 1.0f;
				CreateMeshAddVertexHex(vertices, data0, data1, colors, cell, color, reflection, 1.0f, ClientRealm.WaterSettings.WaterDeepScale);
				// A fan of four triangles around vertex 4 covers the hexagon: (0,5,4), (1,0,4),
				// (2,1,4), (3,2,4).
				for (int j = 0; j < 4; j++)
				{
					triangles.Add(i + ((j + 2 + 4) % 6));
					triangles.Add(i + ((j + 1 + 4) % 6));
					triangles.Add(i + 4);
				}
			}

			foreach (ClientGridCell cell in m_waterCells)
			{
				int ilast = -1;
				// Only directions 0 to 2 are bridged here. A neighbour sees this cell in direction
				// j + 3, which its own loop skips, so two cells both in the set are joined once
				// rather than twice.
				for (int j = 0; j < 3; j++)
				{
					ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[j];
					if (neighbour != null && HasWater(neighbour))
					{
						// A water neighbour outside this mesh's set still gets a deep hex, so the
						// strip has vertices to reach.
						if (!waterVertexIndices.ContainsKey(neighbour))
						{
							waterVertexIndices[neighbour] = vertices.Count;
							float deepFactor = Mathf.Clamp(1.0f - neighbour.WaterCount * ClientRealm.WaterSettings.DeepWaterColorStep, 0.0f, 1.0f);
							Color color = ClientRealm.WaterSettingsQuality.WaterDeepColor * deepFactor + ClientRealm.WaterSettingsQuality.WaterDeepColorDeep * (1.0f - deepFactor);
							float reflection = color.a;
							color.a = 1.0f;
							CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, color, reflection, 1.0f, ClientRealm.WaterSettings.WaterDeepScale);
						}

						int i0 = waterVertexIndices[neighbour];
						int i1 = waterVertexIndices[cell];
						// Quad between this cell's edge j..j+1 and the neighbour's facing edge
						// j+3..j+4, built as two triangles.
						triangles.Add(i1 + j);
						triangles.Add(i1 + ((j + 1) % 6));
						triangles.Add(i0 + ((4 + j) % 6));
						triangles.Add(i0 + ((3 + j) % 6));
						triangles.Add(i0 + ((4 + j) % 6));
						triangles.Add(i1 + ((j + 1) % 6));
						//cells
						if (ilast != -1)
						{
							// When the previous direction also had a water neighbour, this
							// triangle fills the gap at the shared corner using that neighbour's
							// vertex 2 + j.
							triangles.Add(i1 + j);
							triangles.Add(i0 + ((4 + j) % 6));
							triangles.Add(ilast + ((2 + j) % 6));
						}
						ilast = i0;
					}
					else
					{
						// A dry neighbour breaks the run, so the next corner is not filled here.
						ilast = -1;
					}
				}
			}

			foreach (ClientGridCell cell in m_waterCells)
			{
				// Sea meshes add extra edge hexes around harbour cells; for lakes this pass adds
				// nothing.
				if (IsSea)
				{
					ClientHarbourStructure structure = cell.Structure as ClientHarbourStructure;
					if(structure == null)
					{
						continue;
					}
					// The reverse of the harbour's facing direction.
					int direction = (structure.Common.Direction + 3) % 6;

					for (int i = 0; i < 6; i++)
					{
						ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];

						// Only dry land at or above the surface that has no hex yet.
						if (neighbour != null && !HasWater(neighbour) && neighbour.Height >= WaterHeight && !neighbour.HasWater && !waterVertexIndices.ContainsKey(neighbour))
						{
							waterVertexIndices[neighbour] = vertices.Count;
							int index = vertices.Count;
							CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.SeaWaterShallowColor, 1.0f, 1.0f, ClientRealm.WaterSettings.SeaWaterEdgeScale);
							// Edge vertices are moved by the camera's up vector with x and z
							// negated. For the three directions around the harbour's reversed
							// facing, the offset is zero instead.
							Vector3 offset = Camera.main.transform.up; offset.x = -offset.x; offset.z = -offset.z;
							if (i == direction || (i + 5) % 6 == direction || (i + 1) % 6 == direction)
							{
								offset = new Vector3(0.0f, 0.0f, 0.0f);
							}
							SeaWaterEdge(neighbour, index, offset, vertices, data1);
						}
					}
				}
			}

			// The final pass rings every cell with edge hexes for its neighbours, then stitches
			// skirts and places waterfalls. The first loop also seeds ilast and ilastWater from
			// direction 5, so that direction 0 can close the ring.
			foreach (ClientGridCell cell in m_waterCells)
			{
				int ilast = -1;
				int ilastWater = -1;
				for (int j = 0; j < 6; j++)
				{
					int iwaterfall = -1;
					ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[j];
					if (neighbour != null)
					{
						if (!HasWater(neighbour))
						{
							if (!waterVertexIndices.ContainsKey(neighbour))
							{
								waterVertexIndices[neighbour] = vertices.Count;

								if (neighbour.Height < WaterHeight)
								{
									if (HasWaterfall(neighbour))
									{
										// iwaterfall is set only when the neighbour's hex is first
										// added in this loop.
										iwaterfall = j;
										// The waterfall-top hex is raised to just under this
										// cell's height. WaterHeight is swapped because the hex
										// builder reads it, and it must be restored before any
										// other hex is added.
										float backup = WaterHeight;
										WaterHeight = cell.Height - 0.25f;
										CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterFallColor, 1.0f, 1.0f, ClientRealm.WaterSettings.WaterFallScale);
										WaterHeight = backup;
									}
									else
									{
										// Sets colour and scale for a dry neighbour below the
										// surface. Castles and intact dams get a bank hex; lower
										// land or a town-wall edge gets a shallow hex at
										// WaterFlyingScale; anything else gets a shallow edge.
										// Ice, low water quality or WaterEdge make bank hexes 1.05
										// times WaterDeepEdgeScale; otherwise the factor is
										// 0.9125.
										if (neighbour.IsCastle)
										{
											CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterBankColor, 1.0f, 1.0f, ClientRealm.WaterSettings.WaterDeepEdgeScale * (cell.IsIce ? 1.05f : ((Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Low || Client.PlatformQualitySettings.WaterEdge) ? 1.05f : 0.9125f)));
										}
										else if (neighbour.Height < cell.Height || cell.HasTownWall(neighbour))
										{
											CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterShallowColor, 0.0f, 0.0f, ClientRealm.WaterSettings.WaterFlyingScale);
										}
										else if (neighbour.IsDam && !neighbour.IsRuined)
										{
											CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterBankColor, 1.0f, 1.0f, ClientRealm.WaterSettings.WaterDeepEdgeScale * (cell.IsIce ? 1.05f : ((Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Low || Client.PlatformQualitySettings.WaterEdge) ? 1.05f : 0.9125f)));
										}
										else
										{
											CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterShallowColor, 0.0f, 0.0f, ClientRealm.WaterSettings.WaterShallowEdgeScale);
										}
									}
								}
								else if (IsSea && !neighbour.HasWater)
								{
									int index = vertices.Count;
									CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.SeaWaterShallowColor, 1.0f, 1.0f, ClientRealm.WaterSettings.SeaWaterEdgeScale);
									Vector3 offset = Camera.main.transform.up; offset.x = -offset.x; offset.z = -offset.z;
									SeaWaterEdge(neighbour, index, offset, vertices, data1);
								}
								else if (Client.PlatformQualitySettings.WaterEdge)
								{
									bool hastownwall = cell.HasTownWall(neighbour);
									CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterBankColor, 1.0f, 1.0f, ClientRealm.WaterSettings.WaterDeepEdgeScale * (hastownwall ? 1.2f : 1.0f));
								}
								else
								{
									CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterBankColor, 1.0f, 1.0f, ClientRealm.WaterSettings.WaterDeepEdgeScale);
								}
							}
						}
						else if (!waterVertexIndices.ContainsKey(neighbour))
						{
							waterVertexIndices[neighbour] = vertices.Count;
							float deepFactor = Mathf.Clamp(1.0f - neighbour.WaterCount * ClientRealm.WaterSettings.DeepWaterColorStep, 0.0f, 1.0f);
							Color color = ClientRealm.WaterSettingsQuality.WaterDeepColor * deepFactor + ClientRealm.WaterSettingsQuality.WaterDeepColorDeep * (1.0f - deepFactor);
							float reflection = color.a;
							color.a = 1.0f;
							CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, color, reflection, 1.0f, ClientRealm.WaterSettings.WaterDeepScale);
						}

						// Direction 5's vertex seeds the corner triangle for j = 0 in the next
						// loop.
						if (j == 5)
						{
							ilast = waterVertexIndices[neighbour];
						}

						ilastWater = iwaterfall;
					}
				}

				for (int j = 0; j < 6; j++)
				{
					ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[j];
					// A neighbour without a hex breaks both the corner run and the waterfall run.
					if (neighbour == null || !waterVertexIndices.ContainsKey(neighbour))
					{
						ilast = -1;
						ilastWater = -1;
						continue;
					}

					int i1 = waterVertexIndices[neighbour];
					int i0 = waterVertexIndices[cell];
					// Water neighbours were joined in the second pass, so only dry ones get skirts
					// here.
					if (!HasWater(neighbour))
					{
						if (HasWaterfall(neighbour))
						{
							// Consecutive spilling directions chain together: ilastWater tells
							// CreateWaterfall whether to add the outer corner toward the previous
							// one.
							CreateWaterfall(cell, j, ilastWater, neighbour);
							ilastWater = j;
						}
						else
						{
							// A run of spilling directions just ended on a dry neighbour.
							// CreateWaterfall closes it with a corner piece, given the last
							// spilling neighbour.
							if (ilastWater != -1 && !neighbour.HasWater)
							{
								CreateWaterfall(cell, j, ilastWater, (ClientGridCell)cell.NeighboursIncludingHardLocked[ilastWater]);
							}
							ilastWater = -1;
						}

						triangles.Add(i0 + j);
						triangles.Add(i0 + ((1 + j) % 6));
						triangles.Add(i1 + ((j + 4) % 6));
						triangles.Add(i1 + ((j + 3) % 6));
						triangles.Add(i1 + ((j + 4) % 6));
						triangles.Add(i0 + ((1 + j) % 6));
						//cells
						if (ilast != -1)
						{
							triangles.Add(i0 + j);
							triangles.Add(i1 + ((4 + j) % 6));
							triangles.Add(ilast + ((2 + j) % 6));
						}
						ilast = i1;
					}
					else
					{
						// For a water neighbour, its vertex is kept for the next corner, but any
						// waterfall run ends.
						ilast = waterVertexIndices[neighbour];
						ilastWater = -1;
					}
				}
			}

			// Fades toward WaterSeaColorSummer within WaterSeaColorDistance of the edge; only
			// vertices with alpha 1, such as the deep hexes, are touched.
			float deltaWaterColor = ClientRealm.WaterSettings.WaterSeaColorDistance;
			ClientRealm activeRealm = (Client.Instance.ActiveComponent as ClientRealm);
			if (activeRealm.ClientRealmState.RealmMode == RealmModeType.Outpost)
			{
				Bounds limits = activeRealm.ClientRealmState.RealmCamera.GetLimits();
				// Outpost maps fade at all four camera limits. Each axis factor is the distance to
				// the nearer limit divided by the fade distance, floored at 0, and the two factors
				// are averaged. Example: fade distance 10, z 4 above min.z and x far from both
				// limits give (0.4 + 1) / 2 = 0.7 of the vertex's own colour.
				for (int i = 0; i < vertices.Count; i++)
				{
					if (colors[i].a >= 1.0f)
					{
						float factorZ = 1.0f;
						if (vertices[i].z < deltaWaterColor + limits.min.z)
						{
							float delta = Mathf.Max(0.0f, vertices[i].z - limits.min.z);
							factorZ = delta / deltaWaterColor;
						}
						else if (vertices[i].z > limits.max.z - deltaWaterColor)
						{
							float delta = Mathf.Max(0.0f, limits.max.z - vertices[i].z);
							factorZ = delta / deltaWaterColor;
						}

						float factorX = 1.0f;
						if (vertices[i].x < deltaWaterColor + limits.min.x)
						{
							float delta = Mathf.Max(0.0f, vertices[i].x - limits.min.x);
							factorX = delta / deltaWaterColor;
						}
						else if (vertices[i].x > limits.max.x - deltaWaterColor)
						{
							float delta = Mathf.Max(0.0f, limits.max.x - vertices[i].x);
							factorX = delta / deltaWaterColor;
						}

						float factor = (factorZ + factorX) * 0.5f;
						colors[i] = Color.Lerp(ClientRealm.WaterSettingsQuality.WaterSeaColorSummer, colors[i], factor);
					}
				}
			}
			else
			{
				// Other modes fade only near z = 0. Color.Lerp clamps its factor, so z at or below
				// 0 gives the full sea colour. Example: fade distance 10 and z 2.5 keep a quarter
				// of the original colour.
				for (int i = 0; i < vertices.Count; i++)
				{
					if (colors[i].a >= 1.0f)
					{
						if (vertices[i].z < deltaWaterColor)
						{
							colors[i] = Color.Lerp(ClientRealm.WaterSettingsQuality.WaterSeaColorSummer, colors[i], vertices[i].z / deltaWaterColor);
						}
					}
				}
			}

			// uv carries reflection and shallow per vertex; uv2 carries the depth fraction and the
			// sea-edge normal term.
			m_mesh.vertices = vertices.ToArray();
			m_mesh.uv = data0.ToArray();
			m_mesh.uv2 = data1.ToArray();
			m_mesh.colors = colors.ToArray();
			m_mesh.triangles = triangles.ToArray();

			if (Client.PlatformQualitySettings.WaterReflection)
			{
				var surfaceReflection = m_gameObject.GetComponent<SurfaceReflection>();
				if (surfaceReflection && m_waterSection.WaterRendering.RealmRendering.SurfaceReflectionLevels != null)
				{
					surfaceReflection.Offset = new Vector3(0.0f, WaterHeight, 0.0f);
					// Picks the reflection level by (m_waterLevel - 1) / 5, so level 11 gives 2.
					// The reflection plane is then raised five units per index of the level
					// returned.
					surfaceReflection.SurfaceReflectionLevel = m_waterSection.WaterRendering.RealmRendering.SurfaceReflectionLevels.GetSurfaceByIndex((m_waterLevel - 1) / 5);
					int fix = surfaceReflection.SurfaceReflectionLevel.Index;
					surfaceReflection.Offset = new Vector3(0.0f, fix * 5, 0.0f);
				}
			}
		}

		/// <summary>
		/// Creates the GameObject with a mesh filter, an optional SurfaceReflection and a renderer.
		/// It uses a private copy of the sea or lake material, so per-object shader and property
		/// changes leave the shared asset untouched.
		/// </summary>
		private void CreateObject()
		{
			m_gameObject = new GameObject("Water " + m_x + ", " + m_y + ", " + m_indexPool);
			m_gameObject.layer = RealmRendering.WaterLayer;
			// MeshFilter.mesh gives this object its own mesh instance, which DestroyObject
			// destroys explicitly.
			m_mesh = m_gameObject.AddComponent<MeshFilter>().mesh;
			if (Client.PlatformQualitySettings.WaterReflection)
			{
				m_gameObject.AddComponent<SurfaceReflection>();
			}
			var renderer = m_gameObject.AddComponent<MeshRenderer>();
			if (IsSea)
			{
				m_material = UnityEngine.Object.Instantiate(ClientRealm.WaterSettingsQuality.SeaWaterMaterial);
				if (Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.High)
				{
					if(Client.PlatformQualitySettings.WaterEdge)
					{
						m_material.shader = Shader.Find("TWD/Water/SeaWaterHQReflectionEdge");
					}
					else
					{
						m_material.shader = Shader.Find("TWD/Water/SeaWaterHQReflection");
					}
				}
			}
			else
			{
				m_material = UnityEngine.Object.Instantiate(ClientRealm.WaterSettingsQuality.WaterMaterial);
				var realm = (Client.Instance.ActiveComponent as ClientRealm);
				// Lakes keep the base shader in winter; the high-quality shaders are swapped in
				// only in other seasons.
				if(realm.ClientRealmState.Season != SeasonType.Winter)
				{
					if(Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.High)
					{
						if (Client.PlatformQualitySettings.WaterEdge)
						{
							m_material.shader = Shader.Find("TWD/Water/WaterHQReflectionEdge");
						}
						else
						{
							m_material.shader = Shader.Find("TWD/Water/WaterHQReflection");
						}
					}
				}
			}
			switch (Client.PlatformQualitySettings.WaterQuality)
			{
				case PlatformQualitySettings.WaterQualityType.High:
				{
					// At high quality with reflection on, _Speed is zeroed. Without reflection,
					// the sky reflection material's speed and texture are copied in instead.
					if (Client.PlatformQualitySettings.WaterReflection)
					{
						if (m_material.HasProperty("_Speed"))
						{
							m_material.SetVector("_Speed", new Vector4(0.0f, 0.0f, 0.0f, 0.0f));
						}
					}
					else
					{
						if (m_material.HasProperty("_Speed") && ClientRealm.WaterSettingsQuality.MaterialSkyReflection.HasProperty("_Speed"))
						{
							m_material.SetVector("_Speed", ClientRealm.WaterSettingsQuality.MaterialSkyReflection.GetVector("_Speed"));
						}
						m_material.SetTexture("_ReflectionTex", ClientRealm.WaterSettingsQuality.TextureSkyReflection);
					}
					break;
				}
			}
			renderer.material = m_material;
			renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}

		/// <summary>
		/// Releases the material copy, the mesh instance, the object and the waterfalls; Unity's
		/// boolean test skips any that are already gone.
		/// </summary>
		private void DestroyObject()
		{
			if (m_material)
			{
				UnityEngine.Object.Destroy(m_material);
			}
			if (m_mesh)
			{
				UnityEngine.Object.Destroy(m_mesh);
			}
			if (m_gameObject)
			{
				UnityEngine.Object.Destroy(m_gameObject);
			}

			foreach (GameObject go in m_waterfalls)
			{
				UnityEngine.Object.Destroy(go);
			}
		}
	}
}
