/*
 * Holds the wheat cells of one section and rebuilds their meshes when needed. AddCell and
 * RemoveCell only record cells; Update regroups them by level into fresh WheatMesh objects, one
 * per level, and builds each under the section's parent transform.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;
using Object = UnityEngine.Object;

namespace KingdomsClient
{
	public class WheatSection
	{
		/// <summary>
		/// Sum of DecayNormal over all cells at the last rebuild; it starts at 0.
		/// </summary>
		float m_lastDecay;
		readonly TerrainMasterGrid m_terrainMasterGrid;
		readonly int m_x, m_y;
		readonly Transform m_parent;
		readonly Dictionary<int, WheatMesh> m_mapHeighWheatMeshes = new Dictionary<int, WheatMesh>();
		readonly HashSet<ClientGridCell> m_wheatCells = new HashSet<ClientGridCell>();

		public WheatSection(int x, int y, TerrainMasterGrid terrainMasterGrid, Transform parent)
		{
			m_x = x;
			m_y = y;
			m_terrainMasterGrid = terrainMasterGrid;
			m_parent = parent;
		}

		void DestroyMesh()
		{
			foreach (KeyValuePair<int, WheatMesh> keyValuePair in m_mapHeighWheatMeshes) {
				keyValuePair.Value.Destroy();
			}
			m_mapHeighWheatMeshes.Clear();
		}

		public void Destroy()
		{
			DestroyMesh();
		}

		public void AddCell(ClientGridCell cell)
		{
			m_wheatCells.Add(cell);
		}

		public void RemoveCell(ClientGridCell cell)
		{
			m_wheatCells.Remove(cell);
		}
		
		public void Update(bool forceUpdate)
		{
			float decay = 0;
			foreach (ClientGridCell cell in m_wheatCells) {
				decay += cell.DecayNormal;
			}
			// Without forceUpdate, a rebuild needs the summed decay to move by more than 0.01, so
			// 0.500 to 0.505 is skipped and added or removed cells may not show until forced.
			if (forceUpdate || Mathf.Abs(m_lastDecay - decay) > 0.01f) {
				m_lastDecay = decay;
				// Every mesh is destroyed and rebuilt, so a level with no cells left loses its
				// mesh.
				DestroyMesh();
				foreach (ClientGridCell cell in m_wheatCells) {
					if (!m_mapHeighWheatMeshes.ContainsKey(cell.Level)) {
						m_mapHeighWheatMeshes[cell.Level] = new WheatMesh(m_x, m_y, m_terrainMasterGrid, cell.Level);
					}
					WheatMesh wheatMesh = m_mapHeighWheatMeshes[cell.Level];
					wheatMesh.AddCell(cell);
				}
				foreach (KeyValuePair<int, WheatMesh> keyValuePair in m_mapHeighWheatMeshes) {
					keyValuePair.Value.Update(m_parent);
				}
			}
		}
	}
}
