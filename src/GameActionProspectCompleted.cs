/*
 * Records a finished prospect with its dig count. It reports changed cells and logs a Prospect
 * metrics event.
 */
using System.Collections.Generic;

/// <summary>
/// Implements a game action for a prospect completion.
/// </summary>
public class GameActionProspectCompleted : GameAction
{
    private readonly int m_digCount;

    public GameActionProspectCompleted(int digCount)
    {
        m_digCount = digCount;
    }

    public override bool CellsChanged
    {
        // Always true for this action.
        get { return true; }
    }

    public override string MetricsID
    {
        get
        {
            return "Prospect";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("Dig_Count", m_digCount);

            return parameters;
        }
    }
}
