/// <summary>
/// Implements a game action for a market exchange, given by what the player paid.
/// </summary>
public class GameActionCurrencyExchange : GameAction
{
    public GameActionCurrencyExchange(ResourceType sourceResource, int sourceAmount)
    {
        SourceResource = sourceResource;
        SourceAmount = sourceAmount;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public ResourceType SourceResource { get; private set; }

    public int SourceAmount { get; private set; }
}
