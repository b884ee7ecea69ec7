/*
 * Splits the hex grid into square sections of sectionSize cells and owns one WetlandSection per
 * section. Each section is parented to the group node of the matching realm renderer section.
 * Cells are sent to their section by integer division of their coordinates, and UpdateSection
 * rebuilds one section's meshes on demand.
 */
using UnityEngine;
using KingdomsRealm;
using KingdomsClient;

namespace KingdomsClient
{
    public class WetlandRendering
    {
        readonly RealmRendering m_realmRenderer;
        readonly WetlandSection[,] m_wetlandSections;
        readonly int m_sectionSize;

        public WetlandRendering(HexGrid hexgrid, TerrainMasterGrid terrainMasterGrid, int sectionSize, RealmRendering realmRenderer)
        {
            m_realmRenderer = realmRenderer;
            m_sectionSize = sectionSize;

            // Uses integer division: a width of 100 with sectionSize 32 gives 3 sections, covering
            // X 0 to 95.
            int sectionCountX = hexgrid.CellCountX / m_sectionSize;
            int sectionCountY = hexgrid.CellCountY / m_sectionSize;

            m_wetlandSections = new WetlandSection[sectionCountX, sectionCountY];

            for (int x = 0; x < sectionCountX; x++)
            {
                for (int y = 0; y < sectionCountY; y++)
                {
                    m_wetlandSections[x, y] = new WetlandSection(this, x, y, terrainMasterGrid, realmRenderer.GetSection(x, y).GroupNode);
                }
            }
        }

        public RealmRendering RealmRenderer
        {
            get { return m_realmRenderer; }
        }

        public void Destroy()
        {
            foreach (var section in m_wetlandSections)
            {
                section.Destroy();
            }
        }

        public void AddCell(ClientGridCell cell)
        {
            // A cell at (70, 10) with sectionSize 32 goes to section [2, 0].
            m_wetlandSections[cell.X / m_sectionSize, cell.Y / m_sectionSize].AddCell(cell);
        }

        public void RemoveCell(ClientGridCell cell)
        {
            m_wetlandSections[cell.X / m_sectionSize, cell.Y / m_sectionSize].RemoveCell(cell);
        }

        public void UpdateSection(int x, int y)
        {
            m_wetlandSections[x, y].Update();
        }
    }
}
