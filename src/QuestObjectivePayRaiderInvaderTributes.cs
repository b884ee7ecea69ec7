using System;
using KingdomsRealm;

/// <summary>
/// Pay tribute to raiders or invaders a number of times.
/// Data: count
/// </summary>
public class QuestObjectivePayRaiderInvaderTributes : QuestObjective
{
	public QuestObjectivePayRaiderInvaderTributes(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			TargetCount = (int)data[0];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			
			// Each matching action adds one, capped at TargetCount.
			if (action is GameActionInvaderTributePaid)
			{
				state.Counter = Math.Min(TargetCount, state.Counter + 1);
				state.Complete = state.Counter >= TargetCount;
			}
		}

		return state.Complete;
	}
}
