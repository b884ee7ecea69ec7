public static class QualityTypeInfo
{
	/// <summary>
	/// The presets made for one device (iPad, iPhone, WebGL); they are not levels of the options
	/// list, so they have no quality index.
	/// </summary>
	public static bool IsCustomQuality(this QualityType quality)
	{
		return quality >= QualityType.iPad2 && quality <= QualityType.WebGL;
	}

	public static bool IsWindows(this QualityType quality)
	{
		return quality >= QualityType.Windows0VeryHigh && quality <= QualityType.Windows4VeryLow;
	}
}
