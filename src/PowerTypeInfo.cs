
public static class PowerTypeInfo
{
    /// <summary>
    /// The church artefact that unlocks each power, one artefact a power, so that
    /// ArtifactTypeInfo.GetPowerType gives the power back. None and Count have no artefact.
    /// </summary>
    public static ArtifactType GetArtifactType(this PowerType powerType)
    {
        switch (powerType)
        {
            case PowerType.LastStand:   return ArtifactType.Lance;
            case PowerType.Overwhelm:   return ArtifactType.ThornCrown;
            case PowerType.Reinforce:   return ArtifactType.Cross;
            case PowerType.Scout:       return ArtifactType.IronCrown;
            case PowerType.ShieldWall:  return ArtifactType.Robe;
            case PowerType.SlayThemAll: return ArtifactType.Chalice;
            case PowerType.Swarm:       return ArtifactType.Nail;
            case PowerType.TakeAim:     return ArtifactType.Veil;
            case PowerType.WarCry:      return ArtifactType.Blood;
            default:                    return ArtifactType.None;
        }
    }

    /// <summary>
    /// The battle icon of a power, e.g. "BA_power_warcry" for WarCry.
    /// </summary>
    public static string GetBattlePowerSpriteName(PowerType powerType)
    {
        return "BA_power_" + powerType.ToString().ToLowerInvariant();
    }

    /// <summary>
    /// The realm icon of a power, e.g. "RE_power_warcry" for WarCry.
    /// </summary>
    public static string GetRealmPowerSpriteName(PowerType powerType)
    {
        return "RE_power_" + powerType.ToString().ToLowerInvariant();
    }

    /// <summary>
    /// A power's name is its church battle order header, e.g. "Hymn for Might" for WarCry.
    /// </summary>
    public static LocalizedStringID GetNameLocalizedStringID(PowerType powerType)
    {
        switch (powerType)
        {
            case PowerType.LastStand:   return LocalizedStringID.Church_Header_BattleOrder_LastStand;
            case PowerType.Overwhelm:   return LocalizedStringID.Church_Header_BattleOrder_Overwhelm;
            case PowerType.Reinforce:   return LocalizedStringID.Church_Header_BattleOrder_Reinforce;
            case PowerType.Scout:       return LocalizedStringID.Church_Header_BattleOrder_Scout;
            case PowerType.ShieldWall:  return LocalizedStringID.Church_Header_BattleOrder_ShieldWall;
            case PowerType.SlayThemAll: return LocalizedStringID.Church_Header_BattleOrder_SlayThemAll;
            case PowerType.Swarm:       return LocalizedStringID.Church_Header_BattleOrder_Swarm;
            case PowerType.TakeAim:     return LocalizedStringID.Church_Header_BattleOrder_TakeAim;
            case PowerType.WarCry:      return LocalizedStringID.Church_Header_BattleOrder_WarCry;
            default:                    return LocalizedStringID.Church_Header_BattleOrder_None;
        }
    }

    /// <summary>
    /// None and Count have no description and give LocalizedStringID.None.
    /// </summary>
    public static LocalizedStringID GetDescriptionLocalizedStringID(PowerType powerType)
    {
        int position = OrderSetupPosition(powerType);
        return position < 0 ? LocalizedStringID.None : LocalizedStringID.OrderSetup_SlayThemAll_Description + position;
    }

    /// <summary>
    /// The description of a power's rank, rankIndex counting from 0 for rank 1.
    /// </summary>
    public static LocalizedStringID GetPowerRankDescriptionLocalizedStringID(PowerType powerType, int rankIndex)
    {
        int position = OrderSetupPosition(powerType);
        return position < 0 ? LocalizedStringID.None : LocalizedStringID.OrderSetup_SlayThemAll_Rank1 + 3 * position + rankIndex;
    }

    /// <summary>
    /// The position of a power in the order setup strings' run, or -1 for None and Count.
    /// </summary>
    static int OrderSetupPosition(PowerType powerType)
    {
        switch (powerType)
        {
            case PowerType.SlayThemAll: return 0;
            case PowerType.LastStand:   return 1;
            case PowerType.WarCry:      return 2;
            case PowerType.Reinforce:   return 3;
            case PowerType.Swarm:       return 4;
            case PowerType.ShieldWall:  return 5;
            case PowerType.TakeAim:     return 6;
            case PowerType.Scout:       return 7;
            case PowerType.Overwhelm:   return 8;
            default:                    return -1;
        }
    }
}
