/*
 * Knights quarter structure that adds nothing to its base structure.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientKnightsQuarterStructure : ClientStructure {
    public ClientKnightsQuarterStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }
  }
}
