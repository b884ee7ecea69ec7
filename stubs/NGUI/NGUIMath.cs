// Stand-in for NGUI's NGUIMath (NGUI 3.x UI library: UI maths helpers): not its code.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// Moves the widget's edge (or corner) at the pivot by (x, y), keeps the size at least
	/// minWidth by minHeight by moving that same edge, and shifts the object so the other edges stay put.
	/// </summary>
	public static void ResizeWidget(UIWidget w, UIWidget.Pivot pivot, float x, float y, int minWidth, int minHeight)
	{
		Vector4 d = w.drawingDimensions;
		float left = d.x, bottom = d.y, right = d.z, top = d.w;
		int p = (int)pivot;
		int column = p % 3;
		int row = p / 3;

		if (column == 0) left += x; else if (column == 2) right += x;
		if (row == 2) bottom += y; else if (row == 0) top += y;

		float newWidth = Mathf.Max(right - left, minWidth);
		float newHeight = Mathf.Max(top - bottom, minHeight);
		if (column == 0) left = right - newWidth; else right = left + newWidth;
		if (row == 2) bottom = top - newHeight; else top = bottom + newHeight;

		Vector2 po = w.pivotOffset;
		Vector3 shift = new Vector3(left + po.x * newWidth, bottom + po.y * newHeight, 0f);
		Transform t = w.transform;
		t.localPosition += t.localRotation * Vector3.Scale(shift, t.localScale);
		w.width = Mathf.RoundToInt(newWidth);
		w.height = Mathf.RoundToInt(newHeight);
	}
}
