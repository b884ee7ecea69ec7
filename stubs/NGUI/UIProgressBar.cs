// Stand-in for NGUI's UIProgressBar (NGUI 3.x UI library: a bar showing a 0-1 value): not its
// code. Setting a new value calls onChange, with current set to this bar meanwhile.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange is running.</summary>
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private float m_value = 1f;

	public float value
	{
		get { return m_value; }
		set
		{
			float clamped = Mathf.Clamp01(value);
			if (clamped == m_value)
			{
				return;
			}
			m_value = clamped;
			UIProgressBar previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = previous;
			}
		}
	}

	/// <summary>Nothing is drawn, so there is nothing to bring up to date.</summary>
	public void ForceUpdate()
	{
	}
}
