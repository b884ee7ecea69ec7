/// <summary>
/// Implements a game action for hunting prey tracked down, with the number of attempts it took.
/// </summary>
public class GameActionHuntingPreyTracked : GameAction
{
    public int TrackAttempts { get; private set; }

    public GameActionHuntingPreyTracked(int trackAttempts)
    {
        TrackAttempts = trackAttempts;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }
}
