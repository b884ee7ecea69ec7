/*
 * Records invaders that have finished looting at a cell. It reports changed cells and logs an
 * Invaders_Finished_Looting metrics event with that cell's position and type.
 */
using KingdomsRealm;

/// <summary>
/// Invaders found their target and stopped the advance.
/// </summary>
public class GameActionInvadersFinishedLooting : GameAction
{
    private readonly GridCell m_cell;

    public GameActionInvadersFinishedLooting(GridCell cell)
    {
        m_cell = cell;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get
        {
            return "Invaders_Finished_Looting";
        }
    }

    public override System.Collections.Generic.Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new System.Collections.Generic.Dictionary<string, object>();
            // The parameters stay empty when no cell was passed.
            if (m_cell != null)
            {
                parameters.Add("X", m_cell.X);
                parameters.Add("Y", m_cell.Y);
                parameters.Add("Type", m_cell.CellType);
            }

            return parameters;
        }
    }
}
