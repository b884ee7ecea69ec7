using System.IO;

using UnityEngine;

using KingdomsBattle;

namespace KingdomsClient
{
/// <summary>
/// One stage of a battle scene (connecting, consumables, battle, victory). A phase runs for a
/// duration of real time; when it ends, or when the phase ends itself, ClientBattle starts the
/// next one. Only one phase is live at a time.
/// </summary>
public abstract class ClientBattlePhase
{
	protected readonly ClientBattle m_clientBattle;
	protected readonly BattlePanelManager m_panelManager;

	/// <summary>
	/// Real seconds left; a phase sets it to 0 to end at its next update.
	/// </summary>
	protected float m_timeLeft;

	private bool m_ended;

	protected ClientBattlePhase(ClientBattle clientBattle, BattlePanelManager panelManager, float duration)
	{
		m_clientBattle = clientBattle;
		m_panelManager = panelManager;
		m_timeLeft = duration;
	}

	public virtual void Destroy()
	{
	}

	/// <summary>
	/// Counts the duration down; the phase ends once, on the first update with no time left.
	/// </summary>
	public virtual void Update(float deltaRealtime, float deltaGameTime)
	{
		m_timeLeft -= deltaRealtime;
		if (m_timeLeft <= 0.0f && !m_ended)
		{
			m_ended = true;
			OnPhaseDurationEnded();
		}
	}

	/// <summary>
	/// Handles one server message whose type line has been read; false stops the rest of the
	/// message from being read.
	/// </summary>
	public virtual bool ProcessServerMessage(BattleServerMessageType messageType, StringReader reader)
	{
		return false;
	}

	public virtual void OnFingerDown()
	{
	}

	public virtual void OnFingerUp(Vector2 v)
	{
	}

	public virtual void OnZoomButtonClicked()
	{
	}

	public virtual void OnSurrenderPanelAction(bool surrender)
	{
	}

	protected virtual void OnPhaseDurationEnded()
	{
		m_clientBattle.OnPhaseDurationEnded();
	}

	/// <summary>
	/// The panel shown while the client waits on the server, made the first time a phase asks.
	/// </summary>
	protected WaitingBattlePanel GetWaitingPanel()
	{
		WaitingBattlePanel waitingPanel = m_panelManager.GetPanel<WaitingBattlePanel>();
		if (waitingPanel == null)
		{
			waitingPanel = new WaitingBattlePanel(TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "WaitingPanel").gameObject);
			m_panelManager.AddPanel(waitingPanel);
		}
		return waitingPanel;
	}
}
}

