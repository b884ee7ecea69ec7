/*
 * Natural silver structure that adds nothing to its base structure.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientNaturalSilverStructure : ClientStructure {
    public ClientNaturalSilverStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }
  }
}
