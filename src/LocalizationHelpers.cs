using KingdomsClient;
using KingdomsRealm;

public static class LocalizationHelpers
{
	/// <summary>
	/// Two-letter code of the language chosen in the profile: "en", "fr", "de" or "es"; English
	/// when none is chosen.
	/// </summary>
	public static string GetShortClientLanguage()
	{
		switch (ClientProfile.Language)
		{
			case Language.French:
				return "fr";
			case Language.German:
				return "de";
			case Language.Spanish:
				return "es";
			default:
				return "en";
		}
	}

	/// <summary>
	/// The flooded message reads as ice when the cell's water is frozen: breakable ice gives the
	/// frozen message, thicker ice the thick ice one. Every other label is kept.
	/// </summary>
	public static LocalizedStringID SeasonalTranslation(LocalizedStringID label, GridCell cell)
	{
		if (label == LocalizedStringID.Building_Message_Flooded && cell != null && cell.IsIce)
		{
			return cell.IsBreakableIce ? LocalizedStringID.Building_Message_Frozen : LocalizedStringID.Building_Message_ThickIce;
		}
		return label;
	}
}
