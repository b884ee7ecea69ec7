using KingdomsRealm;

/// <summary>
/// Upgrades a building 
/// Data: Target Rank
/// Optional Data: castletype
/// </summary>
public class QuestObjectiveUpgradeBuilding : QuestObjective
{
	public QuestObjectiveUpgradeBuilding(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			// Data gives a rank counting from 1 and X holds it counting from 0; e.g. data 3 gives
			// X 2.
			X = (int)data[0]-1;

			if (data.Length > 1)
			{
				CellType = (GridCellType)data[1];
			}
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionBuildingUpgraded buildingUpgradedAction = action as GameActionBuildingUpgraded;

			if (buildingUpgradedAction != null)
			{
				if (buildingUpgradedAction.NewRank >= X)
				{
					// GridCellType.Count means any building; Houses also accepts any non-base
					// town.
					if (CellType == GridCellType.Count || // Any
						buildingUpgradedAction.CellType == CellType || // Is the building type we specified
						(CellType == GridCellType.Houses && GridCellTypeInfo.IsNonBaseTown(buildingUpgradedAction.CellType))) // Isn't the CELL type we want but we specified Houses and the building is a town
					{
						state.Complete = true;
					}
				}
			}
		}

		return state.Complete;
	}
}
