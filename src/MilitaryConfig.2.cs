using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// The part of MilitaryConfig that reads the realm's gated content.
/// </summary>
public partial class MilitaryConfig
{
    /// <summary>
    /// The army grid slots whose gate is still locked.
    /// </summary>
    public static IntVector2[] GetLockedArmySlots(GatedContent gatedContent)
    {
        List<IntVector2> lockedSlots = new List<IntVector2>();
        for (int x = 0; x < BattleSystemSetup.ArmySlotCountX; x++)
        {
            for (int y = 0; y < BattleSystemSetup.ArmySlotCountY; y++)
            {
                GatedContentType gate = GetGatedContentTypeForSlot(new Vector2D(x, y));
                if (gate != GatedContentType.Count && !gatedContent.IsUnlocked(gate))
                    lockedSlots.Add(new IntVector2(x, y));
            }
        }
        return lockedSlots.ToArray();
    }
}
