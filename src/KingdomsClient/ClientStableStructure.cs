/*
 * Stable structure that adds nothing to its base.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientStableStructure : ClientStructure {
    public ClientStableStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }
  }
}
