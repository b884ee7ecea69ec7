/// <summary>
/// Extension method that maps a mission type to its difficulty. Normal, Challenging and Brutal map
/// one-to-one, and any other mission type falls back to Normal.
/// </summary>
public static class MissionTypeInfo
{
    public static DifficultyType GetDifficulty(this MissionType missionType)
    {
        switch (missionType)
        {
            case MissionType.Normal:
                return DifficultyType.Normal;
            case MissionType.Challenging:
                return DifficultyType.Challenging;
            case MissionType.Brutal:
                return DifficultyType.Brutal;
            default:
                return DifficultyType.Normal;
        }
    }
}
