using System.Collections.Generic;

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

    public override string MetricsID
    {
        get
        {
            return "Hunting_Prey_Tracked";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("Track_Attempts", TrackAttempts);
            return parameters;
        }
    }
}
