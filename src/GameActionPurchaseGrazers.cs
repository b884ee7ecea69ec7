using KingdomsRealm;

/// <summary>
/// Implements a game action for a herd or flock being bought.
/// </summary>
public class GameActionPurchaseGrazers : GameAction
{
    public GameActionPurchaseGrazers(MobileType mobileType)
    {
        MobileType = mobileType;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public MobileType MobileType { get; private set; }
}
