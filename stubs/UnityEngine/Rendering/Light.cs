// Stand-in for UnityEngine.Light (Unity engine): a light's settings, kept; nothing is lit.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float bounceIntensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public LightShadows shadows { get; set; } = LightShadows.None;
		public float shadowStrength { get; set; } = 1f;
		public float shadowBias { get; set; } = 0.05f;
		public float shadowNormalBias { get; set; } = 0.4f;
		public int cullingMask { get; set; } = -1;
		public Texture cookie { get; set; }
		public float cookieSize { get; set; } = 10f;
		public LightRenderMode renderMode { get; set; }
	}

	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2
	}

	public enum LightRenderMode
	{
		Auto = 0,
		ForcePixel = 1,
		ForceVertex = 2
	}
}
