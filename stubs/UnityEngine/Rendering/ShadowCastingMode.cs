// Stand-in for UnityEngine.Rendering.ShadowCastingMode (Unity engine).
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1
	}
}
