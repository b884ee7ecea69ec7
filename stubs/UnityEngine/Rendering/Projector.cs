// Stand-in for UnityEngine.Projector (Unity engine): a projector's settings, kept; nothing is projected.
namespace UnityEngine
{
	public sealed class Projector : Behaviour
	{
		public Material material { get; set; }
		public float orthographicSize { get; set; } = 10f;
	}
}
