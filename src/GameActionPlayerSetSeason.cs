/*
 * Records the player switching season and the gold it cost. It logs a Player_Set_Season metrics
 * event without changing cells.
 */
using System.Collections.Generic;

/// <summary>
/// Implements a game action for setting the player season.
/// </summary>
public class GameActionPlayerSetSeason : GameAction
{
    private readonly SeasonType m_oldSeason;
    private readonly SeasonType m_newSeason;
    private readonly int m_goldCost;

    public GameActionPlayerSetSeason(SeasonType oldSeason, SeasonType newSeason, int goldCost)
    {
        m_oldSeason = oldSeason;
        m_newSeason = newSeason;
        m_goldCost = goldCost;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "Player_Set_Season";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // Resource is always ResourceType.Gold, since the cost is stored only as a gold
            // amount.
            Dictionary<string, object> parameters = new Dictionary<string, object>() 
            {
                { "Old_Season", m_oldSeason },
                { "New_Season", m_newSeason },
                { "Cost", m_goldCost },
                { "Resource", ResourceType.Gold }
            };

            return parameters;
        }
    }
}
