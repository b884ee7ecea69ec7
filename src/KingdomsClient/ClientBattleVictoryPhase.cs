using System.IO;

using KingdomsBattle;

namespace KingdomsClient
{
/// <summary>
/// Last phase: the victory or defeat scene plays while the outcome is settled with the server,
/// then the experience earned is shown. A PvE client reports its own outcome and waits for the
/// server's StartVictory with the experience; a PvP outcome arrives already settled. Closing the
/// statistics, or the duration running out, returns to the realm.
/// </summary>
public class ClientBattleVictoryPhase : ClientBattlePhase
{
	/// <summary>
	/// Real seconds to wait for the server's outcome before giving up.
	/// </summary>
	private const float OutcomeTimeout = 60.0f;

	private readonly OutcomeBattlePanel m_outcomePanel;
	private readonly WaitingBattlePanel m_waitingPanel;
	private StatisticsBattlePanel m_statisticsPanel;
	private int m_winningClientID;

	public ClientBattleVictoryPhase(ClientBattle clientBattle, BattlePanelManager panelManager, OutcomeBattlePanel outcomePanel,
		int pveVictoryTimestep, int winningClientID, int surrenderClientID, bool sendPvEOutcomeMessage, ArmyExperience experience)
		: base(clientBattle, panelManager, OutcomeTimeout)
	{
		m_outcomePanel = outcomePanel;
		m_winningClientID = winningClientID;

		m_waitingPanel = GetWaitingPanel();

		// The outcome line reads "BattleEnd,<winner>,<surrendering client or -1>,<timestep>".
		if (sendPvEOutcomeMessage)
		{
			m_clientBattle.SendClientMessageASAP(BattleClientMessageType.BattleEnd + "," + winningClientID + "," + surrenderClientID + "," + pveVictoryTimestep);
		}

		if (experience != null)
		{
			ShowStatistics(experience);
		}
		else
		{
			m_waitingPanel.Show(true);
		}
	}

	public override void Destroy()
	{
		m_waitingPanel.Hide();
		if (m_statisticsPanel != null)
			m_statisticsPanel.Hide();
	}

	public override void Update(float deltaRealtime, float deltaGameTime)
	{
		// The simulation stays where the battle ended; the views keep playing the end scene.
		m_clientBattle.BattlefieldView.FramestepUpdate(false, m_clientBattle.CameraManager.Zoom);

		base.Update(deltaRealtime, deltaGameTime);
	}

	/// <summary>
	/// StartVictory gives the winner, the surrendering client and the experience, as in the
	/// battle phase; only the winner and the experience matter here. No experience (a tutorial)
	/// returns to the realm at once.
	/// </summary>
	public override bool ProcessServerMessage(BattleServerMessageType messageType, StringReader reader)
	{
		if (messageType != BattleServerMessageType.StartVictory)
			return false;

		m_winningClientID = int.Parse("" + reader.ReadLine());
		int.Parse("" + reader.ReadLine());
		ArmyExperience experience = ArmyExperience.Deserialize(reader.ReadLine());

		if (m_statisticsPanel == null)
		{
			if (experience != null)
				ShowStatistics(experience);
			else
				OnPhaseDurationEnded();
		}
		return true;
	}

	public void OnStatPanelCloseButtonClicked()
	{
		OnPhaseDurationEnded();
	}

	private void ShowStatistics(ArmyExperience experience)
	{
		// With the outcome known there is nothing left to time out; the player closes the panel.
		m_timeLeft = 1E+08f;

		m_waitingPanel.Hide();
		m_outcomePanel.Hide();

		m_statisticsPanel = new StatisticsBattlePanel(this, TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "StatisticsPanel").gameObject);
		m_panelManager.AddPanel(m_statisticsPanel);
		m_statisticsPanel.Show(m_winningClientID == m_clientBattle.LocalClientID, experience, experience.MilitaryAdvisorBonusPercent);
	}
}
}
