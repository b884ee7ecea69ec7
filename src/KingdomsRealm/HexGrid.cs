/*
 * Abstract grid whose constructor allocates every cell through the subclass's CreateGridCell,
 * registers each cell in its RegionGrid region, links neighbours and refreshes locks. The override
 * therefore runs before the subclass's own constructor body. The grid also stores town walls
 * between cell pairs as packed 32-bit keys in a list, and per-cell manual lock overrides that can
 * be read from text.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace KingdomsRealm
{
	public abstract class HexGrid
	{
		const int NormalModeMaxCellLevel = 4;
		const int EditModeMaxCellLevel = 5;

		public RealmState RealmState;

		public readonly RegionGrid RegionGrid;

		public GridCell[,] Cells { get { return m_cells; } }
		public int CellCountX { get; private set; }
		public int CellCountY { get; private set; }
		public static int MaxCellLevel { get { return NormalModeMaxCellLevel; } }

		protected readonly GridCell[,] m_cells;
		protected abstract GridCell CreateGridCell(int x, int y, HexGrid grid);

		protected readonly List<uint> TownWallKeys = new List<uint>();
		protected readonly Dictionary<GridCell, GridCellLockingType> ManualCellLocks = new Dictionary<GridCell, GridCellLockingType>();

		protected HexGrid(int cellCountX, int cellCountY, RegionGrid regionGrid)
		{
			RegionGrid = regionGrid;

			CellCountX = cellCountX;
			CellCountY = cellCountY;

			m_cells = new GridCell[cellCountX, cellCountY];

			CreateCells();
		}

		/// <summary>
		/// The high 16 bits give x and the low 16 bits give y, so 0x00030005 reads cell (3, 5);
		/// out-of-range coordinates yield null.
		/// </summary>
		public GridCell GetCell(uint key) { return GetCell((int)(key >> 16), (int)key & 0xffff); }

		public GridCell GetCell(int cellIndexX, int cellIndexY)
		{
			int x = cellIndexX;
			int y = cellIndexY;

			if (IsValidCell(x, y))
				return m_cells[x, y];
			else
				return null;
		}

		public int GetCellTypeCount(GridCellType cellType)
		{
			int count = 0;

			GridCell[,] cells = Cells;
			int lengthX = cells.GetLength(0), lengthY = cells.GetLength(1);
			for (int i = 0; i < lengthX; ++i)
			{
				for (int j = 0; j < lengthY; ++j)
				{
					GridCell cell = cells[i, j];
					if (cell.CellType == cellType)
						++count;
				}
			}

			return count;
		}

		/// <summary>
		/// The cell recomputes its lock right away, so a new override takes effect without a full
		/// UpdateCellLocks.
		/// </summary>
		public void SetManualCellLock(GridCell cell, GridCellLockingType lockType)
		{
			if (!ManualCellLocks.ContainsKey(cell)) ManualCellLocks.Add(cell, lockType);
			else ManualCellLocks[cell] = lockType;

			cell.UpdateLock();
		}

		public GridCellLockingType ManualLockType(GridCell cell)
		{
			return ManualCellLocks.ContainsKey(cell) ? ManualCellLocks[cell] : GridCellLockingType.None;
		}

		// most significant bits first
		public static uint GetCellsKey(GridCell cell0, GridCell cell1)
		{
			// The larger ShortKey goes in the high half, so both argument orders give the same
			// key: ShortKeys 0x0102 and 0x0304 give 0x03040102 either way. ShortKeys above 0xffff
			// would overlap.
			uint key0 = cell0.ShortKey;
			uint key1 = cell1.ShortKey;

			if (key0 > key1)
				return key0 << 16 | key1;

			return key1 << 16 | key0;
		}

		public bool HasTownWall(GridCell cell0, GridCell cell1)
		{
			if (null == cell0 || null == cell1)
				return false;

			uint key = GetCellsKey(cell0, cell1);
			return TownWallKeys.Contains(key);
		}

		public void AddTownWall(GridCell cell0, GridCell cell1)
		{
			if (null == cell0 || null == cell1)
				return;

			uint key = GetCellsKey(cell0, cell1);
			if (!TownWallKeys.Contains(key))
				TownWallKeys.Add(key);
		}

		public void RemoveTownWall(GridCell cell0, GridCell cell1)
		{
			if (null == cell0 || null == cell1)
				return;

			uint key = GetCellsKey(cell0, cell1);
			TownWallKeys.Remove(key);
		}

		public void UpdateCellLocks()
		{
			foreach (GridCell cell in Cells)
				cell.UpdateLock();
		}

		public List<GridCell> GetAllCellsOfType(GridCellType cellType)
		{
			List<GridCell> result = new List<GridCell>();

			foreach (GridCell cell in Cells)
			{
				if (cell.CellType == cellType)
					result.Add(cell);
			}

			return result;
		}

		protected void DeserializeManualCellLocks(TextReader reader)
		{
			List<string> strings = new List<string>();
			// Words up to the closing "}" (at most 10000) are collected first, then read as x y
			// pairs, each optionally followed by a lock type name; without a name the lock is
			// HardLocked. For "3 4 None 5 6 }", cell (3,4) gets None and (5,6) gets HardLocked.
			for (int i = 0; i < 10000; ++i)
			{
				string word = ParsingHelpers.ReadWord(reader);
				if (word == "}")
					break;
				strings.Add(word);
			}

			int index = 0;
			while (index < strings.Count)
			{
				int x = int.Parse(strings[index++]);
				int y = int.Parse(strings[index++]);
				GridCell cell = GetCell(x, y);

				GridCellLockingType lockType = GridCellLockingType.HardLocked;
				int mob;
				// A word that parses as an integer is taken as the next x, not as a lock type.
				if (index < strings.Count && !int.TryParse(strings[index], out mob))
				{
					try
					{
						lockType = (GridCellLockingType)Enum.Parse(typeof(GridCellLockingType), strings[index++]);
					}
					catch (System.Exception)
					{
						// The failed read already advanced index, so stepping back makes the
						// unrecognized word the next one read.
						--index;
					}
				}

				SetManualCellLock(cell, lockType);
			}
		}

		protected void GetCellPairFromKey(uint index, out GridCell cell0, out GridCell cell1)
		{
			// Reads four 8-bit fields, x0, y0, x1 and y1, from low to high bits, unlike the 16-bit
			// halves of GetCellsKey. 0x04030201 gives cells (1,2) and (3,4).
			ushort cellIndex0X = (ushort)(index & 0x00ff);
			ushort cellIndex0Y = (ushort)((index >> 8) & 0x00ff);
			ushort cellIndex1X = (ushort)((index >> 16) & 0x00ff);
			ushort cellIndex1Y = (ushort)(index >> 24);

			cell0 = GetCell(cellIndex0X, cellIndex0Y);
			cell1 = GetCell(cellIndex1X, cellIndex1Y);
		}

		// private
		private void CreateCells()
		{
			for (int y = 0; y < CellCountY; ++y)
			{
				for (int x = 0; x < CellCountX; ++x)
				{
					m_cells[x, y] = CreateGridCell(x, y, this);
					Region region = RegionGrid.GetRegionFromCellCoordinates(x, y);
					region.AddGridCell(m_cells[x, y]);
				}
			}

			// Neighbours are linked only after every slot is filled, and locks are updated only
			// after neighbours are set.
			foreach (GridCell cell in m_cells)
			{
				cell.SetNeighboursIncludingHardLocked();
				cell.SetNeighbours();
			}

			UpdateCellLocks();
		}

		private bool IsValidCell(int cellIndexX, int cellIndexY)
		{
			return cellIndexX >= 0 && cellIndexY >= 0 && cellIndexX < CellCountX && cellIndexY < CellCountY;
		}
	}
}
