// Stand-in for NGUI's UICamera (NGUI 3.x UI library: sends touch and mouse events to the UI): not
// its code. No input is read here; it holds the last event's details and takes the layers the UI
// shows and takes input on (VisibleLayer, InputLayer: the game's addition to NGUI).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse
	}

	public static Vector2 lastTouchPosition;
	public static int currentTouchID = -1;
	public static ControlScheme currentScheme = ControlScheme.Mouse;
	/// <summary>The object under the finger (where a drag ends).</summary>
	public static GameObject hoveredObject;
	/// <summary>Gets the events that no UI object takes.</summary>
	public static GameObject fallThrough;
	/// <summary>The camera of the UI that sends the events: the first UICamera enabled.</summary>
	public static Camera currentCamera;

	public static string InputLayer { get; set; }

	/// <summary>Shows only this layer.</summary>
	public static string VisibleLayer
	{
		set { }
	}

	public static void AddVisibleLayer(string layer)
	{
	}

	public static void RemoveVisibleLayer(string layer)
	{
	}

	private void OnEnable()
	{
		if (currentCamera == null)
		{
			currentCamera = GetComponent<Camera>();
		}
	}
}
