/*
 * Records a quest becoming available along with its objectives. It logs a Quest_Available metrics
 * event without changing cells.
 */
using System.Collections.Generic;

/// <summary>
/// Implements a game action for a quest becoming available.
/// </summary>
public class GameActionQuestAvailable : GameAction
{
    private readonly string m_quest;
    private readonly ActiveQuestObjective[] m_objectives;

    public GameActionQuestAvailable(string quest, ActiveQuestObjective[] objectives)
    {
        m_quest = quest;
        m_objectives = objectives;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "Quest_Available";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("Quest", m_quest);
            if (m_objectives != null)
            {
                // Keys are numbered by array position; for two objectives this gives
                // Objective_Type_0, Objective_Target_0, Objective_Type_1 and Objective_Target_1. A
                // null array adds only Quest.
                for (int i = 0; i < m_objectives.Length; ++i)
                {
                    parameters.Add("Objective_Type_" + i, m_objectives[i].Type);
                    parameters.Add("Objective_Target_" + i, m_objectives[i].TargetCount);
                }
            }

            return parameters;
        }
    }
}
