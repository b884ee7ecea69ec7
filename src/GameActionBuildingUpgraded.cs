using System.Collections.Generic;

/// <summary>
/// Implements a game action for a building upgraded to a new rank.
/// </summary>
public class GameActionBuildingUpgraded : GameAction
{
    private readonly GridCellType m_cellType;

    public int NewRank { get; private set; }

    public GameActionBuildingUpgraded(GridCellType cellType, int newRank)
    {
        m_cellType = cellType;
        NewRank = newRank;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get
        {
            return "Building_Upgraded";
        }
    }

    public override GridCellType CellType
    {
        get
        {
            return m_cellType;
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("Building_Type", m_cellType.ToString());
            parameters.Add("New_Rank", NewRank);
            return parameters;
        }
    }
}
