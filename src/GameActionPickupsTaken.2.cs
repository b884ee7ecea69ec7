using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// The part of GameActionPickupsTaken that holds the realm's resource packages.
/// </summary>
public partial class GameActionPickupsTaken
{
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

    public bool ContainsResourceType(ResourceType resourceType)
    {
        return m_resourceCounts.ContainsKey(resourceType);
    }
}
