/*
 * Base state for a realm's hunting prey: the prey kind, the cell it occupies, whether it has been
 * discovered, a material count, and a per-cell count of tracking attempts. It can be built empty
 * with PreyType None, at a given cell, or from saved text. Spawn queries scan the whole hex grid
 * and read limits and chances from the hunting system setup in RealmState.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
	public abstract class SharedHuntingPrey : SystemManager, ISpawnManager
	{
		protected int[] m_buildingTierSearchDistances;

		protected SharedHuntingPrey(RealmState realmState) : base(realmState)
		{
			PreyType = HuntingPreyType.None;
		}

		/// <summary>
		/// Reads the prey type name, the discovered flag and the material count. It then reads a
		/// count followed by that many x y attempts triples, and finally the location x y, where a
		/// negative x means no cell.
		/// </summary>
		protected SharedHuntingPrey(TextReader reader, RealmState realmState) : base(realmState)
		{
			PreyType = (HuntingPreyType)Enum.Parse(typeof(HuntingPreyType), ParsingHelpers.ReadWord(reader));
			IsDiscovered = bool.Parse(ParsingHelpers.ReadWord(reader));
			MaterialCount = int.Parse(ParsingHelpers.ReadWord(reader));
			
			var count = int.Parse(ParsingHelpers.ReadWord(reader));
			for (var i = 0; i < count; i++)
			{
				var x = int.Parse(ParsingHelpers.ReadWord(reader));
				var y = int.Parse(ParsingHelpers.ReadWord(reader));
				var timesAttempted = int.Parse(ParsingHelpers.ReadWord(reader));

				// The dictionary is created by a field initializer, so it exists before this body
				// runs. A cell listed twice makes Add throw.
				m_trackingAttempts.Add(realmState.HexGrid.GetCell(x, y), timesAttempted);
			}

			var locationX = int.Parse(ParsingHelpers.ReadWord(reader));
			var locationY = int.Parse(ParsingHelpers.ReadWord(reader));

			GridCell = (locationX >= 0) ? RealmState.HexGrid.GetCell(locationX, locationY) : null;
		}

		protected SharedHuntingPrey(HuntingPreyType preyType, GridCell cell, RealmState realmState) : base(realmState)
		{
			GridCell = cell;
			PreyType = preyType;
		}

		public bool IsDiscovered { get; set; }

		public HuntingPreyType PreyType { get; private set; }

		public GridCell GridCell { get; protected set; }

		public int MaterialCount { get; protected set; }

		public float SpawnSecondsRemaining { get; set; }

		public int CurrentSpawnLimit => RealmState.GetSystemManagerSetup(SystemManagerType.Hunting).SpawnLimit;

		public abstract int HuntingSeconds { get; }

		public abstract int MaxHuntingValue { get; }

		public abstract int MinHuntingValue { get; }

		public HashSet<GridCell> GetSpawnLocations()
		{
			var spawnLocations = new HashSet<GridCell>();

			var cells = RealmState.HexGrid.Cells;
			// Checks every cell of the grid on each call, with the first array dimension as x and
			// the second as y.
			int x, xMax = cells.GetLength(0);
			int y, yMax = cells.GetLength(1);
			for (x = 0; x < xMax; x++)
			{
				for (y = 0; y < yMax; y++)
				{
					GridCell cell = cells[x, y];
					if (cell.CanSupportHuntingPrey)
					{
						spawnLocations.Add(cell);
					}
				}
			}

			return spawnLocations;
		}

		public HashSet<GridCell> GetActiveLocations()
		{
			var activeLocations = new HashSet<GridCell>();
			// Holds at most one cell; prey of type None yields an empty set.
			if (PreyType != HuntingPreyType.None)
			{
				activeLocations.Add(GridCell);
			}

			return activeLocations;
		}

		public Dictionary<GridCellType, float> SpawnChances(RelativeLevel relativeLevel = RelativeLevel.None)
		{
			var chances = new Dictionary<GridCellType, float>();

			// Only the three hunting cell types get entries, each value taken from the hunting
			// setup.
			chances.Add(GridCellType.HuntingBears, RealmState.GetSystemManagerSetup(SystemManagerType.Hunting).SpawnChance(GridCellType.HuntingBears));
			chances.Add(GridCellType.HuntingBoars, RealmState.GetSystemManagerSetup(SystemManagerType.Hunting).SpawnChance(GridCellType.HuntingBoars));
			chances.Add(GridCellType.HuntingWolves, RealmState.GetSystemManagerSetup(SystemManagerType.Hunting).SpawnChance(GridCellType.HuntingWolves));

			return chances;
		}

		protected readonly Dictionary<GridCell, int> m_trackingAttempts = new Dictionary<GridCell, int>();

		public bool HasTrackedCell(GridCell cell) => m_trackingAttempts.ContainsKey(cell);

		/// <summary>
		/// Indexes the per-tier distance table by building tier, clamped to its last entry.
		/// Example: distances {2, 3, 5} and tier 4 give index 2 and a radius of 5. The array must
		/// be assigned before this is called.
		/// </summary>
		public int BuildingsTrackingRadius(GridCell building) =>
			m_buildingTierSearchDistances[Math.Min(m_buildingTierSearchDistances.Length - 1, building.Tier)];
	}
}
