/*
 * Groups water cells into one connected pool and tracks the pool's level, surface height and
 * whether it touches the sea. A cell joins only beside an existing member, across no town wall
 * unless it is sea, and within WaterToleranceBetweenPlanes levels of that member; pools can also
 * be merged. Changes mark the pool dirty, and AlignWaterLevel then recomputes the maxima and
 * writes Level into every member cell's GlobalWaterLevelAlign.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class WaterPool
	{
		private bool m_dirty;
		private readonly HashSet<ClientGridCell> m_cells = new HashSet<ClientGridCell>();

		public WaterPool(ClientGridCell cell)
		{
			Level = cell.GlobalWaterLevel;
			Height = cell.WaterHeight;
			IsSea = cell.IsSea;

			m_cells.Add(cell);
			m_dirty = true;
		}

		public int Level { get; private set; }
		public float Height { get; private set; }
		public bool IsSea { get; private set; }

		public HashSet<ClientGridCell> Cells
		{
			get { return m_cells; }
		}

		/// <summary>
		/// Returns false with no change when no neighbour qualifies. Example: with tolerance 1, a
		/// cell at level 5 beside a member at level 4 joins, and Level becomes at least 5.
		/// </summary>
		public bool AddCell(ClientGridCell cell)
		{
			foreach (ClientGridCell neighbour in cell.NeighboursIncludingHardLocked)
			{
				if (m_cells.Contains(neighbour))
				{
					if (cell.IsSea || cell.HasTownWall(neighbour) == false)
					{
						int delta = Mathf.Abs(neighbour.GlobalWaterLevel - cell.GlobalWaterLevel);
						if (delta <= ClientRealm.WaterSettings.WaterToleranceBetweenPlanes)
						{
							IsSea |= cell.IsSea;
							Level = Mathf.Max(Level, cell.GlobalWaterLevel);
							Height = Mathf.Max(Height, cell.WaterHeight);
							m_cells.Add(cell);
							m_dirty = true;
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Moves every cell of pool into this one and leaves pool empty.
		/// </summary>
		public void AddPool(WaterPool pool)
		{
			Level = Mathf.Max(Level, pool.Level);
			foreach (ClientGridCell cell in pool.m_cells)
			{
				IsSea |= cell.IsSea;
				m_cells.Add(cell);
			}
			pool.m_cells.Clear();
			m_dirty = true;
		}

		public void RemoveCell(ClientGridCell cell)
		{
			m_cells.Remove(cell);
			m_dirty = true;
		}

		public bool Contains(ClientGridCell cell)
		{
			return m_cells.Contains(cell);
		}

		public void AlignWaterLevel()
		{
			if (m_dirty)
			{
				ReAlignWaterLevel();

				m_dirty = false;

				List<ClientGridCell> cells = new List<ClientGridCell>();
				foreach (ClientGridCell cell in m_cells)
				{
					cells.Add(cell);
				}

				foreach (ClientGridCell cell in cells)
				{
					cell.GlobalWaterLevelAlign = Level;
				}
			}
		}

		/// <summary>
		/// Rebuilds Level, Height and IsSea from scratch as maxima over the cells; an empty pool
		/// ends at 0, 0 and false.
		/// </summary>
		public void ReAlignWaterLevel()
		{
			int levelBackup = Level;
			float heightBackup = Height;
			bool seaBackup = IsSea;
			Level = 0;
			Height = 0;
			IsSea = false;
			foreach (ClientGridCell cell in m_cells)
			{
				Level = Mathf.Max(Level, cell.GlobalWaterLevel);
				Height = Mathf.Max(Height, cell.WaterHeight);
				IsSea |= cell.IsSea;
			}
			if (Level != levelBackup || IsSea != seaBackup || (Mathf.Abs(heightBackup - Height) < 0.1f))
			{
				m_dirty = true;
			}
		}
	}
}
