/*
 * Completes when a building of the cell type given as the first data entry is staffed.
 */
using KingdomsRealm;

/// <summary>
/// Staffs a building
/// Data: Building we must staff
/// </summary>
public class QuestObjectiveStaffBuilding : QuestObjective
{
	public QuestObjectiveStaffBuilding(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			CellType = (GridCellType)data[0];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionBuildingStaffed staffActioner = action as GameActionBuildingStaffed;

			// Only an exact cell type match counts; staffing any other kind of building is
			// ignored, and the first match completes it.
			if (staffActioner != null && staffActioner.CellType == CellType)
			{
				state.Complete = true;
			}
		}

		return state.Complete;
	}
}
