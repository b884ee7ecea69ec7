/*
 * Derives a cell's neighbour bonus from its building category, taken from either the requested
 * type or the cell's own flags. The categories are harbours, town vendors, town residences, then
 * military town buildings other than workshops, split into churches and the rest.
 * AdjacentContributorTypes, PotentialBonuses and Calculate share this dispatch order, so the first
 * matching category wins. The first lists the contributing building types next to the cell, the
 * second gives the bonus type with its whole value table, and Calculate gives the stage reached,
 * its value and the neighbour cells that earned it.
 */
using System;
using System.Collections.Generic;

using KingdomsRealm;


public static class NeighboursBonus
{
	/// <summary>
	/// Shared value tables, indexed by the stage reached (0–2). PotentialBonuses hands them out
	/// directly, so callers must not write into them.
	/// </summary>
	static readonly int[] ChurchBonusValues            = new int[] { 2,  5, 10 };
	static readonly int[] MilitaryBuildingBonusValues  = new int[] { 1,  2,  5 };
	static readonly int[] TownResidenceBonusValues     = new int[] { 10, 25, 50 };
	static readonly int[] TownVendorBonusValues        = new int[] { 1,  2,  3 };
	static readonly int[] HarbourBonusValues           = new int[] { 10, 20, 30 };


	public static HashSet<GridCellType> AdjacentContributorTypes(GridCell cell, GridCellType cellType = GridCellType.None)
	{
		// Active means the asked type is the cell's current type. With the default None, that
		// holds only for a cell of type None, because this method, unlike the two-argument
		// Calculate, does not substitute the cell's type.
		bool active = cellType == cell.CellType;

		// Ruined or unfinished cells lose the bonus only for their current type; previewing
		// another type on them still proceeds.
		if (active && (cell.IsRuined || cell.IsBeingConstructed || cell.IsRuined))
			return null;

		if (cellType == GridCellType.Harbour || cell.IsHarbour)
			return PresentHarbourContributorTypes(cell);
		if (GridCellTypeInfo.IsTownVendor(cellType) || cell.IsTownVendor)
			return PresentTownVendorContributorTypes(cell);
		if (GridCellTypeInfo.IsTownResidence(cellType) || cell.IsTownResidence)
			return PresentTownResidenceContributorTypes(cell);
		// The church split happens inside the military branch, so a church reaches its own bonus
		// only through it. Workshops get nothing, whether previewed or current.
		if ((GridCellTypeInfo.IsMilitaryTownBuilding(cellType) && cellType != GridCellType.Workshop) || (cell.IsMilitaryTownBuilding && !cell.IsWorkshop))
		{
			if (cellType == GridCellType.Church || cell.IsChurch)
				return PresentChurchContributorTypes(cell);
			else
				return PresentMilitaryBuildingContributorTypes(cell);
		}

		// Returns null, not an empty set, for cells in no bonus category.
		return null;
	}

	/// <summary>
	/// Passes the cell's own type, so the active check applies.
	/// </summary>
	public static NeighboursBonusType PotentialBonuses(GridCell cell, out int[] values) { return PotentialBonuses(cell, cell.CellType, out values); }
	/// <summary>
	/// Reports the category's bonus type and full table regardless of neighbours, so the result is
	/// non-None even where Calculate gives None. values is null exactly when None is returned.
	/// </summary>
	public static NeighboursBonusType PotentialBonuses(GridCell cell, GridCellType changeType, out int[] values)
	{
		bool active = cell.CellType == changeType;

		if (active && (cell.IsRuined || cell.IsBeingConstructed || cell.IsRuined))
		{
			values = null;
			return NeighboursBonusType.None;
		}

		if (changeType == GridCellType.Harbour || cell.IsHarbour)
		{
			values = HarbourBonusValues;
			return NeighboursBonusType.FishingBonus;
		}
		if (GridCellTypeInfo.IsTownVendor(changeType) || cell.IsTownVendor)
		{
			values = TownVendorBonusValues;
			return NeighboursBonusType.MilitaryWorkerBonus;
		}
		if (GridCellTypeInfo.IsTownResidence(changeType) || cell.IsTownResidence)
		{
			values = TownResidenceBonusValues;
			return NeighboursBonusType.WorkerCreationBonus;
		}
		if ((changeType != GridCellType.Workshop && GridCellTypeInfo.IsMilitaryTownBuilding(changeType)) || (cell.IsMilitaryTownBuilding && !cell.IsWorkshop))
		{
			values = changeType == GridCellType.Church || cell.IsChurch ? ChurchBonusValues : MilitaryBuildingBonusValues;
			return changeType == GridCellType.Church || cell.IsChurch ? NeighboursBonusType.OrderCooldownBonus : NeighboursBonusType.UnitAttackBonus;
		}

		values = null;
		return NeighboursBonusType.None;
	}

	public static NeighboursBonusType Calculate(GridCell cell, GridCellType cellType = GridCellType.None)
	{
		// Only this overload substitutes the cell's type for None.
		if (cellType == GridCellType.None)
			cellType = cell.CellType;

		int value;
		HashSet<GridCell> contributingNeighbours;
		return Calculate(cell, cellType, out value, out contributingNeighbours);
	}

	public static NeighboursBonusType Calculate(GridCell cell, out int value)
	{
		HashSet<GridCell> contributingNeighbours;
		return Calculate(cell, cell.CellType, out value, out contributingNeighbours);
	}

	public static NeighboursBonusType Calculate(GridCell cell, GridCellType cellType, out int value, out HashSet<GridCell> contributingNeighbours)
	{
		// The outputs are set before the early return, so callers get a value of 0 and an empty
		// set there.
		value = 0;
		contributingNeighbours = new HashSet<GridCell>();

		bool active = cellType == cell.CellType;

		if (active && (cell.IsRuined || cell.IsBeingConstructed || cell.IsRuined))
			return NeighboursBonusType.None;

		if (cellType == GridCellType.Harbour || cell.IsHarbour)
			return CalculateHarbourBonus(cell, out value, out contributingNeighbours);
		if (GridCellTypeInfo.IsTownVendor(cellType) || cell.IsTownVendor)
			return CalculateTownVendorBonus(cell, out value, out contributingNeighbours);
		if (GridCellTypeInfo.IsTownResidence(cellType) || cell.IsTownResidence)
			return CalculateTownResidenceBonus(cell, out value, out contributingNeighbours);
		if ((GridCellTypeInfo.IsMilitaryTownBuilding(cellType) && cellType != GridCellType.Workshop) || (cell.IsMilitaryTownBuilding && !cell.IsWorkshop))
		{
			if (cellType == GridCellType.Church || cell.IsChurch)
				return CalculateChurchBonus(cell, out value, out contributingNeighbours);
			else
				return CalculateMilitaryBuildingBonus(cell, out value, out contributingNeighbours);
		}

		return NeighboursBonusType.None;
	}






	// Kingdom Buildings Neighbours Bonus.

	static HashSet<GridCellType> PresentHarbourContributorTypes(GridCell cell)
	{
		// Lists each present type on its own, although the bonus needs them as a chain, and names
		// only the best housing tier. A lone Tavern neighbour gives {Tavern}, while
		// CalculateHarbourBonus gives None.
		HashSet<GridCellType> result = new HashSet<GridCellType>();

		// Market.
		GridCell marketCell = cell.Neighbours.FindConstructed(GridCellType.Market);
		if (null != marketCell)
			result.Add(GridCellType.Market);
		// Best houses.
		GridCell slumsCell = cell.Neighbours.FindConstructed(GridCellType.Slums);
		GridCell housesCell = cell.Neighbours.FindConstructed(GridCellType.Houses);
		GridCell mansionsCell = cell.Neighbours.FindConstructed(GridCellType.Mansions);
		if (null != slumsCell || null != housesCell || null != mansionsCell)
			result.Add(mansionsCell != null ? GridCellType.Mansions : housesCell != null ? GridCellType.Houses : GridCellType.Slums);
		// Tavern.
		GridCell tavernCell = cell.Neighbours.FindConstructed(GridCellType.Tavern);
		if (null != tavernCell)
			result.Add(GridCellType.Tavern);

		return result;
	}

	static NeighboursBonusType CalculateHarbourBonus(GridCell cell, out int value, out HashSet<GridCell> contributingNeighbours)
	{
		// The stage starts at -1 and rises once per link of the chain Market, then any housing,
		// then Tavern; a later link counts only if all earlier ones hold. Market and Houses
		// without a Tavern give stage 1 and value 20. A Tavern without a Market gives -1, value 0
		// and None.
		int numberPresataceConditions = -1;

		contributingNeighbours = new HashSet<GridCell>();

		// Market.
		GridCell marketCell = cell.Neighbours.FindConstructed(GridCellType.Market);
		if (null != marketCell)
		{
			++numberPresataceConditions;
			contributingNeighbours.Add(marketCell);

			// Best houses.
			GridCell slumsCell = cell.Neighbours.FindConstructed(GridCellType.Slums);
			GridCell housesCell = cell.Neighbours.FindConstructed(GridCellType.Houses);
			GridCell mansionsCell = cell.Neighbours.FindConstructed(GridCellType.Mansions);
			if (null != slumsCell || null != housesCell || null != mansionsCell)
			{
				++numberPresataceConditions;
				// Only the best housing cell, Mansions before Houses before Slums, is recorded as
				// a contributor.
				contributingNeighbours.Add(mansionsCell ?? housesCell ?? slumsCell);

				// Tavern.
				GridCell tavernCell = cell.Neighbours.FindConstructed(GridCellType.Tavern);
				if (null != tavernCell)
				{
					++numberPresataceConditions;
					contributingNeighbours.Add(tavernCell);
				}
			}
		}

		value = numberPresataceConditions < 0 ? 0 : HarbourBonusValues[numberPresataceConditions];
		return numberPresataceConditions >= 0 ? NeighboursBonusType.FishingBonus : NeighboursBonusType.None;
	}



	// Military Buildings Neighbours Bonus.

	static HashSet<GridCellType> PresentChurchContributorTypes(GridCell cell)
	{
		HashSet<GridCellType> result = new HashSet<GridCellType>();

		foreach (GridCell neighbour in cell.Neighbours)
		{
			if (neighbour.IsTownResidence && !neighbour.IsBeingConstructed && !neighbour.IsRuined)
				result.Add(neighbour.CellType);
		}

		return result;
	}

	/// <summary>
	/// Finished residences next to the church are counted and rounded down to an even number, and
	/// that many are taken as contributors; each pair raises the stage. Five residences give 4,
	/// stage 1 and value 5. One gives 0 and None. Six give stage 2 and value 10.
	/// </summary>
	static NeighboursBonusType CalculateChurchBonus(GridCell cell, out int value, out HashSet<GridCell> contributingNeighbours)
	{
		const int numberNeighboursPerPreStage = 2;

		int numberContributingNeighbours = 0;

		contributingNeighbours = new HashSet<GridCell>();

		long residencies = 0;
		foreach (var neighbour in cell.Neighbours)
		{
			if (neighbour.IsTownResidence && !neighbour.IsBeingConstructed && !neighbour.IsRuined)
				++residencies;
		}
		// Clearing the lowest bit drops an odd leftover residence.
		residencies &= ~1;

		if (residencies > 0)
		{
			foreach(var neighbour in cell.Neighbours)
			{
				if (neighbour.IsTownResidence && !neighbour.IsBeingConstructed && !neighbour.IsRuined)
				{
					contributingNeighbours.Add(neighbour);
					++numberContributingNeighbours;
					// Stopping here leaves the odd residence, whichever one the set yields last,
					// out of the contributors.
					if (--residencies <= 0)
						break;
				}
			}
		}

		// Math.Min caps the stage at the last table entry.
		int stage = numberContributingNeighbours / numberNeighboursPerPreStage - 1;
		value = stage < 0 ? 0 : ChurchBonusValues[Math.Min(ChurchBonusValues.Length - 1, stage)];
		return stage >= 0 ? NeighboursBonusType.OrderCooldownBonus : NeighboursBonusType.None;
	}

	/// <summary>
	/// Reports Base, Church and Tavern each on its own, unlike the chained calculation.
	/// </summary>
	static HashSet<GridCellType> PresentMilitaryBuildingContributorTypes(GridCell cell)
	{
		HashSet<GridCellType> result = new HashSet<GridCellType>();

		// Base.
		GridCell baseCell = cell.Neighbours.FindConstructed(GridCellType.Base);
		if (null != baseCell)
			result.Add(GridCellType.Base);
		// Church.
		GridCell churchCell = cell.Neighbours.FindConstructed(GridCellType.Church);
		if (null != churchCell)
			result.Add(GridCellType.Church);
		// Tavern.
		GridCell tavernCell = cell.Neighbours.FindConstructed(GridCellType.Tavern);
		if (null != tavernCell)
			result.Add(GridCellType.Tavern);

		return result;
	}

	static NeighboursBonusType CalculateMilitaryBuildingBonus(GridCell cell, out int value, out HashSet<GridCell> contributingNeighbours)
	{
		value = 0;
		contributingNeighbours = new HashSet<GridCell>();

		// Dispatch can reach this method for a cell that is currently a workshop when another type
		// that passes the military check is asked; this guard returns None for it.
		if (cell.IsWorkshop)
			return NeighboursBonusType.None;

		// The chain is Base, then Church, then Tavern. Base and Tavern without a Church give stage
		// 0 and value 1. Base, Church and Tavern give stage 2 and value 5.
		int numberPresataceConditions = -1;

		// Base.
		GridCell baseCell = cell.Neighbours.FindConstructed(GridCellType.Base);
		if (null != baseCell)
		{
			contributingNeighbours.Add(baseCell);
			++numberPresataceConditions;
			// Church.
			GridCell churchCell = cell.Neighbours.FindConstructed(GridCellType.Church);
			if (null != churchCell)
			{
				contributingNeighbours.Add(churchCell);
				++numberPresataceConditions;
				// Tavern.
				GridCell tavernCell = cell.Neighbours.FindConstructed(GridCellType.Tavern);
				if (null != tavernCell)
				{
					contributingNeighbours.Add(tavernCell);
					++numberPresataceConditions;
				}
			}
		}

		value = numberPresataceConditions < 0 ? 0 : MilitaryBuildingBonusValues[numberPresataceConditions];
		return numberPresataceConditions >= 0 ? NeighboursBonusType.UnitAttackBonus : NeighboursBonusType.None;
	}



	// Town Residence Neighbours Bonus.

	static HashSet<GridCellType> PresentTownResidenceContributorTypes(GridCell cell)
	{
		// Reports Blacksmith, Market and Tavern each on its own, unlike the chained calculation.
		HashSet<GridCellType> result = new HashSet<GridCellType>();

		// Blacksmith.
		GridCell blacksmithCell = cell.Neighbours.FindConstructed(GridCellType.Blacksmith);
		if (null != blacksmithCell)
			result.Add(GridCellType.Blacksmith);
		// Market.
		GridCell marketCell = cell.Neighbours.FindConstructed(GridCellType.Market);
		if (null != marketCell)
			result.Add(GridCellType.Market);
		// Tavern.
		GridCell tavernCell = cell.Neighbours.FindConstructed(GridCellType.Tavern);
		if (null != tavernCell)
			result.Add(GridCellType.Tavern);

		return result;
	}

	static NeighboursBonusType CalculateTownResidenceBonus(GridCell cell, out int value, out HashSet<GridCell> contributingNeighbours)
	{
		// The chain is Blacksmith, then Market, then Tavern. Blacksmith and Market give stage 1
		// and value 25. Market alone gives None.
		int numberPresataceConditions = -1;

		contributingNeighbours = new HashSet<GridCell>();

		// Blacksmith.
		GridCell blacksmithCell = cell.Neighbours.FindConstructed(GridCellType.Blacksmith);
		if (null != blacksmithCell)
		{
			contributingNeighbours.Add(blacksmithCell);
			++numberPresataceConditions;
			// Market.
			GridCell marketCell = cell.Neighbours.FindConstructed(GridCellType.Market);
			if (null != marketCell)
			{
				contributingNeighbours.Add(marketCell);
				++numberPresataceConditions;
				// Tavern.
				GridCell tavernCell = cell.Neighbours.FindConstructed(GridCellType.Tavern);
				if (null != tavernCell)
				{
					contributingNeighbours.Add(tavernCell);
					++numberPresataceConditions;
				}
			}
		}

		value = numberPresataceConditions < 0 ? 0 : TownResidenceBonusValues[numberPresataceConditions];
		return numberPresataceConditions >= 0 ? NeighboursBonusType.WorkerCreationBonus : NeighboursBonusType.None;
	}



	// Town Vendors Neighbours Bonus.

	static HashSet<GridCellType> PresentTownVendorContributorTypes(GridCell cell)
	{
		// Collects the distinct types of finished military town buildings next to the cell; two
		// neighbours of one type appear once.
		HashSet<GridCellType> result = new HashSet<GridCellType>();

		foreach (GridCell neighbour in cell.Neighbours)
		{
			if (neighbour.IsMilitaryTownBuilding && !neighbour.IsBeingConstructed && !neighbour.IsRuined)
				result.Add(neighbour.CellType);
		}

		return result;
	}

	static NeighboursBonusType CalculateTownVendorBonus(GridCell cell, out int value, out HashSet<GridCell> contributingNeighbours)
	{
		// Starts at -1 so the first qualifying neighbour gives index 0, and stops at index 2, the
		// last table entry. Two such neighbours give value 2. Four give value 3, with only the
		// first three in set order recorded as contributors.
		int numberContributingNeighbours = -1;

		contributingNeighbours = new HashSet<GridCell>();

		foreach (GridCell neighbour in cell.Neighbours)
		{
			if (neighbour.IsMilitaryTownBuilding && !neighbour.IsBeingConstructed && !neighbour.IsRuined)
			{
				contributingNeighbours.Add(neighbour);
				if (++numberContributingNeighbours >= TownVendorBonusValues.Length - 1)
					break;
			}
		}

		value = numberContributingNeighbours < 0 ? 0 : TownVendorBonusValues[numberContributingNeighbours];
		return numberContributingNeighbours >= 0 ? NeighboursBonusType.MilitaryWorkerBonus : NeighboursBonusType.None;
	}
}
