using System.Globalization;
using System.IO;

using KingdomsBattle;

namespace KingdomsClient
{
/// <summary>
/// First phase: waits for the battle server's setup, which builds the battlefield, then for the
/// start of the consumables choice. Its duration is the connection timeout.
/// </summary>
public class ClientBattleConnectingPhase : ClientBattlePhase
{
	/// <summary>
	/// Set once the battle setup has been received and the scene built.
	/// </summary>
	public bool Connected { get; private set; }

	/// <summary>
	/// Seconds the server gives for choosing a consumable.
	/// </summary>
	public float ConsumablesDuration { get; private set; }

	public ClientBattleConnectingPhase(ClientBattle clientBattle, BattlePanelManager panelManager, float duration)
		: base(clientBattle, panelManager, duration)
	{
		Connected = false;
		ConsumablesDuration = 0.0f;
	}

	public override bool ProcessServerMessage(BattleServerMessageType messageType, StringReader reader)
	{
		switch (messageType)
		{
			case BattleServerMessageType.SetupBattle:
				m_clientBattle.ProcessServerBattleSetup(reader);
				Connected = true;
				break;
			case BattleServerMessageType.StartConsumables:
				// The consumables can only start on a battlefield that has been set up.
				if (!Connected)
					return false;
				ConsumablesDuration = float.Parse("" + reader.ReadLine(), CultureInfo.InvariantCulture);
				// The phase ends at once, so the lines that follow in this message already go to
				// the consumables phase.
				OnPhaseDurationEnded();
				break;
			default:
				return false;
		}
		return true;
	}
}
}
