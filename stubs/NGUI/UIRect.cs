// Stand-in for NGUI's UIRect (NGUI 3.x UI library: base of widgets and panels): not its code.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	/// <summary>The nearest UIRect on the objects above this one, or null.</summary>
	public UIRect parent
	{
		get
		{
			Transform t = transform.parent;
			while (t != null)
			{
				UIRect rect = t.GetComponent<UIRect>();
				if (rect != null)
				{
					return rect;
				}
				t = t.parent;
			}
			return null;
		}
	}
}
