using System.Collections.Generic;

/// <summary>
/// Implements a game action for a region opened.
/// </summary>
public class GameActionOpenRegion : GameAction
{
    public int RegionIndex { get; private set; }

    public GameActionOpenRegion(int regionIndex)
    {
        RegionIndex = regionIndex;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get
        {
            return "Region_Opened";
        }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("Region_Index", RegionIndex);
            return parameters;
        }
    }
}
