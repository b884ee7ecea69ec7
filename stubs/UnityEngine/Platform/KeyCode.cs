// Stand-in for UnityEngine.KeyCode (Unity engine): key identifiers.
namespace UnityEngine
{
	public enum KeyCode
	{
		Return = 13, Escape = 27, KeypadEnter = 271
	}
}
