// Stand-in for the game's battle box (the battle server RemoteHTTPRequest talks to), not its code: PvE
// battles only. The client's messages are lines "<step>,<BattleClientMessageType>,<args>". Connect (with the
// realm box's realm info) gets SetupBattle (StandInBattle) and StartConsumables; the end of the consumables
// choice gets StartBattle (no consumables for the enemy); the client runs the battle itself and reports the
// outcome (BattleEnd,<winner>,<surrendered>,<step>), which gets StartVictory with the experience (none
// earned here) and is told to the realm box. Orders are only acknowledged.
using System;
using System.Security.Cryptography.X509Certificates;
using KingdomsBattle;

namespace KingdomsGameServer
{
	public sealed class BattleBox : MessageBox
	{
		sealed class Battle
		{
			public string Mission;
			public ConsumableType Consumable = ConsumableType.None;
		}

		public BattleBox(X509Certificate2 certificate) : base("battle box", certificate)
		{
		}

		/// <summary>A battle's outcome as the client reported it: session, winner client id.</summary>
		public event Action<string, int> BattleEnded;

		protected override bool IsConnectMessage(string order)
		{
			return order.StartsWith("Msg 0\n") && order.Contains("," + BattleClientMessageType.Connect + ",");
		}

		protected override void OnMessage(Session session, string message)
		{
			foreach (string line in message.Split('\n'))
			{
				if (line.Trim().Length > 0) OnLine(session, line.Trim());
			}
		}

		void OnLine(Session session, string line)
		{
			string[] parts = line.Split(',');
			BattleClientMessageType type;
			if (parts.Length < 2 || !Enum.TryParse(parts[1], out type))
			{
				GameServer.Log("battle box: unknown message " + line);
				return;
			}
			Battle battle = session.State as Battle;
			switch (type)
			{
				case BattleClientMessageType.Connect:
					battle = new Battle { Mission = RealmBox.MissionOf(parts.Length > 2 ? parts[2] : "") ?? StandInBattle.MissionName(MissionType.Normal) };
					session.State = battle;
					string lord = session.Account != null ? "Lord " + session.Account.TrialName : "Lord";
					GameServer.Log("battle box: " + lord + " connects for " + battle.Mission);
					Send(session, StandInBattle.SetupBattle(lord, battle.Mission, Environment.TickCount & 0x7fff) +
						BattleServerMessageType.StartConsumables + "\n" + StandInBattle.ConsumablesSeconds + "\n");
					break;
				case BattleClientMessageType.SetupBattleDone:
					GameServer.Log("battle box: the client has set the battle up");
					break;
				case BattleClientMessageType.ConsumableChosen:
					if (battle != null) Enum.TryParse(parts[2], out battle.Consumable);
					break;
				case BattleClientMessageType.ConsumablesEnd:
					GameServer.Log("battle box: starting the battle");
					Send(session, BattleServerMessageType.StartBattle + "\n" + ConsumableType.None + "\n" +
						(battle != null ? battle.Consumable : ConsumableType.None) + "\n");
					break;
				case BattleClientMessageType.BattleEnd:
					int winner = int.Parse(parts[2]);
					int surrendered = int.Parse(parts[3]);
					GameServer.Log("battle box: battle over at step " + parts[4] + ", " + (winner == 0 ? "the lord won" : "the lord lost") +
						(surrendered >= 0 ? " (surrendered)" : ""));
					if (session.Account != null)
					{
						session.Account.LastWinner = winner;
						session.Account.MissionInProgress = null;
						session.Account.BattlesFought++;
					}
					Send(session, BattleServerMessageType.StartVictory + "\n" + winner + "\n" + surrendered + "\n" +
						ArmyExperience.Serialize(new ArmyExperience { Won = winner == 0, Surrendered = surrendered >= 0 }) + "\n");
					Action<string, int> ended = BattleEnded;
					if (ended != null) ended(session.Id, winner);
					break;
				default:
					break;
			}
		}
	}
}
