// Stand-in for UnityEngine.Input (Unity engine): there is no device; no key, button or touch is ever down.
namespace UnityEngine
{
	public sealed class Input
	{
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
	}
}
