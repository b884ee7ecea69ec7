// Stand-in for NGUI's UIPanel (NGUI 3.x UI library: groups widgets into draw calls): not its code.
// It holds alpha, depth and clipping; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	public float alpha { get; set; } = 1f;
	public int depth { get; set; }
	public UIDrawCall.Clipping clipping { get; set; } = UIDrawCall.Clipping.None;

	/// <summary>Height of the UI the panel is in: the UIRoot's height, or the screen's.</summary>
	public float height
	{
		get
		{
			UIRoot root = GetComponentInParent<UIRoot>();
			return root != null ? root.activeHeight : Screen.height;
		}
	}

	/// <summary>No draw calls exist, so there are no lists to release.</summary>
	public static void ReleaseLists()
	{
	}

	public void SetDirty()
	{
	}

	public void UpdateWidgets(bool force)
	{
	}

	public void Update()
	{
	}
}
