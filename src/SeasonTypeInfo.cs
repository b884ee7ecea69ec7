using System;

public static class SeasonTypeInfo
{
	/// <summary>
	/// Indexed by SeasonType: summer, autumn, winter, spring, then None for a realm whose season
	/// is not known yet. Scene and light names are built from these, e.g. "RE_Winter_HQ" or
	/// "Directional light Winter".
	/// </summary>
	public static readonly string[] SeasonNames = {
		"Summer",
		"Autumn",
		"Winter",
		"Spring",
		"None",
	};

	public static string SeasonName(this SeasonType season)
	{
		return SeasonNames[(int)season];
	}

	/// <summary>
	/// The season whose name appears as a part of the scene name between underscores, e.g.
	/// "BA_village_Autumn_HQ" gives Autumn; None if no part is a season.
	/// </summary>
	public static SeasonType GetSeason(string sceneName)
	{
		string[] parts = sceneName.Split('_');
		for (int i = 0; i < SeasonNames.Length; ++i)
		{
			if (Array.IndexOf(parts, SeasonNames[i]) >= 0)
			{
				return (SeasonType)i;
			}
		}
		return SeasonType.None;
	}
}
