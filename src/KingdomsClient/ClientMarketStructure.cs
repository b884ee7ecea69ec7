/*
 * Market vendor whose production bonus is the realm state's full-skilled-workers exchange bonus,
 * queried with null.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientMarketStructure : ClientTownVendorStructure {
    public ClientMarketStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }

    public override int ProductionBonus { get { return RealmState.MarketExchangeFullSkilledWorkersBonusPercent(null); } }
  }
}
