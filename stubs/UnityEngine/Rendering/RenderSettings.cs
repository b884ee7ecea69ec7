// Stand-in for UnityEngine.RenderSettings and QualitySettings (Unity engine): scene render and quality
// settings, kept as set.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public sealed class RenderSettings
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float ambientIntensity { get; set; } = 1f;
	}

	public sealed class QualitySettings
	{
		static int s_level = 3;
		static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		/// <summary>
		/// Only the clamped index is stored, and the flag is ignored; the other properties below
		/// keep their values, while Unity switches them all to that level's settings.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Mathf.Clamp(index, 0, s_names.Length - 1); }
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		public static int masterTextureLimit { get; set; }
		public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
		public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
		public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
		public static float shadowDistance { get; set; } = 150f;
		public static int shadowCascades { get; set; } = 4;
		public static float shadowCascade2Split { get; set; } = 0.333333f;
		public static Vector3 shadowCascade4Split { get; set; } = new Vector3(0.0667f, 0.2f, 0.4667f);
	}

	public enum FogMode
	{
		ExponentialSquared = 3
	}

	public enum BlendWeights
	{
		OneBone = 1,
		FourBones = 4
	}

	public enum ShadowProjection
	{
		StableFit = 1
	}
}
