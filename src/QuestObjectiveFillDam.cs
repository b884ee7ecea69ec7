using System;
using KingdomsRealm;

/// <summary>
/// Fill in a dam.
/// </summary>
public class QuestObjectiveFillDam : QuestObjective
{
	public QuestObjectiveFillDam(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		TargetCount = 1;
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			
			// Each matching action adds one, capped at TargetCount.
			if (action is GameActionDamFilled)
			{
				state.Counter = Math.Min(TargetCount, state.Counter + 1);
				state.Complete = state.Counter >= TargetCount;
			}
		}

		return state.Complete;
	}
}
