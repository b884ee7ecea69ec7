/*
 * Captures the player's gold, silver, stone, wood and food amounts, plus whether this is the first
 * time, for an Initial_Resources_On_Realm_Load metrics event. It leaves cells unchanged.
 */
using System.Collections.Generic;

/// <summary>
/// Implements a game action for the initial resource status.
/// </summary>
public class GameActionInitialResources : GameAction
{
    private readonly int m_golAmount;
    private readonly int m_silver;    
    private readonly int m_stone;
    private readonly int m_wood;
    private readonly int m_food;
    private readonly bool m_calledOnTutorialFinished;

    public GameActionInitialResources(int goldAmount, int silver, int stone, int wood, int food, bool calledOnTutorialFinished)
    {
        m_golAmount = goldAmount;
        m_silver = silver;
        m_stone = stone;
        m_wood = wood;
        m_food = food;
        m_calledOnTutorialFinished = calledOnTutorialFinished;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "Initial_Resources_On_Realm_Load";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // Each key is a Resource_ prefix followed by a fixed resource name. The five values
            // are reported exactly as passed to the constructor.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "Resource_Gold", m_golAmount }
            };

            parameters.Add("Resource_Silver", m_silver);
            parameters.Add("Resource_Stone", m_stone);
            parameters.Add("Resource_Wood", m_wood);
            parameters.Add("Resource_Food", m_food);
            // The flag is sent as 1 or 0 rather than as a bool.
            parameters.Add("First_Time", m_calledOnTutorialFinished ? 1 : 0);

            return parameters;
        }
    }
}
