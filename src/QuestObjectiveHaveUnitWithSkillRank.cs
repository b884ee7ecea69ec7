using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Have a unit with a skill at a rank or above.
/// Data: skill rank
/// </summary>
public class QuestObjectiveHaveUnitWithSkillRank : QuestObjective
{
	public QuestObjectiveHaveUnitWithSkillRank(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			TargetRank = (int)data[0];
		}
	}

	/// <summary>
	/// Judged from the realm when the objective starts, so what the player already has counts.
	/// </summary>
	public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
	{
		return EvaluateState(realmState, state);
	}

	/// <summary>
	/// Any action may have changed the realm, so each one judges it again.
	/// </summary>
	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			EvaluateState(realmState, state);
		}

		return state.Complete;
	}

	private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
	{
		foreach (MilitaryConfig.Unit unit in realmState.MilitaryConfig.GetAvailableUnits())
		{
			// Checks skill slots 0 to 2, as QuestObjectiveChooseUnitSkill does.
			for (int i = 0; i < 3; ++i)
			{
				if (unit.GetSkillRank(i) >= TargetRank)
				{
					state.Complete = true;
					return true;
				}
			}
		}
		return false;
	}
}
