// Stand-in for NGUI's TweenColor (NGUI 3.x UI library: fades a widget's colour): not its code.
// Nothing fades; value is the colour of the widget on the same object.
using UnityEngine;

public class TweenColor : MonoBehaviour
{
	private Color m_value = Color.white;

	public Color value
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			return widget != null ? widget.color : m_value;
		}
		set
		{
			m_value = value;
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.color = value;
			}
		}
	}
}
