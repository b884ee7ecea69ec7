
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
}
