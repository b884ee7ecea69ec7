// Stand-in for NGUI's UIGrid (NGUI 3.x UI library: lays its children out in a grid): not its code.
// Reposition puts the active children row by row, cellWidth apart, maxPerLine to a row (0: one row).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;

	public void Reposition()
	{
		int index = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			int x = maxPerLine > 0 ? index % maxPerLine : index;
			int y = maxPerLine > 0 ? index / maxPerLine : 0;
			child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, child.localPosition.z);
			++index;
		}
	}
}
