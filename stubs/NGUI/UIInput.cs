// Stand-in for NGUI's UIInput (NGUI 3.x UI library: a text entry field): not its code. It holds
// the typed value, cut to characterLimit, and shows it on its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public int characterLimit;

	private string m_value = "";
	private UILabel m_label;

	/// <summary>The label showing the value. A prefab links the input's own child label; the scene and
	/// prefab files can't link objects, so when none is set it is the first label below the input.</summary>
	public UILabel label
	{
		get
		{
			if (m_label == null) m_label = GetComponentInChildren<UILabel>(true);
			return m_label;
		}
		set { m_label = value; }
	}

	public bool isSelected { get; set; }

	public string value
	{
		get { return m_value; }
		set
		{
			m_value = value ?? "";
			if (characterLimit > 0 && m_value.Length > characterLimit)
			{
				m_value = m_value.Substring(0, characterLimit);
			}
			if (label != null)
			{
				label.text = m_value;
			}
		}
	}
}
