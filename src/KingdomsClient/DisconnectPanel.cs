/*
 * Shows a panel that the user must close, which pauses the game and lets the player reconnect to
 * the realm. While the panel shows, frame updates freeze time and take the exclusive-panel count
 * once. They give it back once when the panel starts hiding, guarded by m_show. Clicking continue
 * greys the button and resumes time. It then starts a two-step countdown in the frame update,
 * which ends with a screenshot, a reconnect request and the background hidden.
 */
using UnityEngine;


namespace KingdomsClient
{
public class DisconnectPanel : GamePanel
{
	public DisconnectPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.DisconnectPanel)
	{
		m_button = InitialiseButton("ConfirmReconnect", OnContinueClicked, null, LocalizedStringID.Continue_Action_Realm);
	}
	
	public override bool UserMustClose { get { return true; } }
	
	public override void Show(bool fade = false)
	{
		ClientRealmState.SaveRealmCamera();
		// The fade argument is ignored; this panel always fades in.
		base.Show (true);
	}

	public override void PanelFrameStepUpdate(float deltaTime)
	{
		if (m_state == StateType.Visible)
		{
			Time.timeScale = 0;
		}
		else if (m_state == StateType.Showing)
		{
			// m_show pairs this increment with the single decrement in the hiding branch, even
			// across many frames in each state.
			if (!m_show)
			{
				m_show = true;
				GamePanelManager.UIManager.SelectionHighlight.Hide();
				GamePanelManager.ExclusivePanel++;
			}
		}
		else if(m_state == StateType.Hiding)
		{
			if(m_show)
			{
				m_show = false;
				GamePanelManager.ExclusivePanel--;
			}
		}

		// Zero means no countdown is running. After a click sets it to 2, the screenshot and
		// reconnect request happen on the second update that follows.
		if (m_updatingTimesBeforeUpdate != 0)
		{
			--m_updatingTimesBeforeUpdate;
			if (m_updatingTimesBeforeUpdate == 0)
			{
				Client.TextureReconnect = m_clientRealm.TakeScreenShot(true);
				m_clientRealm.TryReconnectRealm = true;

				Transform background = TransformHelpers.FindIncludingInactive(Transform, "Background");
				background.gameObject.SetActive(false);
			}
		}
	}
	
	private void OnContinueClicked(GameObject button)
	{
		m_button.GetComponent<UISprite>().color = Color.grey;
		m_button.SetName(LocalizedStringID.Updating_Realm);
		m_updatingTimesBeforeUpdate = 2;

		// Bloom and colour correction are turned off only when anti-aliasing is off; either
		// component may be missing from the main camera.
		if (QualitySettings.antiAliasing == 0)
		{
			var bloom = Camera.main.GetComponent<Bloom>();
			if (bloom != null)
			{
				bloom.enabled = false;
			}

			var colourCorrection = Camera.main.GetComponent<ColorCorrectionLut2>();
			if (colourCorrection != null)
			{
				colourCorrection.enabled = false;
			}
		}

		Time.timeScale = 1;
	}
	
	private readonly UIButton m_button;
	
	private bool m_show;
	private int m_updatingTimesBeforeUpdate;

}

}
