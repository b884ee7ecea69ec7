/*
 * Records a new PVP rank. It logs a PVP_Level_Up metrics event without changing cells.
 */
using System.Collections.Generic;

/// <summary>
/// Implements a game action for a PVP level up.
/// </summary>
public class GameActionPVPLevelUp : GameAction
{
    private readonly PVPRank m_rank;

    public GameActionPVPLevelUp(PVPRank newRank)
    {
        m_rank = newRank;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "PVP_Level_Up";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // The rank and medal index are read from the PVPRank given at construction.
            Dictionary<string, object> parameters = new Dictionary<string, object>() 
            {
                { "Rank", m_rank.Rank },
                { "Medals", m_rank.MedalIndex },
            };

            return parameters;
        }
    }
}
