// Stand-in for NGUI's UIScrollView (NGUI 3.x UI library: a clipped panel whose content scrolls):
// not its code. There is no layout, so the content never needs moving back within bounds.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar verticalScrollBar;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>Returns whether the content had to move; without layout it never does.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		return RestrictWithinBounds(instant, true, true);
	}

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		return false;
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
	}

	/// <summary>Scrolls back to the start: the scroll bar goes to 0.</summary>
	public void ResetPosition()
	{
		if (verticalScrollBar != null)
		{
			verticalScrollBar.value = 0f;
		}
	}

	public void UpdatePosition()
	{
	}
}
