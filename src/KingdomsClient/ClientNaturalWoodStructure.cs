/*
 * Natural wood structure that adds nothing to its base.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientNaturalWoodStructure : ClientStructure {
    public ClientNaturalWoodStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }
  }
}
