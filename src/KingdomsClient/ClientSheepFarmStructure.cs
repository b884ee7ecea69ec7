/*
 * Sheep farm structure that adds nothing to its base.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientSheepFarmStructure : ClientStructure {
    public ClientSheepFarmStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }
  }
}
