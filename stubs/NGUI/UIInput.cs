// Stand-in for NGUI's UIInput (NGUI 3.x UI library: a text entry field): not its code. It holds
// the typed value, cut to characterLimit, and shows it on its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int characterLimit;

	private string m_value = "";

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
