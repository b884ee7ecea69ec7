/*
 * Records invaders being created for a mission. It always reports changed cells and logs a
 * Create_Invaders metrics event with the mission name and, when a cell is given, its position and
 * type.
 */
using KingdomsRealm;

public class GameActionCreateInvaders : GameAction
{
    private readonly GridCell m_cell;
    private readonly string m_missionName;
    private string m_type;

    public GameActionCreateInvaders(GridCell cell, string type, string missionName)
    {
        m_cell = cell;
        m_missionName = missionName;
        m_type = type;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get
        {
            return "Create_Invaders";
        }
    }

    public override System.Collections.Generic.Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new System.Collections.Generic.Dictionary<string, object>() 
            {
                { "Mission", m_missionName }
            };

            // Type is added only together with the coordinates, so without a cell only Mission is
            // reported.
            if (m_cell != null)
            {
                parameters.Add("X", m_cell.X);
                parameters.Add("Y", m_cell.Y);
                parameters.Add("Type", m_type);
            }

            return parameters;
        }
    }
}
