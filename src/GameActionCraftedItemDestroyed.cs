/*
 * Records a crafted item being destroyed, with its stage progress, quality and grid position. It
 * leaves cells unchanged and logs a Crafted_Item_Destroyed metrics event built from the item's
 * current state.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Implements a game action for a crafted item being destroyed.
/// </summary>
public class GameActionCraftedItemDestroyed : GameAction
{
    private readonly GridCell m_gridCell;
    private readonly CraftingItem m_item;
    private readonly string m_itemSubType;
    private readonly CraftingQualityType m_quality;

    public GameActionCraftedItemDestroyed(GridCell gridCell, CraftingItem item, string itemSubType, CraftingQualityType quality)
    {
        m_gridCell = gridCell;
        m_item = item;
        m_itemSubType = itemSubType;
        m_quality = quality;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "Crafted_Item_Destroyed";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // Step is stored as a string, while Completed stays a bool.
            Dictionary<string, object> parameters = new Dictionary<string, object>() 
            {
                { "ItemType", m_item.Type },
                { "ItemSubType", m_itemSubType },
                { "Step", m_item.CurrentStageIndex.ToString() },
                { "Completed", m_item.IsCompleted },
                { "LastCraftingStepType", m_item.LastCraftingType }
            };

            // LastRoll is the result of the stage before the current one; for example, index 3
            // reads StageResults[2]. The range check leaves it out at index 0 or when the index is
            // past the array.
            if (m_item.CurrentStageIndex > 0 && m_item.CurrentStageIndex <= m_item.StageResults.Length)
            {
                parameters.Add("LastRoll", m_item.StageResults[m_item.CurrentStageIndex - 1]);
            }

            // Quality is reported only for completed items.
            if (m_item.IsCompleted)
            {
                parameters.Add("Quality", m_quality);
            }

            // Coordinates are added only when a cell was given.
            if (m_gridCell != null)
            {
                parameters.Add("X", m_gridCell.X);
                parameters.Add("Y", m_gridCell.Y);
            }

            return parameters;
        }
    }
}
