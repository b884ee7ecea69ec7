/*
 * Keeps a cell's neighbours in two places: an array indexed by direction, and a set that backs
 * enumeration, Count and Contains. A cell stored under two indices therefore counts once, and
 * reassigning an index leaves the earlier cell in the set.
 */
using System.Collections;
using System.Collections.Generic;

namespace KingdomsRealm
{
	public class GridCellNeighbours : IEnumerable<GridCell>
	{
		readonly GridCell[] m_cellsArray = new GridCell[6];
		readonly HashSet<GridCell> m_cellsSet = new HashSet<GridCell>();

		IEnumerator IEnumerable.GetEnumerator() { return (IEnumerator)m_cellsSet.GetEnumerator(); }
		public IEnumerator<GridCell> GetEnumerator() { return (IEnumerator<GridCell>)m_cellsSet.GetEnumerator(); }

		public HashSet<GridCell> HashSet { get { return m_cellsSet; } }

		public GridCell this[int index]
		{
			get { return m_cellsArray[index]; }
			set { m_cellsArray[index] = value; m_cellsSet.Add(value); }
		}

		public int Count { get { return m_cellsSet.Count; } }

		public bool Contains(GridCell cell) { return cell != null && m_cellsSet.Contains(cell); }

		/// <summary>
		/// Returns the first finished, unruined, constructable cell of the type in set order, which
		/// is unspecified when several match; null if none.
		/// </summary>
		public GridCell FindConstructed(GridCellType cellType)
		{
			foreach (GridCell cell in m_cellsSet)
			{
				if (cell != null && cell.IsConstructable && cell.CellType == cellType && !cell.IsBeingConstructed && !cell.IsRuined)
				{
					return cell;
				}
			}
			return null;
		}
	}
}
