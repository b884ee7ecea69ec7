/*
 * Mansion, a town residence that adds nothing to its base class.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientMansionStructure : ClientTownResidenceStructure {
    public ClientMansionStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }
  }
}
