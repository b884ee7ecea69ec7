/*
 * Pairs a button with a label found by name beneath it, so callers can change the shown cost
 * through SetValue.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class UICostButton
	{
		public readonly UIButton Button;
		private readonly UILabel m_valueLabel;

		public UICostButton(UIButton button, string valueLabel)
		{
			Button = button;
			m_valueLabel = TransformHelpers.FindIncludingInactive(button.transform, valueLabel).GetComponent<UILabel>();
		}

		public void SetValue(string text)
		{
			m_valueLabel.text = text;
		}
	}
}
