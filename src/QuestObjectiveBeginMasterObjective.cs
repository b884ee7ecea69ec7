/*
 * Completes when a master objective starts, optionally only for one master type taken from the
 * first data entry.
 */
using KingdomsRealm;

/// <summary>
/// Begin a master objective
/// </summary>
public class QuestObjectiveBeginMasterObjective : QuestObjective
{
	public QuestObjectiveBeginMasterObjective(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			MasterType = (MasterType)data[0];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionMasterObjectiveStarted masterStartedAction = action as GameActionMasterObjectiveStarted;

			if (masterStartedAction != null)
			{
                // MasterType.None acts as a wildcard; the global:: prefix reaches the enum because
                // the property of the same name hides it inside this class.
                if(MasterType == global::MasterType.None || MasterType == masterStartedAction.MasterType)
                {
				    state.Complete = true;
                }
			}
		}

		return state.Complete;
	}
}
