/*
 * Counts harvests, either direct crop harvests or rushed farm collections, and completes at the
 * target from the first data entry.
 */
using KingdomsRealm;

/// <summary>
/// Harvests an amount of crop
/// </summary>
public class QuestObjectiveCropHarvested : QuestObjective
{
	public QuestObjectiveCropHarvested(string instructionLabel, params object[] data)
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
			// Each GameActionCropHarvested adds one; if that does not reach the target, the else
			// branch is still tested but fails its type check.
			if (action is GameActionCropHarvested && ++state.Counter >= TargetCount)
			{
				state.Complete = true;
			}
            else if(action is GameActionRushCollection)
            {
                GameActionRushCollection rushAction = (GameActionRushCollection)action;
               
                // A rushed collection counts one only when it came from a Farm and produced
                // something, whatever the amount produced.
                if(rushAction.Collector == GridCellType.Farm &&
                   rushAction.ResourcesProduced > 0 &&
                   ++state.Counter >= TargetCount)
                {
                    state.Complete = true;
                }
            }
		}

		return state.Complete;
	}
}
