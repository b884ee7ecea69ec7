/*
 * Shows the address a verification email was sent to and lets the user resend it or go back. The
 * constructor localizes the labels and wires both buttons. Setup supplies the Login and the
 * address, and must run before the first PanelFrameStepUpdate, which reads m_login. A resend click
 * calls Login.ResendEmailVerification with OnEmailResendResponse as its callback. While that
 * request is pending, or a message box is up, both buttons are disabled each frame.
 */
using KingdomsClient;
using UnityEngine;

namespace KingdomsClient
{
	public class VerifyEmailPanel : GamePanel
	{
		/// <summary>
		/// True from a resend click until its response callback runs; while true, both buttons stay
		/// disabled.
		/// </summary>
		private bool m_waitingEmailResend = false;
		private Login m_login;
		/// <summary>
		/// Holds the address passed to Setup so the resend request uses that value rather than
		/// reading it back from the label.
		/// </summary>
		private string m_originalEmail;

		private readonly UILabel m_emailLabel;

		public VerifyEmailPanel(PanelManager panelManager)
			:base(panelManager, GamePanelType.VerifyEmailPanel, null)
		{
			var titleLabel = TransformHelpers.FindIncludingInactive(Transform, "TitleLabel").GetComponent<UILabel>();
			titleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.VerifyEmail_Title);

			var messageLabel = TransformHelpers.FindIncludingInactive(Transform, "MessageLabel").GetComponent<UILabel>();
			messageLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.VerifyEmail_Description);

			m_emailLabel = TransformHelpers.FindIncludingInactive(Transform, "EmailLabel").GetComponent<UILabel>();

			var resendButton = TransformHelpers.FindIncludingInactive(Transform, "ResendButton").GetComponent<UIButton>();
			var resendLabel = NGUIHelpers.GetLabel(resendButton, "ResendLabel");
			resendLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.VerifyEmail_Action);
			resendButton.GetComponent<UIButtonClick>().OnClicked = OnResendEmailButtonClicked;
			NGUITools.SetActive(resendButton.gameObject, true);

			var backButton = TransformHelpers.FindIncludingInactive(Transform, "Back");
			backButton.GetComponent<UIButtonClick>().OnClicked = OnBackButtonClicked;
		}
		
		/// <summary>
		/// Looks up both buttons by name again on every frame instead of caching them.
		/// </summary>
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			var resendButton = TransformHelpers.FindIncludingInactive(Transform, "ResendButton").GetComponent<UIButton>();
			resendButton.isEnabled = !m_waitingEmailResend && !m_login.IsMessageBoxVisible;

			var backButton = TransformHelpers.FindIncludingInactive(Transform, "Back").GetComponent<UIButton>();
			backButton.isEnabled = !m_waitingEmailResend && !m_login.IsMessageBoxVisible;
		}

		public void Setup(Login login, string email)
		{
			m_login = login;
			m_originalEmail = m_emailLabel.text = email;
			// Clearing the flag here lets a reused panel start with its buttons enabled even if an
			// earlier resend never answered.
			m_waitingEmailResend = false;
		}

		private void OnResendEmailButtonClicked(GameObject button)
		{
			m_login.ResendEmailVerification(m_originalEmail, OnEmailResendResponse);
			m_waitingEmailResend = true;
		}

		private void OnBackButtonClicked(GameObject button)
		{
			m_login.HideCurrentPanel(true);
		}

		private void OnEmailResendResponse()
		{
			m_waitingEmailResend = false;
		}
	}
}
