/*
 * Builds and owns the render objects for the wheat fur over the crop cells at one terrain level in
 * one section. Cells are collected through AddCell, and Update turns them into one shared mesh:
 * flat hex polygons, bridges across edges shared with same-level crop neighbours, and a skirt out
 * to every other neighbour. Ten stacked child GameObjects draw that mesh, each with its own
 * material copy whose offset, colour, speed and render queue vary by layer. Destroy releases the
 * layers, their materials and the mesh.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;
using Object=UnityEngine.Object;

namespace KingdomsClient
{
	public class WheatMesh
	{
		/// <summary>
		/// Number of stacked shell layers; it sizes the GameObject array and bounds both layer
		/// loops.
		/// </summary>
		const int GrassSlides = 10;
		readonly TerrainMasterGrid m_terrainMasterGrid;
		readonly int m_x, m_y;
		/// <summary>
		/// World Y shared by every vertex, before the 0.5 lift added per vertex; level 3 gives
		/// three times CellLevelHeight.
		/// </summary>
		readonly float m_height;
		readonly int m_level;
		readonly Mesh m_mesh;
		readonly GameObject[] m_goGrass = new GameObject[GrassSlides];
		/// <summary>
		/// Cells whose polygons form the core of the mesh; being a set, adding a cell twice has no
		/// effect.
		/// </summary>
		readonly HashSet<ClientGridCell> m_cells = new HashSet<ClientGridCell>();

		public WheatMesh(int x, int y, TerrainMasterGrid terrainMasterGrid, int level)
		{
			m_terrainMasterGrid = terrainMasterGrid;
			m_x = x;
			m_y = y;
			m_level = level;
			m_height = level * ClientRealm.TerrainSettings.CellLevelHeight;
			m_mesh = new Mesh();
		}

		public void Destroy()
		{
			DestroyObject();
		}

		public void AddCell(ClientGridCell cell)
		{
			m_cells.Add(cell);
		}

		public void Update(Transform parent)
		{
			CreateMesh( parent );
		}

		/// <summary>
		/// A neighbour is joined seamlessly only when it is a crop at this mesh's level; any other
		/// neighbour gets a skirt edge instead.
		/// </summary>
		bool HasLink(GridCell cell)
		{
			return cell.CellType == GridCellType.Crop && cell.Level == m_level;
		}

		/// <summary>
		/// Appends one vertex per polygon corner, all at one height and sharing one colour and one
		/// uv pair. Colour blends from grow-small to grow-tall by ripeness, switches to the full
		/// colour once ripeness reaches 1, then blends toward the dead colour by decay; only the
		/// alpha of the passed colour is used. The uv holds ripeness and remaining life, so
		/// ripeness 0.4 with decay 0.25 gives (0.4, 0.75).
		/// </summary>
		void CreateMeshAddVertexHex(List<Vector3> vertices, List<Vector2> data0, List<Color> colors, ClientGridCell cell, Color alpha)
		{
			float cellRipen = cell.ProductionProgress;
			Color color;
			if (cellRipen >= 1) {
				color = ClientRealm.VegetationSettingsQuality.WheatFurColorFull;
			} else {
				color = Color.Lerp(ClientRealm.VegetationSettingsQuality.WheatFurColorGrowSmall, ClientRealm.VegetationSettingsQuality.WheatFurColorGrowTall, cellRipen);
			}
			float cellDeath = cell.DecayNormal;
			color = Color.Lerp(color, ClientRealm.VegetationSettingsQuality.WheatFurColorDead, cellDeath);
			color.a = alpha.a;
			List<Vector3> list = m_terrainMasterGrid.GetPolygonFromCell(cell);
			foreach (Vector3 v in list) {
				vertices.Add(new Vector3(v.x, m_height + 0.5f, v.z));
				data0.Add(new Vector2(cellRipen, 1 - cellDeath));
				colors.Add(color);
			}
		}

		/// <summary>
		/// Rebuilds the mesh in three passes. dictCellToIndex gives each polygon, member or
		/// neighbour, its first vertex index exactly once, so shared polygons are never appended
		/// twice. The index arithmetic assumes six vertices per polygon.
		/// </summary>
		void CreateMesh(Transform parent)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> data0 = new List<Vector2>();
			List<int> indices = new List<int>();
			List<Color> colors = new List<Color>();
			Dictionary<ClientGridCell, int> dictCellToIndex = new Dictionary<ClientGridCell, int>();

			foreach (ClientGridCell cell in m_cells) {
				int cellIndex = vertices.Count;
				dictCellToIndex[cell] = cellIndex;
				Color col = ClientRealm.WaterSettingsQuality.WetColor;
				col.a = 1;
				CreateMeshAddVertexHex(vertices, data0, colors, cell, col);
				// Fans the hexagon around corner 4: i = 0..3 gives triangles (0,5,4), (1,0,4),
				// (2,1,4) and (3,2,4).
				for (int i = 0; i < 4; i++) {
					indices.Add(cellIndex + (i + 2 + 4) % 6);
					indices.Add(cellIndex + (i + 1 + 4) % 6);
					indices.Add(cellIndex + 4);
				}
			}
			foreach (ClientGridCell cell in m_cells) {
				int prevNeighb = -1;
				// Only the first three neighbour slots are bridged here; a linked neighbour
				// outside m_cells, such as one in another section, still gets its polygon appended
				// so the bridge has vertices to reach.
				for (int i = 0; i < 3; i++) {
					ClientGridCell neighb = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
					if (neighb != null && HasLink(neighb)) {
						if (!dictCellToIndex.ContainsKey(neighb)) {
							dictCellToIndex[neighb] = vertices.Count;
							Color col = ClientRealm.WaterSettingsQuality.WetColor;
							col.a = 1;
							CreateMeshAddVertexHex(vertices, data0, colors, neighb, col);
						}
						int neighbIndex = dictCellToIndex[neighb];
						int cellIndex = dictCellToIndex[cell];
						// Two triangles join cell edge i..i+1 to neighbour edge (i+3)..(i+4); for
						// i = 1 that links cell corners 1 and 2 with neighbour corners 5 and 4.
						indices.Add(cellIndex + i);
						indices.Add(cellIndex + 1 + i);
						indices.Add(neighbIndex + (4 + i) % 6);
						indices.Add(neighbIndex + (3 + i) % 6);
						indices.Add(neighbIndex + (4 + i) % 6);
						indices.Add(cellIndex + 1 + i);
						// When the previous slot was also bridged, a corner triangle fills the gap
						// between the two neighbours; a missing or unlinked neighbour resets
						// prevNeighb, so no triangle spans it.
						if (prevNeighb != -1) {
							indices.Add(cellIndex + i);
							indices.Add(neighbIndex + (4 + i) % 6);
							indices.Add(prevNeighb + (2 + i) % 6);
						}
						prevNeighb = neighbIndex;
					} else {
						prevNeighb = -1;
					}
				}
			}
			foreach (ClientGridCell cell in m_cells) {
				int prevNeighb = -1;
				// Non-linked neighbours keep the wet colour's own alpha, letting the skirt fade,
				// while linked ones are forced opaque.
				for (int i = 0; i < 6; i++) {
					ClientGridCell neighb = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
					if (neighb != null) {
						if (!HasLink(neighb)) {
							if (!dictCellToIndex.ContainsKey(neighb)) {
								dictCellToIndex[neighb] = vertices.Count;
								CreateMeshAddVertexHex(vertices, data0, colors, neighb, ClientRealm.WaterSettingsQuality.WetColor);
							}
						} else {
							if (!dictCellToIndex.ContainsKey(neighb)) {
								dictCellToIndex[neighb] = vertices.Count;
								Color col = ClientRealm.WaterSettingsQuality.WetColor;
								col.a = 1;
								CreateMeshAddVertexHex(vertices, data0, colors, neighb, col);
							}
						}
						// Seeding prevNeighb with slot 5 lets slot 0 close the corner triangle
						// that wraps around the hexagon.
						if (i == 5) {
							prevNeighb = dictCellToIndex[neighb];
						}
					}
				}
				for (int i = 0; i < 6; i++) {
					ClientGridCell neighb = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
					if (neighb == null || !dictCellToIndex.ContainsKey(neighb)) {
						prevNeighb = -1;
						continue;
					}
					int neighbIndex = dictCellToIndex[neighb];
					int cellIndex = dictCellToIndex[cell];
					
					// Only non-linked neighbours get a skirt; linked ones just record their index
					// so the next slot can form its corner triangle against them.
					if (!HasLink(neighb)) {
						indices.Add(cellIndex + i);
						indices.Add(cellIndex + (1 + i) % 6);
						indices.Add(neighbIndex + (i + 4) % 6);
						indices.Add(neighbIndex + (i + 3) % 6);
						indices.Add(neighbIndex + (i + 4) % 6);
						indices.Add(cellIndex + (1 + i) % 6);
						if (prevNeighb != -1) {
							indices.Add(cellIndex + i);
							indices.Add(neighbIndex + (4 + i) % 6);
							indices.Add(prevNeighb + (2 + i) % 6);
						}
						prevNeighb = neighbIndex;
					} else {
						prevNeighb = dictCellToIndex[neighb];
					}
				}
			}
			// Vertices go in before triangles because Unity checks triangle indices against the
			// current vertex count.
			m_mesh.vertices = vertices.ToArray();
			m_mesh.uv = data0.ToArray();
			m_mesh.colors = colors.ToArray();
			m_mesh.triangles = indices.ToArray();


			// Each rebuild replaces every layer, and all layers share m_mesh.
			DestroyGrass();
			for (int i = GrassSlides - 1; i >= 0; i--) {
				Material mat = Object.Instantiate(ClientRealm.VegetationSettingsQuality.WheatFurMaterial);
				// Each layer gets its own material copy; its offset rises by 0.2 per layer, from 0
				// to 1.8.
				mat.SetFloat("_Speed", Easing.Function(Easing.Equation.QuadraticIn, i * 0.2f, 0, 1.0f, 1.0f) * 0.02f);

				// Layer colour steps by 0.1 from the down colour toward the up colour, reaching
				// 0.9 of the way at the top layer.
				Color colorGrass = Color.Lerp(ClientRealm.VegetationSettingsQuality.WheatFurColorDown, ClientRealm.VegetationSettingsQuality.WheatFurColorUp, i * 0.1f);
				float alpha = colorGrass.a;
				colorGrass = colorGrass * colorGrass * 4.5f; // close to 1 gamma brightening
				colorGrass.a = alpha;
				mat.SetColor("_Colour", colorGrass);

				mat.SetFloat("_Offset", i * 0.2f);
				// Queues 3010 to 3019 draw the layers from bottom to top.
				mat.renderQueue = 3010 + i;
				GameObject go = new GameObject("Grass " + m_x + ", " + m_y + ", " + m_level);
				MeshFilter filt = go.AddComponent<MeshFilter>();
				filt.mesh = m_mesh;
				go.transform.parent = parent;
				MeshRenderer mr = go.AddComponent<MeshRenderer> ();
				mr.material = mat;
				mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				m_goGrass[i] = go;
			}
		}

		/// <summary>
		/// Destroys each layer's material copy together with its GameObject; empty slots are
		/// skipped, so a second call does nothing.
		/// </summary>
		void DestroyGrass()
		{
			for (int i = 0; i < GrassSlides; i++) {
				if (m_goGrass[i]) {
					Material mat = m_goGrass[i].GetComponent<MeshRenderer>().material;
					Object.Destroy(mat);
					Object.Destroy(m_goGrass[i]);
					m_goGrass[i] = null;
				}
			}
		}

		void DestroyObject()
		{
			DestroyGrass();
			if (m_mesh)
				Object.Destroy(m_mesh);
		}
	}
}
