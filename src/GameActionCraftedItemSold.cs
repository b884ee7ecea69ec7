/*
 * Records the sale of a crafted item with its gold reward and quality. It leaves cells unchanged
 * and reports a Crafted_Item_Sold metrics event.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Implements a game action for a crafted item being sold.
/// </summary>
public class GameActionCraftedItemSold : GameAction
{
    private readonly GridCell m_gridCell;
    private readonly CraftingItem m_item;
    private readonly string m_itemSubType;
    private readonly CraftingQualityType m_quality;
    private readonly int m_goldReward;

    public GameActionCraftedItemSold(GridCell gridCell, CraftingItem item, string itemSubType, CraftingQualityType quality, int goldReward)
    {
        m_gridCell = gridCell;
        m_item = item;
        m_itemSubType = itemSubType;
        m_quality = quality;
        m_goldReward = goldReward;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "Crafted_Item_Sold";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // Quality is always included here, unlike the destroyed-item event, which adds it only
            // for completed items.
            Dictionary<string, object> parameters = new Dictionary<string, object>() 
            {
                { "ItemType", m_item.Type },
                { "ItemSubType", m_itemSubType },
                { "GoldReward", m_goldReward },
                { "Quality", m_quality }
            };

            // X and Y are left out when no grid cell was supplied.
            if (m_gridCell != null)
            {
                parameters.Add("X", m_gridCell.X);
                parameters.Add("Y", m_gridCell.Y);
            }

            return parameters;
        }
    }
}
