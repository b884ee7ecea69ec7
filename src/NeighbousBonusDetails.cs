/*
 * Captures one cell's neighbour bonus for an optional change type. The value reached and its
 * contributors come from Calculate, and the bonus type and full table come from PotentialBonuses,
 * so BonusType can be set while ActiveValue is 0.
 */
using System.Collections.Generic;

using KingdomsRealm;


public class NeighbousBonusDetails
{
	private readonly NeighboursBonusType m_bonusType;
	private readonly int m_activeValue;
	private readonly int[] m_potentialValues;
	private readonly HashSet<GridCell> m_contributingNeighbours;

	public NeighbousBonusDetails(GridCell cell, GridCellType changeType = GridCellType.None)
	{
		// The default None goes to Calculate unchanged, not replaced by the cell's type.
		NeighboursBonus.Calculate(cell, changeType, out m_activeValue, out m_contributingNeighbours);
		m_bonusType = NeighboursBonus.PotentialBonuses(cell, changeType, out m_potentialValues);
	}

	public NeighboursBonusType BonusType { get { return m_bonusType; } }

	public int ActiveValue { get { return m_activeValue; } }
	public int[] PotentialValues { get { return m_potentialValues; } }

	public HashSet<GridCell> ContributingNeighbours { get { return m_contributingNeighbours; } }
}
