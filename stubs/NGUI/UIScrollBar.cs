// Stand-in for NGUI's UIScrollBar (NGUI 3.x UI library: a slider whose thumb has a size): not its
// code.
using UnityEngine;

public class UIScrollBar : UISlider
{
	private float m_barSize = 1f;

	public float barSize { get { return m_barSize; } set { m_barSize = Mathf.Clamp01(value); } }
}
