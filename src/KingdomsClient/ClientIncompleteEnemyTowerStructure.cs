/*
 * Incomplete enemy tower structure with no behaviour beyond its base structure.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientIncompleteEnemyTowerStructure : ClientStructure {
    public ClientIncompleteEnemyTowerStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }
  }
}
