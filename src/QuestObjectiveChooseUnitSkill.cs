/*
 * Completes once any unit has a skill with a rank above zero, checked both when the objective
 * becomes active and on each skill rank change.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Choose a skill for a unit
/// </summary>
public class QuestObjectiveChooseUnitSkill : QuestObjective
{
	public QuestObjectiveChooseUnitSkill(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{

	}

    public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
    {
        // Check that we haven't already bought a skill
        List<MilitaryConfig.Unit> units = realmState.MilitaryConfig.GetAvailableUnits();

        foreach (var unit in units)
        {
            // Skill slots 0 to 2 of each available unit are inspected; the inner break only leaves
            // this loop, so the check below stops the outer scan.
            for(int i = 0; i < 3; ++i)
            {
                int rank = unit.GetSkillRank(i);
                
                if(rank > 0) 
                {
                    state.Complete = true;
                    break;
                }
            }

            if(state.Complete)
            {
                break;
            }
        }
        return state.Complete;
    }

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionUnitSkillRankChanged rankChanged = action as GameActionUnitSkillRankChanged;

			if (rankChanged != null)
			{
				// A change down to rank zero does not count; any positive rank completes.
				if (rankChanged.SkillRank > 0)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
