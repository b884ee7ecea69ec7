/*
 * Quarry timing. Both methods take a base time in seconds from a structure setup and scale it by
 * the quarry's seasonal modifier. Extraction uses the setup of the deposit being worked, while
 * prospecting uses the quarry's own setup.
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientQuarryStructure : ClientStructure {
    public ClientQuarryStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }

    public override float
    ExtractionTime(SeasonType season, GridCellType extractableType = GridCellType.None) {
      var seasonModifier = ClientRealmState.SeasonalExtractionTimeModifier (season, GridCellType.Quarry);
      var extractionSeconds = 0;
      // Any type other than these four deposits, including the default None, leaves 0 seconds and
      // so returns 0.
      switch (extractableType) {
        case GridCellType.StoneDeposit:
          extractionSeconds = ClientRealmState.GetStructureSetup (GridCellType.StoneDeposit).ExtractionSeconds;
          break;
        case GridCellType.CoalDeposit:
          extractionSeconds = ClientRealmState.GetStructureSetup (GridCellType.CoalDeposit).ExtractionSeconds;
          break;
        case GridCellType.SilverDeposit:
          extractionSeconds = ClientRealmState.GetStructureSetup (GridCellType.SilverDeposit).ExtractionSeconds;
          break;
        case GridCellType.GoldDeposit:
          extractionSeconds = ClientRealmState.GetStructureSetup (GridCellType.GoldDeposit).ExtractionSeconds;
          break;
      }
      // For example, a deposit setup of 60 seconds with a season modifier of 1.5 returns 90.
      return extractionSeconds * seasonModifier;
    }

    public override float
    ProspectTime(SeasonType season) {
      var seasonModifier = ClientRealmState.SeasonalExtractionTimeModifier (season, GridCellType.Quarry);
      // Unlike extraction, prospect time does not depend on any deposit type.
      var prospectSeconds = ClientRealmState.GetStructureSetup (GridCellType.Quarry).ProspectTimeSeconds;
      return prospectSeconds * seasonModifier;
    }
  }
}
