using System;
using KingdomsRealm;

/// <summary>
/// Collects an amount of specific resource, optionally from a specific source
/// Data: number of items to collect, Optional: resource type to collect
/// </summary>
public class QuestObjectiveCollectResources : QuestObjective
{
    public QuestObjectiveCollectResources(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
        if (data != null && data.Length > 0)
        {
            TargetCount = (int)data[0];
            // X holds a ResourceType; its default is ResourceType.Count (any resource), cast to
            // int.
            X = data.Length > 1 ? (int)data[1] : (int)ResourceType.Count; // X holds the resource type
            // Y defaults to GridCellType.Count, which matches any origin cell.
            Y = data.Length > 2 ? (int)data[2] : (int)GridCellType.Count; // Y holds the cell type
        }
    }

    public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (!state.Complete)
        {
            GameActionPickupsTaken pickupsTakenAction = action as GameActionPickupsTaken;

            if (pickupsTakenAction != null)
            {
                foreach (ResourcePackage resourcePackage in pickupsTakenAction.Packages)
                {
                    ResourceType resourceType = (ResourceType)X;
                    GridCellType cellType = (GridCellType)Y;

                    // ResourceType.Count matches any resource; Worker also accepts skilled
                    // workers.
                    bool resourceMatches = resourceType == ResourceType.Count ||
                                           resourcePackage.Type == resourceType ||
                                           (resourceType == ResourceType.Worker && (resourcePackage.Type == ResourceType.Worker || resourcePackage.Type == ResourceType.SkilledWorker));
                    bool cellMatches = cellType == GridCellType.Count || 
                                       cellType == resourcePackage.CellOriginType;

                    if (resourceMatches && cellMatches)
                    {
                        // Adds each matching package's units, capped at TargetCount; e.g. counter
                        // 8, target 10, packages of 3 and 4 give 10.
                        state.Counter = Math.Min(TargetCount, state.Counter + resourcePackage.UnitCount);
                    }
                }

                // Set after all packages are read, so several packages in one action can finish
                // it.
                state.Complete = state.Counter >= TargetCount;
            }
        }

        return state.Complete;
    }
}
