/*
 * Invader camp that reads fields packed into the grid cell's Invader value. The tribute cost is in
 * the low 12 bits, a percentage in bits 16 to 23, and a mission number in bits 24 to 31 that is
 * appended to "Invader".
 */
using UnityEngine;

namespace KingdomsClient {
  public class ClientInvaderCampStructure : ClientStructure {
    public ClientInvaderCampStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) { }

    public int
    TributeCost {
      get {
        var tributeCost = (int) (GridCell.Invader & (0xFFFUL));
        // An active advisor lowers the cost by its political percent; for example, 500 at 20
        // percent gives 400.
        var advisorMultiplier = RealmState.HasActiveAdvisor ? 1f - RealmState.BattleSystemSettings.GetAdvisorEffectPercent (AdvisorEffectType.Political) / 100.0f : 1f;
        return (int) (tributeCost * advisorMultiplier);
      }
    }

    public int
    Percentage {
      get { return (int) ((GridCell.Invader >> (16)) & (0xFFUL)); }
    }

    public string
    Mission {
      get { return "Invader" + ((GridCell.Invader >> 24) & 0xFFUL); }
    }
  }
}
