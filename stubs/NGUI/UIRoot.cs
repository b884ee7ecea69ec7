// Stand-in for NGUI's UIRoot (NGUI 3.x UI library: the top of the UI, which sets its scale): not
// its code. The UI height is the screen height kept between minimumHeight and maximumHeight.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	public int activeHeight
	{
		get { return Mathf.Max(minimumHeight, Mathf.Min(Screen.height, maximumHeight)); }
	}

	/// <summary>UI units per pixel on a screen of the given height.</summary>
	public float GetPixelSizeAdjustment(int height)
	{
		return (float)activeHeight / height;
	}
}
