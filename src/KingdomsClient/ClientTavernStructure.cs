/*
 * Structure subclass that adds nothing beyond its vendor base.
 */
namespace KingdomsClient {
public class ClientTavernStructure : ClientTownVendorStructure {
    public ClientTavernStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) {
    }
}
}
