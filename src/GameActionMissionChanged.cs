/*
 * Records a change of mission with its type, name and ID. It leaves cells unchanged and logs a
 * Mission_Changed metrics event.
 */
using System.Collections.Generic;

/// <summary>
/// Implements a game action for a mission change.
/// </summary>
public class GameActionMissionChanged : GameAction
{
    private readonly MissionType m_changedMissionType;
    private readonly string m_missionName;
    private readonly string m_missionID;

    public GameActionMissionChanged(MissionType missionType, string name, string id)
    {
        m_changedMissionType = missionType;
        m_missionName = name;
        m_missionID = id;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "Mission_Changed";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new Dictionary<string, object>();
            // The mission type is converted to its enum name as a string, while the name and ID
            // pass through unchanged.
            parameters.Add("Mission_Type", m_changedMissionType.ToString());
            parameters.Add("Mission_Name", m_missionName);
            parameters.Add("Mission_ID", m_missionID);
            return parameters;
        }
    }
}
