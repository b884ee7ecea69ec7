/*
 * Adds nothing to ClientStructure; its protected constructor limits creation to subclasses.
 */
using UnityEngine;

namespace KingdomsClient {
public class ClientTownResidenceStructure : ClientStructure {
    protected ClientTownResidenceStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) {
    }
}
}
