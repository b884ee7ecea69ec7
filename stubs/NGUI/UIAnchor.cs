// Stand-in for NGUI's UIAnchor (NGUI 3.x UI library: pins an object to a side of the screen): not
// its code. It holds the side and offset; no anchoring is done.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center
	}

	public Vector2 pixelOffset;
}
