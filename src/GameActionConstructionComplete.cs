/*
 * Records a finished construction at grid coordinates. It always reports changed cells and logs a
 * Building_Construct metrics event with the building type and position.
 */
using System.Collections.Generic;

/// <summary>
/// Implements a game action for the completion of a construction.
/// </summary>
public class GameActionConstructionComplete : GameAction
{
    private readonly GridCellType m_cellType;

    public GameActionConstructionComplete(GridCellType cellType, int x, int y, int realmCellTypeCount, int length = 0)
    {
        // Both forest variants are stored as GridCellType.Tree, so CellType and the Building
        // metric report Tree for either one. All other types pass through unchanged.
        GridCellType forestType = cellType;
        if (cellType == GridCellType.DecidForest || cellType == GridCellType.PineForest)
            forestType = GridCellType.Tree;

        this.X = x;
        this.Y = y;
        m_cellType = forestType;
        this.Length = length;
        RealmCellTypeCount = realmCellTypeCount;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get
        {
            return "Building_Construct";
        }
    }

    public override GridCellType CellType
    {
        get { return m_cellType; }
    }

    public int X
    {
        get;
        private set;
    }

    public int Y
    {
        get;
        private set;
    }

    public int Length
    {
        get;
        private set;
    }

    public int RealmCellTypeCount
    {
        get;
        private set;
    }

    /// <summary>
    /// Only Building, X and Y are reported. Length and RealmCellTypeCount are kept only as
    /// properties.
    /// </summary>
    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("Building", m_cellType);
            parameters.Add("X", X);
            parameters.Add("Y", Y);

            return parameters;
        }
    }
}
