// Stand-in for UnityEngine.Light (Unity engine): a light's settings, kept; nothing is lit.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public LightShadows shadows { get; set; } = LightShadows.None;
	}

	public enum LightShadows
	{
		None = 0,
		Soft = 2
	}
}
