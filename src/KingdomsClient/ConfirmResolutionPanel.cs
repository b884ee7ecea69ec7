/*
 * Confirms a screen resolution change with a 15-second countdown; Confirm keeps the change, while
 * Exit or the timer running out reverts it.
 */
using KingdomsClient;
using UnityEngine;

namespace KingdomsClient {
	
	public class ConfirmResolutionPanel : GamePanel {
		private const int CountDownSeconds = 15;
		
		private readonly UILabel m_countdownLabel;
		
		private float m_remainingTime;
		
		public ConfirmResolutionPanel(PanelManager panelManager) : base(panelManager, GamePanelType.ConfirmResolutionPanel) {
			SetTitle(LocalizedStringID.Options_Header_ScreenResolution);
			
			InitialiseLabel("Message", LocalizedStringID.Options_ScreenResolution_Description);

			InitialiseButton("Exit", OnExitClicked);
			InitialiseButton("Confirm", OnConfirmClicked);
			
			m_countdownLabel = GetLabel("CountDown");
		}
		
		/// <summary>
		/// Must run each time the panel opens: with m_remainingTime left at 0, the first update
		/// reverts at once.
		/// </summary>
		public void Setup()
		{
			m_remainingTime = CountDownSeconds;
		}
		
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);
			
			// Counts down by Unity's frame time and is clamped at zero; the label rounds up, so
			// 14.2 seconds shows 15.
			m_remainingTime = Mathf.Max(0, m_remainingTime - Time.deltaTime);
			
			m_countdownLabel.text = Mathf.CeilToInt(m_remainingTime).ToString();
			
			// Running out acts like pressing Exit, so the resolution is reverted.
			if (m_remainingTime <= 0f) {
				OnExitClicked(null);
			}
		}
		
		private void OnExitClicked(GameObject button)
		{
			m_panelManager.HideCurrentPanel(false);
			Client.Instance.RevertResolutionChanges();
		}
		
		private void OnConfirmClicked(GameObject button)
		{
			m_panelManager.HideCurrentPanel(false);
			Client.Instance.ConfirmResolutionChanges();
		}
	}
}
