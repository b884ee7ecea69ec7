using System;

namespace KingdomsClient
{
	/// <summary>
	/// The player's options as one value: language, quality and resolution indices, music and
	/// sound volume in percent, full screen and vsync. A copy is edited on its own, and two
	/// settings are equal when every value is.
	/// </summary>
	public struct OptionsSettings
	{
		public int LanguageIndex;
		public int QualityIndex;
		public int ResolutionIndex;
		public int MusicPercent;
		public int SoundPercent;
		public bool FullScreen;
		public bool VSync;

		public OptionsSettings(int languageIndex, int qualityIndex, int resolutionIndex, int musicPercent, int soundPercent, bool fullScreen, bool vSync)
		{
			LanguageIndex = languageIndex;
			QualityIndex = qualityIndex;
			ResolutionIndex = resolutionIndex;
			MusicPercent = musicPercent;
			SoundPercent = soundPercent;
			FullScreen = fullScreen;
			VSync = vSync;
		}

		public static bool operator ==(OptionsSettings a, OptionsSettings b)
		{
			return a.LanguageIndex == b.LanguageIndex && a.QualityIndex == b.QualityIndex && a.ResolutionIndex == b.ResolutionIndex
				&& a.MusicPercent == b.MusicPercent && a.SoundPercent == b.SoundPercent && a.FullScreen == b.FullScreen && a.VSync == b.VSync;
		}

		public static bool operator !=(OptionsSettings a, OptionsSettings b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is OptionsSettings && this == (OptionsSettings)obj;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(LanguageIndex, QualityIndex, ResolutionIndex, MusicPercent, SoundPercent, FullScreen, VSync);
		}
	}
}
