/*
 * Records invaders destroyed by water at a cell. It reports changed cells and logs an
 * Invaders_Destroyed_By_Water metrics event.
 */
using KingdomsRealm;

public class GameActionInvadersDestroyedByWater : GameAction
{
    private readonly GridCell m_cell;

    public GameActionInvadersDestroyedByWater(GridCell cell)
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
            return "Invaders_Destroyed_By_Water";
        }
    }

    public override System.Collections.Generic.Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new System.Collections.Generic.Dictionary<string, object>();
            // Without a cell, the event carries an empty dictionary.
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
