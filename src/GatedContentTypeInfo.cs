/// <summary>
/// Answers three yes-or-no questions about gated content: whether a kind can be unlocked at all,
/// whether it is a regional renown gate, and whether it is one of the master types. The three
/// checks are independent switches with no shared state.
/// </summary>
public static class GatedContentTypeInfo
{
    /// <summary>
    /// Defaults to true: only GoldReward and Cathedral are excluded, so any value not listed here
    /// counts as unlockable.
    /// </summary>
    public static bool CanBeUnlocked (this GatedContentType type)
    {
        switch (type)
        {
            case GatedContentType.GoldReward:
            case GatedContentType.Cathedral:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Only Region2Renown through Region6Renown count as renown gates; every other value gives
    /// false.
    /// </summary>
    public static bool IsRenown(this GatedContentType type)
    {
        switch (type)
        {
            case GatedContentType.Region2Renown:
            case GatedContentType.Region3Renown:
            case GatedContentType.Region4Renown:
            case GatedContentType.Region5Renown:
            case GatedContentType.Region6Renown:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike the other two checks, this is not an extension method, so it is called as
    /// GatedContentTypeInfo.IsMaster(type). The fifteen master types listed give true, and
    /// everything else gives false.
    /// </summary>
    public static bool IsMaster(GatedContentType type)
    {
        switch (type)
        {
            case GatedContentType.MasterOverseer:
            case GatedContentType.MasterPriest:
            case GatedContentType.MasterSeaCaptain:
            case GatedContentType.MasterRecruitingSergeant:
            case GatedContentType.MasterSurveyor:
            case GatedContentType.MasterFrenchCarpenter:
            case GatedContentType.MasterFerryman:
            case GatedContentType.MasterBrewer:
            case GatedContentType.MasterPictWarchief:
            case GatedContentType.MasterGambler:
            case GatedContentType.MasterKnightInstructor:
            case GatedContentType.MasterIrrigator:
            case GatedContentType.MasterBishop:
            case GatedContentType.MasterHunter:
            case GatedContentType.MasterShepherd: 
                return true;
        }

        return false;
    }
}
