/*
 * Structure type that only forwards construction to ClientStructure and adds no behaviour.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient {
public class ClientWoodCutterStructure : ClientStructure {
        
    public ClientWoodCutterStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) {
    }
}
}
