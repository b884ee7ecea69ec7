/*
 * Records the pickup of a daily reward: the day, the resource type and the amount. It reports
 * changed cells and logs a Daily_Reward_Picked_Up metrics event.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Implements a game action for the pickup of a daily reward.
/// </summary>
public class GameActionDailyRewardPickedUp : GameAction
{
    private readonly ResourceType m_resourceType;
    private readonly int m_amount;
    private readonly int m_currentDay;

    public GameActionDailyRewardPickedUp(int day, ResourceType type, int amount)
    {
        m_currentDay = day;
        m_resourceType = type;
        m_amount = amount;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get
        {
            return "Daily_Reward_Picked_Up";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // The resource is stored as the enum value, not as a string, unlike Mission_Type in
            // the mission-changed event.
            Dictionary<string, object> parameters = new Dictionary<string, object>() 
            {
                { "Resource", m_resourceType },
                { "Amount", m_amount },
                { "Day", m_currentDay }
            };
            return parameters;
        }
    }
}
