/*
 * Lets the player choose a lord name while a portrait preview renders beside it. Confirming, by
 * button or by the input's enter event relayed through NameSetupPanelBehaviour, sends a name
 * request, resets the name state to Unknown and sets m_nameSubmitted. Each frame update then waits
 * for the state to leave Unknown, and either shows a rejection message or accepts the name and
 * closes the panel. While a request is pending, the input is grey and both buttons are disabled.
 * Setup must run before the portrait renders, because it creates the render texture and the frame
 * update skips rendering while that is null.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class NameSetupPanel : GamePanel
	{
		private const int MinNameLength = 3;
		private const int MaxNameLength = 20;
		/// <summary>
		/// True from sending a name request until the frame in which the server's answer is read.
		/// While true, it blocks a second submission.
		/// </summary>
		private bool m_nameSubmitted;
		private readonly UILabel m_backgroundMessage;
		private readonly UIButton m_backButton;
		private readonly UIButton m_confirmButton;
		private readonly UIInput m_input;

		public NameSetupPanel(PanelManager panelManager) : base(panelManager, GamePanelType.NameSetupPanel, null)
		{
			var compositeImage = TransformHelpers.FindIncludingInactive(Transform, "CompositeImage");
			var uiRenderTexture = compositeImage.GetComponent<UITexture>();

			m_uiRenderTexture = uiRenderTexture;
			m_uiRenderTexture.material = Object.Instantiate(Resources.Load<Material>("Avatar/Materials/CompositeMaterial"));
			m_uiRenderTexture.mainTexture = m_renderTexture;

			SetTitle(LocalizedStringID.NameEntry_Title);
			InitialiseLabel("Message", LocalizedStringID.NameEntry_Text);
			m_backButton = InitialiseButton("Back", OnBackClicked);
			m_confirmButton = InitialiseButton("Confirm", OnConfirmClicked, OnConfirmClickedDisabled);
			m_backgroundMessage = InitialiseLabel("BackgroundMessage", LocalizedStringID.NameEntry_Message_EnterName);
			m_input = TransformHelpers.FindIncludingInactive(Transform, "NamePlate").GetComponent<UIInput>();
			// The input cannot exceed MaxNameLength, so in practice IsValidName only rejects names
			// that are too short.
			m_input.characterLimit = MaxNameLength;
			m_input.isSelected = true;
			// Hands this panel to the behaviour on the panel node, so that the input's enter
			// handler can reach OnNameEntered.
			TransformHelpers.FindIncludingInactive(Transform, "NameSetupPanel").GetComponent<NameSetupPanelBehaviour>().NameSetupPanel = this;
		}

		public void Setup()
		{
			CreateRenderTexture();
		}

		public void OnNameEntered()
		{
			// Deselects the input, then takes the same path as the confirm button, including its
			// validity check.
			m_input.isSelected = false;
			OnConfirmClicked(null);
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			// The placeholder message shows only while the typed label is empty.
			NGUITools.SetActive(m_backgroundMessage.gameObject, m_input.label.text.Length == 0);

			// Unknown is written just after the request is sent, so any other state seen here is
			// the answer to that request.
			if (m_nameSubmitted && ClientRealmState.AvatarSettings.NameState != KingdomsRealm.NameState.Unknown)
			{
				m_nameSubmitted = false;
				if (ClientRealmState.AvatarSettings.NameState == KingdomsRealm.NameState.Invalid)
					ClientRealmState.ShowMessage(LocalizedStringID.PLAYERNAME_IS_TAKEN, true, 0, true);
				else if (ClientRealmState.AvatarSettings.NameState == KingdomsRealm.NameState.Blacklisted)
					ClientRealmState.ShowMessage(LocalizedStringID.PLAYERNAME_IS_NOTPERMITTED, true, 0, true);
				else
				{
					// Accepted: commits the portrait settings, closes the panel, reports the name,
					// and for unregistered users stores it in the profile. The return skips the
					// button and portrait updates for the panel that just closed.
					ClientRealmState.SetPortraitSetup(PortraitSetupPanel.LastAppliedSettings);
					GamePanelManager.HideCurrentPanel();
					ClientRealmState.OnAvatarNameAccepted();

					if (!ClientRealm.IsRegistered)
					{
						ClientProfile.TrialUserLordName = m_input.label.text;
					}
					return;
				}
			}

			m_input.label.color = m_nameSubmitted ? Color.gray : Color.white;
			// Example: "Al" (2 characters) keeps confirm disabled. "Alf" enables it, unless a
			// request is still pending.
			m_confirmButton.isEnabled = IsValidName(m_input.label.text) && !m_nameSubmitted;
			m_backButton.isEnabled = !m_nameSubmitted;

			if (m_renderTexture != null)
			{
				PortraitGenerator.RenderPortrait(PortraitSetupPanel.LastAppliedSettings.AttributeValues, m_renderTexture);
			}
		}

		/// <summary>
		/// Clears the texture to transparent before handing it back. The field is then nulled so
		/// the next Setup creates a new texture.
		/// </summary>
		protected override void DestroyRenderTexture()
		{
			if (m_renderTexture != null)
			{
				RenderTexture.active = m_renderTexture;
				GL.Clear(true, true, Color.clear);
				RenderTexture.active = null;
				PortraitGenerator.Destroy(m_renderTexture);
				m_renderTexture = null;
			}
		}

		private void OnConfirmClicked(GameObject button)
		{
			if (IsValidName(m_input.value))
			{
				ClientRealmState.IssuePlayerNameRequest(m_input.value);
				// Set after the request is issued, so the frame update waits for a new answer
				// instead of reading a result left from before.
				ClientRealmState.AvatarSettings.NameState = KingdomsRealm.NameState.Unknown;
				m_nameSubmitted = true;
			}
		}

		/// <summary>
		/// Reuses an existing texture but clears it each time, so an old portrait does not show
		/// before the first new render.
		/// </summary>
		private void CreateRenderTexture()
		{
			if (m_renderTexture == null)
			{
				m_renderTexture = PortraitGenerator.CreateRenderTexture();
				m_uiRenderTexture.mainTexture = m_renderTexture;
			}

			RenderTexture.active = m_renderTexture;
			GL.Clear(true, true, Color.clear);
			RenderTexture.active = null;
		}

		/// <summary>
		/// Runs when the disabled confirm button is clicked. If the name is valid but a request is
		/// pending, neither message is shown.
		/// </summary>
		private void OnConfirmClickedDisabled(GameObject button)
		{
			if (m_input.label.text.Length == 0)
			{
				ClientRealmState.ShowMessage(LocalizedStringID.NameEntry_Message_EnterName, true, 0, true);
			}
			else if (IsValidName(m_input.value) == false)
			{
				ClientRealmState.ShowMessage(LocalizedStringID.NameEntry_Message_NameTooShort, true, 0, true);
			}
		}

		private void OnBackClicked(GameObject button)
		{
			// Closes this panel and returns to the setups group, opened on its portrait tab.
			GamePanelManager.HideCurrentPanel();
			m_input.isSelected = false;
			GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Portrait);
		}

		/// <summary>
		/// Both bounds are inclusive: 3 to 20 characters are accepted.
		/// </summary>
		private static bool IsValidName(string text)
		{
			return text.Length >= MinNameLength && text.Length <= MaxNameLength;
		}
	}
}
