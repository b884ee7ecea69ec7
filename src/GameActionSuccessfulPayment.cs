/*
 * Records a successful purchase: the item index, the gold bought, the player's honor level and PVP
 * rank, the currency and the price. It logs a Successful_Payment metrics event without changing
 * cells.
 */
using System.Collections.Generic;

/// <summary>
/// Implements a game action for successful payment.
/// </summary>
public class GameActionSuccessfulPayment : GameAction
{
    private readonly CurrencyType m_currency;
    private readonly int m_itemIndex;
    private readonly int m_goldAmount;
    private readonly int m_honorLevel;
    private readonly int m_pvpRank;
    private readonly int m_price;

    public GameActionSuccessfulPayment(int itemIndex, int goldAmount, int honorLevel, int pvpRank, CurrencyType currency, int price)
    {
        m_currency = currency;
        m_itemIndex = itemIndex;
        m_goldAmount = goldAmount;
        m_honorLevel = honorLevel;
        m_pvpRank = pvpRank;
        m_price = price;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "Successful_Payment";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("Gold_Bought", m_goldAmount);
            parameters.Add("Honor_Level", m_honorLevel);
            parameters.Add("PVPRank", m_pvpRank);
            // The currency is sent as its enum name string; all other values are plain ints.
            parameters.Add("Currency", m_currency.ToString());
            parameters.Add("ItemIndex", m_itemIndex);
            parameters.Add("Price", m_price);

            return parameters;
        }
    }
}
