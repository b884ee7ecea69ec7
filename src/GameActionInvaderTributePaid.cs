/*
 * Records a tribute paid to invaders, with its cost and cell. It reports changed cells and logs an
 * Invaders_Tribute_Paid metrics event.
 */
using KingdomsRealm;

public class GameActionInvaderTributePaid : GameAction
{
    private readonly GridCell m_cell;
    private readonly ConstructionCost m_cost;

    public GameActionInvaderTributePaid(GridCell cell, ConstructionCost cost)
    {
        m_cell = cell;
        m_cost = cost;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get
        {
            return "Invaders_Tribute_Paid";
        }
    }

    public override System.Collections.Generic.Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new System.Collections.Generic.Dictionary<string, object>();
            // The cost's positive amounts are added as Cost_ keys; a null cost adds none.
            AddCostParameters(m_cost, parameters);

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
