using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Implements a game action for the resource packages picked up from the cell at X, Y.
/// </summary>
public class GameActionPickupsTaken : GameAction
{
    private readonly Dictionary<ResourceType, int> m_resourceCounts = new Dictionary<ResourceType, int>();

    public int X { get; private set; }
    public int Y { get; private set; }
    public List<ResourcePackage> Packages { get; private set; }

    public GameActionPickupsTaken(int x, int y, List<ResourcePackage> packages)
    {
        X = x;
        Y = y;
        Packages = packages;
        foreach (ResourcePackage package in packages)
        {
            m_resourceCounts[package.Type] = ResourceCount(package.Type) + package.UnitCount;
        }
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    /// <summary>
    /// The total amount of this resource over all the packages, 0 when none was taken.
    /// </summary>
    public int ResourceCount(ResourceType resourceType)
    {
        int count;
        return m_resourceCounts.TryGetValue(resourceType, out count) ? count : 0;
    }

    public bool ContainsResourceType(ResourceType resourceType)
    {
        return m_resourceCounts.ContainsKey(resourceType);
    }
}
