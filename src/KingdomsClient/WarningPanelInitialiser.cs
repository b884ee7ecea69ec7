/*
 * Builds a warning panel from either ready-translated text or a localized string ID, plus accept
 * and cancel callbacks and a message ID. Initialise picks the matching WarningPanel.Setup
 * overload.
 */
using System;

namespace KingdomsClient
{
	public class WarningPanelInitialiser : GamePanelInitialiser
	{
		private readonly LocalizedStringID m_message;

		private readonly LocalizedStringID m_text;
		private readonly string m_translatedText;

		private readonly UIButtonClick.Clicked m_onAccept;
		private readonly UIButtonClick.Clicked m_onCancel;
		
		/// <summary>
		/// Text given as a string sets m_text to LocalizedStringID.None, so only m_translatedText
		/// carries the content.
		/// </summary>
		public WarningPanelInitialiser(string text, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel, LocalizedStringID message)
		{
			m_translatedText = text;
			m_onAccept = onAccept;
			m_onCancel = onCancel;
			m_message = message;
			m_text = LocalizedStringID.None;
		}

		/// <summary>
		/// Leaves m_translatedText null so that Initialise takes the localized-ID branch.
		/// </summary>
		public WarningPanelInitialiser(LocalizedStringID text, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel, LocalizedStringID message)
		{
			m_translatedText = null;
			m_onAccept = onAccept;
			m_onCancel = onCancel;
			m_message = message;
			m_text = text;
		}
		
		public override bool Initialise(GamePanel panel)
		{
			// An empty string passed to the string constructor also takes this branch and uses
			// m_text, which is None in that case.
			if (String.IsNullOrEmpty(m_translatedText))
			{
				(panel as WarningPanel).Setup(m_text, m_onAccept, m_onCancel, m_message);
			}
			else
			{
				(panel as WarningPanel).Setup(m_translatedText, m_onAccept, m_onCancel, m_message);
			}
			return true;
		}
	}
}
