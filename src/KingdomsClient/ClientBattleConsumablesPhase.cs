using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using KingdomsBattle;

namespace KingdomsClient
{
/// <summary>
/// Second phase: while the intro camera flies over the field, the player may buy one consumable
/// for the battle. The choice goes to the server once made or when the time is up; the phase then
/// waits for the server's StartBattle, which gives both sides' consumables.
/// </summary>
public class ClientBattleConsumablesPhase : ClientBattlePhase
{
	private readonly ConsumablesBattlePanel m_consumablesPanel;
	private readonly WaitingBattlePanel m_waitingPanel;
	private bool m_choiceSent;

	public ClientBattleConsumablesPhase(ClientBattle clientBattle, BattlePanelManager panelManager, BattleButton zoomButton,
		float duration, int goldAmount, int braceletAmount, bool showConsumables)
		: base(clientBattle, panelManager, duration)
	{
		m_waitingPanel = GetWaitingPanel();

		// The intro camera path starts moving now; the zoom button lets the player cut it short.
		m_clientBattle.CameraManager.AllowPathTransitions = true;
		zoomButton.SetActive(true);

		if (showConsumables)
		{
			m_consumablesPanel = new ConsumablesBattlePanel(m_clientBattle, TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ConsumablesPanel").gameObject);
			m_panelManager.AddPanel(m_consumablesPanel);
			m_consumablesPanel.Show(GetConsumables(m_clientBattle.Simulation), goldAmount, braceletAmount, m_clientBattle.Simulation);
			m_consumablesPanel.Time = m_timeLeft;
		}
		else
		{
			SendChoice(ConsumableType.None);
		}
	}

	public override void Destroy()
	{
		if (m_consumablesPanel != null)
			m_consumablesPanel.Hide();
		m_waitingPanel.Hide();
	}

	public override void Update(float deltaRealtime, float deltaGameTime)
	{
		// The panel hides itself on Buy or Cancel; the choice it holds then goes to the server.
		if (!m_choiceSent && m_consumablesPanel != null)
		{
			if (m_consumablesPanel.IsVisible)
				m_consumablesPanel.Time = Mathf.Max(0.0f, m_timeLeft);
			else
				SendChoice(m_consumablesPanel.ChosenConsumable);
		}

		base.Update(deltaRealtime, deltaGameTime);
	}

	public override bool ProcessServerMessage(BattleServerMessageType messageType, StringReader reader)
	{
		if (messageType != BattleServerMessageType.StartBattle)
			return false;

		m_clientBattle.ProcessStartBattleServerMessage(reader);
		// The battle starts at once, so the lines that follow in this message go to the battle
		// phase.
		base.OnPhaseDurationEnded();
		return true;
	}

	public override void OnZoomButtonClicked()
	{
		m_clientBattle.CameraManager.State = BattleCameraManager.StateType.Main;
	}

	/// <summary>
	/// The time to choose is up: a choice not made yet counts as none. The phase itself lasts
	/// until the server starts the battle.
	/// </summary>
	protected override void OnPhaseDurationEnded()
	{
		if (!m_choiceSent)
		{
			if (m_consumablesPanel != null)
				m_consumablesPanel.Hide();
			SendChoice(ConsumableType.None);
		}
	}

	/// <summary>
	/// Sent once: the bought consumable, if any, then the end of this player's choice.
	/// </summary>
	private void SendChoice(ConsumableType consumable)
	{
		m_choiceSent = true;
		if (consumable != ConsumableType.None)
			m_clientBattle.SendClientMessageASAP(BattleClientMessageType.ConsumableChosen + "," + consumable);
		m_clientBattle.SendClientMessageASAP(BattleClientMessageType.ConsumablesEnd.ToString());
		m_waitingPanel.Show(true);
	}

	/// <summary>
	/// Every consumable the battle's system setup prices.
	/// </summary>
	private static ConsumableType[] GetConsumables(BattleSimulation simulation)
	{
		List<ConsumableType> consumables = new List<ConsumableType>();
		foreach (ConsumableType consumable in Enum.GetValues(typeof(ConsumableType)))
		{
			if (consumable != ConsumableType.None && (int)consumable < simulation.BattleSystemSettings.Consumables.Length)
				consumables.Add(consumable);
		}
		return consumables.ToArray();
	}
}
}
