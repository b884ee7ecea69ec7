using KingdomsRealm;

/// <summary>
/// Implements a game action for a completed action on a herd or flock (shearing, skinning, trading,
/// butchering).
/// </summary>
public class GameActionMobileCollection : GameAction
{
    public GameActionMobileCollection(GrazerActionType collectionAction, bool rushed)
    {
        CollectionAction = collectionAction;
        Rushed = rushed;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public GrazerActionType CollectionAction { get; private set; }

    public bool Rushed { get; private set; }
}
