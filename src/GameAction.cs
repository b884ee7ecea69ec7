/*
 * Abstract base for recorded game actions. Each subclass says whether grid cells changed and may
 * override a metrics event name and a parameter dictionary; by default these are null and a new
 * empty dictionary.
 */
using System.Collections.Generic;

public abstract class GameAction
{
    public abstract bool CellsChanged { get; }

    protected GameAction()
    {
    }

    public virtual string MetricsID
    {
        get
        {
            return null;
        }
    }

    public virtual Dictionary<string, object> MetricsValues
    {
        get
        {
            return new Dictionary<string, object>();
        }
    }

    public virtual GridCellType CellType
    {
        get
        {
            return GridCellType.None;
        }
    }

    protected static void AddCostParameters(KingdomsRealm.ConstructionCost cost, Dictionary<string, object> parameters, string name = "Cost_")
    {
        if (cost != null)
        {
            // Checks resource indices 0 to 13 cast to ResourceType. Only positive amounts are
            // added, under the prefix plus the enum name (for example Cost_Gold). A null cost adds
            // nothing, and an existing key makes Add throw.
            for (int i = 0; i < 14; i++)
            {
                ResourceType resource = (ResourceType)i;
                if (cost.Amount(resource) > 0)
                {
                    parameters.Add(name + resource, cost.Amount(resource));
                }
            }
        }
    }
}
