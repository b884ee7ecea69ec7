/*
 * Natural stone structure that adds nothing to its base structure.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientNaturalStoneStructure : ClientStructure {
    public ClientNaturalStoneStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }
  }
}
