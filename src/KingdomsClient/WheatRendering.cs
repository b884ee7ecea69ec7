/*
 * Splits the hex grid into square sections of sectionSize cells and routes each wheat cell to the
 * WheatSection covering it. Each section is parented under the group node of the matching realm
 * rendering section.
 */
using KingdomsRealm;
using UnityEngine;
using Object = UnityEngine.Object;

namespace KingdomsClient
{
	public class WheatRendering
	{
		readonly int m_sectionSize;
		readonly WheatSection[,] m_wheatSections;
	
		public WheatRendering(HexGrid hexgrid, TerrainMasterGrid terrainMasterGrid, int sectionSize, RealmRendering realmRendering)
		{
			m_sectionSize = sectionSize;
			// Integer division: a 64 by 32 grid with sectionSize 16 gives a 4 by 2 array.
			int sectionCount = hexgrid.CellCountX / m_sectionSize;
			int sectionCountY = hexgrid.CellCountY / m_sectionSize;
			m_wheatSections = new WheatSection[sectionCount,sectionCountY];
			for (int x = 0; x < sectionCount; x++) {
				for (int y = 0; y < sectionCountY; y++) {
					m_wheatSections[x, y] = new WheatSection(x, y, terrainMasterGrid, realmRendering.GetSection(x, y).GroupNode);
				}
			}
		}

		public void Destroy()
		{
			foreach (WheatSection wheatSection in m_wheatSections) {
				wheatSection.Destroy();
			}
		}

		public void AddCell(ClientGridCell cell)
		{
			// With sectionSize 16, cell (37, 5) lands in section [2, 0].
			m_wheatSections[cell.X / m_sectionSize, cell.Y / m_sectionSize].AddCell(cell);
		}

		public void RemoveCell(ClientGridCell cell)
		{
			m_wheatSections[cell.X / m_sectionSize, cell.Y / m_sectionSize].RemoveCell(cell);
		}

		public void UpdateSection(int x, int y, bool forceUpdate)
		{
			m_wheatSections[x, y].Update(forceUpdate);
		}
	}
}
