/*
 * Records a completed crafting step with the item's progress, the step's cost, quality and
 * position. It leaves cells unchanged and logs a Crafting_Step_Completed metrics event.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Implements a game action for the completion of a medium crafting step.
/// </summary>
public class GameActionCraftingStepCompleted : GameAction
{
    private readonly GridCell m_gridCell;
    private readonly CraftingItem m_item;
    private readonly string m_itemSubType;
    private readonly ConstructionCost m_cost;

    public GameActionCraftingStepCompleted(GridCell gridCell, CraftingItem item, string itemSubType, CraftingQualityType quality, ConstructionCost cost)
    {
        m_gridCell = gridCell;
        m_item = item;
        m_itemSubType = itemSubType;
        Quality = quality;
        m_cost = cost;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "Crafting_Step_Completed";
        }
    }

    public CraftingQualityType Quality { get; private set; }

    /// <summary>
    /// Returns false when no item was given, so callers can check this without a null test.
    /// </summary>
    public bool IsCompleted
    {
        get
        {
            return m_item != null && m_item.IsCompleted;
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // LastRoll reads StageResults at CurrentStageIndex - 1 without a range check, so at
            // least one stage must be finished; index 2 reads StageResults[1], and index 0 would
            // throw. A null item also throws here.
            Dictionary<string, object> parameters = new Dictionary<string, object>() 
            {
                { "ItemType", m_item.Type },
                { "ItemSubType", m_itemSubType },
                { "Step", m_item.CurrentStageIndex.ToString() },
                { "Completed", m_item.IsCompleted },
                { "LastRoll", m_item.StageResults[m_item.CurrentStageIndex - 1] },
                { "LastCraftingStepType", m_item.LastCraftingType }
            };

            // Each positive resource amount of the cost is added under a Cost_ prefix.
            AddCostParameters(m_cost, parameters);

            // Quality is reported only once the item is completed.
            if (m_item.IsCompleted)
            {
                parameters.Add("Quality", Quality);
            }

            if (m_gridCell != null)
            {
                parameters.Add("X", m_gridCell.X);
                parameters.Add("Y", m_gridCell.Y);
            }

            return parameters;
        }
    }
}
