/*
 * Shows a warning that the user must close, with accept and cancel buttons. Setup sets the text,
 * stores the callbacks and picks which buttons appear; Setup must be called before each showing. A
 * click hides the panel first and then runs the stored callback, if any.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class WarningPanel : GamePanel
	{
		//
		// Members
		//

		private UIButtonClick.Clicked m_onAccept;

		private UIButtonClick.Clicked m_onCancel;


		// NGUI
		private readonly UILabel    m_textLabel;

		private readonly UIButton   m_acceptButton;

		private readonly UIButton   m_cancelButton;


		//
		// Properties
		//

		public override bool UserMustClose { get { return true; } }


		//
		// Constructor
		//

		public WarningPanel(PanelManager panelManager) : base(panelManager, GamePanelType.WarningPanel)
		{
			SetTitle(LocalizedStringID.Warning_Title);

			// NGUI
			m_textLabel = GetLabel("Info");
			m_acceptButton = InitialiseButton("Accept", OnAcceptClicked, null, LocalizedStringID.Structure_Action_Accept);
			m_cancelButton = InitialiseButton("Cancel", OnCancelClicked);
		}


		//
		// Methods
		//

		public void Setup(string text, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel = null, LocalizedStringID message = LocalizedStringID.None)
		{
			m_onAccept = onAccept;
			m_onCancel = onCancel;

			if (message != LocalizedStringID.None)
			{
				// An extra localized message is appended after a blank line.
				text = text + "\n\n" + this.LanguageManager.GetLocalizedString(message);
			}

			m_textLabel.text = text;
			// Accept appears only with an accept callback. Cancel appears when there is no accept
			// or when a cancel callback is given, so at least one button always shows. (text,
			// null) shows cancel only, (text, a) accept only, and (text, a, c) both.
			NGUITools.SetActive(m_acceptButton.gameObject, onAccept != null);
			NGUITools.SetActive(m_cancelButton.gameObject, (onAccept == null) || (onCancel != null));
		}

		public void Setup(LocalizedStringID text, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel = null, LocalizedStringID message = LocalizedStringID.None)
		{
			Setup(this.LanguageManager.GetLocalizedString(text), onAccept, onCancel, message);
		}

		private void OnAcceptClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			if (m_onAccept != null)
			{
				m_onAccept(button);
			}
		}

		private void OnCancelClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			if (m_onCancel != null)
			{
				m_onCancel(button);
			}
		}
	}
}
