/// <summary>
/// Extension methods mapping each of nine ArtifactType values to its sprite name, its church header
/// and info localization IDs, and its PowerType. The three name lookups are fixed switches that
/// share one case list. GetPowerType works the other way round: it searches PowerType values and
/// asks each one for its artifact through PowerType.GetArtifactType.
/// </summary>
public static class ArtifactTypeInfo 
{
    public static string GetArtifactSpriteName(this ArtifactType artifactType)
    {
        switch (artifactType)
        {
            case ArtifactType.Blood:       return "RE_artifact_holy_blood";
            case ArtifactType.Chalice:     return "RE_artifact_challice";
            case ArtifactType.Cross:       return "RE_artifact_fragment_cross";
            case ArtifactType.IronCrown:   return "RE_artifact_iron_crown";
            case ArtifactType.Lance:       return "RE_artifact_lance";
            case ArtifactType.Nail:        return "RE_artifact_holy_nail";
            case ArtifactType.Robe:        return "RE_artifact_robe";
            case ArtifactType.ThornCrown:  return "RE_artifact_crown_thorns";
            case ArtifactType.Veil:        return "RE_artifact_veil";
            // Any value outside the nine listed cases gives null rather than a sprite name, so a
            // caller must check the result before loading a sprite.
            default:                       return null;
        }
    }

	public static LocalizedStringID GetArtifactNameStringID(this ArtifactType artifactType)
	{
		switch (artifactType)
		{
			case ArtifactType.Blood:       return LocalizedStringID.Church_Header_Artifact_Blood;
			case ArtifactType.Chalice:     return LocalizedStringID.Church_Header_Artifact_Chalice;
			case ArtifactType.Cross:       return LocalizedStringID.Church_Header_Artifact_Cross;
			case ArtifactType.IronCrown:   return LocalizedStringID.Church_Header_Artifact_IronCrown;
			case ArtifactType.Lance:       return LocalizedStringID.Church_Header_Artifact_Lance;
			case ArtifactType.Nail:        return LocalizedStringID.Church_Header_Artifact_Nail;
			case ArtifactType.Robe:        return LocalizedStringID.Church_Header_Artifact_Robe;
			case ArtifactType.ThornCrown:  return LocalizedStringID.Church_Header_Artifact_ThornCrown;
			case ArtifactType.Veil:        return LocalizedStringID.Church_Header_Artifact_Veil;
		// Unlisted values fall back to LocalizedStringID.None here, and the flavour lookup below
		// does the same.
		default:
			return LocalizedStringID.None;
		}
	}

	public static LocalizedStringID GetArtifactFlavourStringID(this ArtifactType artifactType)
	{
		switch (artifactType)
		{
		case ArtifactType.Blood:       return LocalizedStringID.Church_Info_Artifact_Blood;
		case ArtifactType.Chalice:     return LocalizedStringID.Church_Info_Artifact_Chalice;
		case ArtifactType.Cross:       return LocalizedStringID.Church_Info_Artifact_Cross;
		case ArtifactType.IronCrown:   return LocalizedStringID.Church_Info_Artifact_IronCrown;
		case ArtifactType.Lance:       return LocalizedStringID.Church_Info_Artifact_Lance;
		case ArtifactType.Nail:        return LocalizedStringID.Church_Info_Artifact_Nail;
		case ArtifactType.Robe:        return LocalizedStringID.Church_Info_Artifact_Robe;
		case ArtifactType.ThornCrown:  return LocalizedStringID.Church_Info_Artifact_ThornCrown;
		case ArtifactType.Veil:        return LocalizedStringID.Church_Info_Artifact_Veil;
		default:
			return LocalizedStringID.None;
		}
	}
    /// <summary>
    /// Reverse lookup that tries the PowerType values 0 through 9 in order and returns the first
    /// whose artifact matches. It therefore only finds powers in that range, and it returns
    /// PowerType.None for an artifact that no power maps to.
    /// </summary>
    public static PowerType GetPowerType(this ArtifactType artifactType)
    {
        for (int i = 0; i < 10; ++i)
        {
            PowerType powerType = (PowerType)i;
            if (powerType.GetArtifactType() == artifactType)
            {
                return powerType;
            }
        }

        return PowerType.None;
    }
}
