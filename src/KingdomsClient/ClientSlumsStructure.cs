/*
 * Slums, a town residence that adds nothing to its base class.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientSlumsStructure : ClientTownResidenceStructure {
    public ClientSlumsStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }
  }
}
