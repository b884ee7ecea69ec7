/*
 * Records a raid on a city cell, holding the invaders' cell, the target cell and whether only
 * walls were destroyed. It reports changed cells and logs an Invaders_Raided_City_Cell metrics
 * event.
 */
using KingdomsRealm;

/// <summary>
/// Invaders found a new target in your city. 
/// </summary>
public class GameActionInvadersRaidedCityCell : GameAction
{
    private readonly GridCell m_cell;
    private readonly GridCell m_targetCell;
    private readonly bool m_onlyWallsWereDestroyed;

    public GameActionInvadersRaidedCityCell(GridCell cell, GridCell targetCell, bool onlyWallsWereDestroyed)
    {
        m_cell = cell;
        m_targetCell = targetCell;
        m_onlyWallsWereDestroyed = onlyWallsWereDestroyed;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get
        {
            return "Invaders_Raided_City_Cell";
        }
    }

    public override System.Collections.Generic.Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new System.Collections.Generic.Dictionary<string, object>();
            // The invaders' own cell is reported under plain keys.
            if (m_cell != null)
            {
                parameters.Add("X", m_cell.X);
                parameters.Add("Y", m_cell.Y);
                parameters.Add("Type", m_cell.CellType);
            }

            // The target cell uses Target_ keys so they don't clash with the invaders' cell.
            if (m_targetCell != null)
            {
                parameters.Add("Target_X", m_targetCell.X);
                parameters.Add("Target_Y", m_targetCell.Y);
                parameters.Add("Target_Type", m_targetCell.CellType);
            }

            // Always present, even without cells: "Wall" when only walls fell, otherwise
            // "Structure".
            parameters.Add("Destroyed", m_onlyWallsWereDestroyed ? "Wall" : "Structure");
            return parameters;
        }
    }
}
