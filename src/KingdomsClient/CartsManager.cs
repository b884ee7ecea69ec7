/*
 * Spawns road carts and routes them between towns and castles. Registered castles take turns, one
 * every 10 seconds; for each, Create searches nearby road cells attached to a settlement and
 * builds a cart along a path to a town or castle. Paths come from a depth-first search over road
 * cells with mutual explicit connections, avoiding cells on other carts' paths. When a cart stops,
 * Update tries to route it onward from its current cell; otherwise it destroys the cart.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class CartsManager
	{
		private const float m_timeCreate = 10f;

		/// <summary>
		/// Round-robin index into m_castles, wrapped by the current count; castles are only ever
		/// added, so it stays in range.
		/// </summary>
		private int m_indexCastleCreate;
		private float m_time;

		private List<Cart> m_carts = new List<Cart>();
		private List<ClientStructure> m_castles = new List<ClientStructure>();

		public CartsManager()
		{
		}

		public void CastleAdd(ClientStructure structure)
		{
			if (!m_castles.Contains(structure))
			{
				m_castles.Add(structure);
				// Reshuffled on every addition, so the spawn order changes as castles arrive.
				m_castles.Shuffle(new System.Random(UnityEngine.Random.Range(0, 1000)));
			}
		}

		public void Destroy()
		{
			foreach (var cart in m_carts)
			{
				cart.Destroy();
			}
			m_carts.Clear();
		}
		
		public float GetOffset(ClientGridCell cell, Vector3 pos)
		{
			// The first cart that claims the cell supplies the offset; if none does, the result is
			// 0.
			foreach (var cart in m_carts)
			{
				float offset;
				if (cart.GetOffset(cell, pos, out offset))
				{
					return offset;
				}
			}
			return 0;
		}

		public void Update()
		{
			if (m_castles.Count > 0)
			{
				m_time += Time.deltaTime;
				if (m_time > m_timeCreate)
				{
					m_time = 0;

					Create(m_castles[m_indexCastleCreate]);
					m_indexCastleCreate = (m_indexCastleCreate + 1) % m_castles.Count;
				}
			}

			var destroyCarts = new List<Cart>();
			foreach (var cart in m_carts)
			{
				if (cart.Update() == false)
				{
					List<ClientGridCell> path;
					// Only carts still on a road are rerouted, starting from their current cell
					// and avoiding the paths of the other carts, but not their own.
					if (cart.IsOnPath() && PathToCastle(cart.ActualCell, GetTakenCells(cart), new List<ClientGridCell>(), out path))
					{
						cart.SetPath(path);
					}
					else
					{
						m_castles.Shuffle(new System.Random(UnityEngine.Random.Range(0, 1000)));
						destroyCarts.Add(cart);
					}
				}
			}
			// Removal happens after the loop because m_carts cannot change while it is being
			// enumerated.
			foreach (var cart in destroyCarts)
			{
				cart.Destroy();
				m_carts.Remove(cart);
			}
		}

		/// <summary>
		/// Depth-first search that returns the path so far plus a continuation to a town or castle.
		/// The start cell, which has an empty inPath, can never finish directly, so every path
		/// includes at least one road step. checkedCells is shared by the whole search, so a cell
		/// explored from one branch is skipped by later ones.
		/// </summary>
		private bool PathToCastle(ClientGridCell cell, HashSet<ClientGridCell> invalidCells, List<ClientGridCell> inPath, out List<ClientGridCell> outPath, ref HashSet<ClientGridCell> checkedCells)
		{
			outPath = new List<ClientGridCell>();
			outPath.AddRange(inPath);
			outPath.Add(cell);

			if (inPath.Count > 0)
			{
				foreach (ClientGridCell neighbour in cell.Neighbours)
                {
                    if (!invalidCells.Contains(neighbour))
                    {
                        // Bit for the neighbour's direction in the road's explicit connection
                        // mask; a settlement ends the path only if the road is explicitly joined
                        // to it.
                        var maskDirection = (byte)(1 << cell.DirectionTo(neighbour, false));
                        if (neighbour.IsCastle || neighbour.IsTown)
                        {
                            if ((cell.Structure.Path.ExplicitConnectionMask & maskDirection) != 0)
                            {
                                outPath.Add(neighbour);
                                return true;
                            }
                        }
                    }
                }
			}
			
			var paths = new List<List<ClientGridCell>>();
			foreach (ClientGridCell neighbour in cell.Neighbours)
            {
                if (!inPath.Contains(neighbour) && !invalidCells.Contains(neighbour) && !checkedCells.Contains(neighbour))
                {
                    if (neighbour.IsPathType)
                    {
                        // A road is followed only when both cells connect to each other.
                        if (cell.HasExplicitConnection(neighbour) && neighbour.HasExplicitConnection(cell))
                        {
                            checkedCells.Add(neighbour);

                            List<ClientGridCell> pathChild;
                            if (PathToCastle(neighbour, invalidCells, outPath, out pathChild, ref checkedCells))
                            {
                                paths.Add(pathChild);
                            }
                        }
                    }
                }
			}
			if (paths.Count > 0)
			{
				// Among the successful branches, the shortest wins, and on a tie the earliest one
				// wins.
				outPath = paths[0];
				foreach (var path in paths)
				{
					if (path.Count < outPath.Count)
					{
						outPath = path;
					}
				}
				return true;
			}
			return false;
		}

		private bool PathToCastle(ClientGridCell cell, HashSet<ClientGridCell> invalidCells, List<ClientGridCell> inPath, out List<ClientGridCell> outPath)
		{
			var checkedCells = new HashSet<ClientGridCell>();
			return PathToCastle(cell, invalidCells, inPath, out outPath, ref checkedCells);
		}

		/// <summary>
		/// Collects road cells that are joined to a town or castle within range steps of cell.
		/// Expansion continues only out of non-road cells, so a road cell is recorded but not
		/// crossed; the set absorbs duplicates.
		/// </summary>
		private void GetCellsRange(ClientGridCell cell, int range, ref HashSet<ClientGridCell> cells)
		{
			if (cell.IsPathType && GetPrevCell(cell) != null)
			{
				cells.Add(cell);
			}
			if (range > 0)
			{
                foreach (var neighbour in cell.NeighboursIncludingHardLocked)
                {
                    if (!cell.IsPathType)
                    {
                        GetCellsRange((ClientGridCell)(object)neighbour, range - 1, ref cells);
                    }
                }
			}
		}

		/// <summary>
		/// Returns the first neighbouring town or castle that this road cell's mask explicitly
		/// connects to, or null if there is none. It reads cell.Structure.Path, so callers pass
		/// road cells.
		/// </summary>
		private ClientGridCell GetPrevCell(ClientGridCell cell)
		{
            foreach (ClientGridCell neighbour in cell.Neighbours)
            {
                if (neighbour.IsTown || neighbour.IsCastle)
                {
                    var maskDirection = (byte)(1 << cell.DirectionTo(neighbour, false));
                    if ((cell.Structure.Path.ExplicitConnectionMask & maskDirection) != 0)
                    {
                        return neighbour;
                    }
                }
            }
			return null;
		}
		
		/// <summary>
		/// Union of the paths of every cart except exlcudeCart, used as cells a new path may not
		/// enter.
		/// </summary>
		private HashSet<ClientGridCell> GetTakenCells(Cart exlcudeCart = null)
		{
			var takenCells = new HashSet<ClientGridCell>();
			foreach (var cart in m_carts)
			{
				if (cart != exlcudeCart)
				{
					foreach (var cell in cart.Path)
					{
						takenCells.Add(cell);
					}
				}
			}
			return takenCells;
		}

		private List<List<ClientGridCell>> PathsToCastle(ClientGridCell cell)
		{
			var paths = new List<List<ClientGridCell>>();
			// Each later search also excludes the previous path's non-road ends, such as the
			// settlement it reached, so the paths end at different towns or castles; the loop
			// stops at the first failure.
			var takenCells = GetTakenCells();
			while (true)
			{
				List<ClientGridCell> path;
				if (PathToCastle(cell, takenCells, new List<ClientGridCell>(), out path))
				{
					paths.Add(path);
					if (!path[0].IsPathType)
					{
						takenCells.Add(path[0]);
					}
					if (!path.Last().IsPathType)
					{
						takenCells.Add(path.Last());
					}
				}
				else break;
			}
			return paths;
		}

		private List<ClientGridCell> PathRandomToCastle(ClientGridCell cell)
		{
			var paths = PathsToCastle(cell);
			if (paths.Count > 0)
			{
				var path = paths[UnityEngine.Random.Range(0, paths.Count)];
				// The settlement the start road is attached to goes in front, so the cart begins
				// at a town or castle.
				var prevCell = GetPrevCell(cell);
				if (prevCell != null)
				{
					path.Insert(0, prevCell);
				}
				return path;
			}
			return null;
		}

		private void Create(ClientStructure structure)
		{
            int range = structure.GridCell.CityRange;
            if (range > 0)
            {
                var cells = new HashSet<ClientGridCell>();
                // Candidates are road cells near the structure that are attached to a settlement.
                // They are tried in shuffled order, and the first that yields a path gets a cart,
                // so each call makes at most one cart.
                GetCellsRange(structure.ClientGridCell, range, ref cells);

                var shuffleCells = new List<ClientGridCell>();
                foreach (var cell in cells)
                {
                    shuffleCells.Add(cell);
                }
                shuffleCells.Shuffle(new System.Random(UnityEngine.Random.Range(0, 1000)));

                foreach (var cell in shuffleCells)
                {
                    if (cell.IsPathType)
                    {
                        var path = PathRandomToCastle(cell);
                        if (path != null)
                        {
                            m_carts.Add(new Cart(path));
                            break;
                        }
                    }
                }
            }
		}
	}
}
