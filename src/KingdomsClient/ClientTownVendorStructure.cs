/*
 * Base for vendor structures: only subclasses construct it, and ProductionBonus defaults to zero
 * unless overridden.
 */
namespace KingdomsClient {
public class ClientTownVendorStructure : ClientStructure {
    protected ClientTownVendorStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) {
    }

    public virtual int ProductionBonus {
        get { return 0; }
    }
}
}
