// Stand-in for the game's battle box (the battle server RemoteHTTPRequest talks to), not its code: PvE
// battles and duels against the stand-in's opponent. The client's messages are lines "<step>,<BattleClientMessageType>,
// <args>". Connect (with the realm box's realm info) gets SetupBattle (StandInBattle: one client for a PvE
// mission, two for a duel, this client on the left) and StartConsumables; the end of the consumables choice
// gets StartBattle (no consumables for the enemy). The box runs the battle itself with the project's own
// BattleSimulation, from the setup it sent and the client's orders, and its experience (BattleStats) goes in
// StartVictory. In a PvE battle the client runs the battle too and reports the outcome (BattleEnd,<winner>,
// <surrendered>,<step>); its orders ran at its own steps. In a duel the box keeps the time: every order comes
// back as BattleOrder stamped with the box's step, TimeSync follows the box's clock, the opponent's orders
// are the box's own (one of them arrives late, stamped in the past), and the winner is the one the box's run
// gives. The outcome is told to the realm box.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using KingdomsBattle;

namespace KingdomsGameServer
{
	public sealed class BattleBox : MessageBox
	{
		/// <summary>Steps between the states the box keeps to take a past order, as the client does.</summary>
		const int SaveStateSteps = 25;
		const int TickMilliseconds = 100;

		sealed class Battle
		{
			public string Mission;
			/// <summary>Duel or FriendlyDuel; Mission for a PvE battle.</summary>
			public BattleType Type = BattleType.Mission;
			public ConsumableType Consumable = ConsumableType.None;
			public string Setup;
			/// <summary>The box's own run of the battle, from StartBattle.</summary>
			public BattleSimulation Simulation;
			public bool Over;
			// A duel's clock and its opponent.
			public Stopwatch Clock;
			public Timer Ticker;
			public int LastSync;
			public int OpponentOrders;
			/// <summary>The opponent's order held back to arrive late, and the step it was given at.</summary>
			public BattleOrder LateOrder;

			public bool IsDuel { get { return Type != BattleType.Mission; } }
		}

		public BattleBox(X509Certificate2 certificate) : base("battle box", certificate)
		{
		}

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
					if (battle != null && battle.Ticker != null) battle.Ticker.Dispose();
					battle = new Battle { Mission = RealmBox.MissionOf(parts.Length > 2 ? parts[2] : "") ?? StandInBattle.MissionName(MissionType.Normal) };
					if (battle.Mission == BattleType.Duel.ToString() || battle.Mission == BattleType.FriendlyDuel.ToString())
						battle.Type = (BattleType)Enum.Parse(typeof(BattleType), battle.Mission);
					session.State = battle;
					string lord = session.Account != null ? RealmAnswers.LordName(session.Account) : "Lord";
					GameServer.Log("battle box: " + lord + " connects for " + (battle.IsDuel ? "a " + battle.Type + " with " + StandInBattle.OpponentName : battle.Mission));
					int seed = Environment.TickCount & 0x7fff;
					battle.Setup = battle.IsDuel ? StandInBattle.SetupDuel(lord, session.Account != null ? session.Account.PVPRank : new PVPRank(), seed)
						: StandInBattle.SetupBattle(lord, battle.Mission, seed);
					Send(session, battle.Setup + BattleServerMessageType.StartConsumables + "\n" + StandInBattle.ConsumablesSeconds + "\n");
					break;
				case BattleClientMessageType.SetupBattleDone:
					GameServer.Log("battle box: the client has set the battle up");
					break;
				case BattleClientMessageType.ConsumableChosen:
					if (battle != null) Enum.TryParse(parts[2], out battle.Consumable);
					break;
				case BattleClientMessageType.ConsumablesEnd:
					if (battle == null || battle.Simulation != null) break;
					GameServer.Log("battle box: starting the battle");
					battle.Simulation = Simulation(battle.Setup, battle.IsDuel);
					// As the client takes StartBattle: the enemy's consumable first, then the player's.
					battle.Simulation.Battlefield.RightArmy.Consumable = ConsumableType.None;
					battle.Simulation.Battlefield.LeftArmy.Consumable = battle.Consumable;
					battle.Simulation.OnConsumablesChosen();
					Send(session, BattleServerMessageType.StartBattle + "\n" + ConsumableType.None + "\n" + battle.Consumable + "\n");
					if (battle.IsDuel)
					{
						battle.Clock = Stopwatch.StartNew();
						battle.Ticker = new Timer(state => { lock (session) Tick(session, battle); }, null, TickMilliseconds, TickMilliseconds);
					}
					break;
				case BattleClientMessageType.Order:
					if (battle == null || battle.Simulation == null || battle.Over) break;
					string order = line.Substring(parts[0].Length + parts[1].Length + 2);
					if (battle.IsDuel)
					{
						// A held opponent order goes first, so the orders' steps never go back.
						SendLateOrder(session, battle);
						int step = Advance(battle);
						battle.Simulation.ExecuteOrder(order, true, true);
						GameServer.Log("battle box: the lord's order " + order + " (sent at its step " + parts[0] + ") runs at step " + step);
						Send(session, BattleOrder(0, step, true, order));
					}
					else
					{
						battle.Simulation.Update(int.Parse(parts[0]));
						battle.Simulation.ExecuteOrder(order, true);
					}
					break;
				case BattleClientMessageType.Surrender:
					if (battle != null && battle.IsDuel && battle.Simulation != null && !battle.Over)
						End(session, battle, Advance(battle), 1, 0);
					break;
				case BattleClientMessageType.BattleEnd:
					if (battle == null || battle.IsDuel) break;
					int winner = int.Parse(parts[2]);
					int surrendered = int.Parse(parts[3]);
					int endStep = int.Parse(parts[4]);
					if (battle.Simulation != null) battle.Simulation.Update(endStep);
					End(session, battle, endStep, winner, surrendered);
					break;
				default:
					break;
			}
		}

		/// <summary>The battle as the client builds it from SetupBattle (ClientBattle.ProcessServerBattleSetup):
		/// the header's tutorial flag and seed, the six setup records, then each side's name, rank, crest, portrait and army.</summary>
		static BattleSimulation Simulation(string setup, bool pvp)
		{
			string[] lines = setup.Split('\n');
			string[] header = lines[1].Split(' ');
			return new BattleSimulation(false, int.Parse(header[header.Length - 1]),
				BattleSimulationGlobalSetup.Deserialize(lines[2]), BattleSimulationChargeSetup.Deserialize(lines[3]),
				BattleSimulationRangeSetup.Deserialize(lines[4]), BattleSimulationAISetup.Deserialize(lines[5]),
				BattleSystemSetup.Deserialize(lines[6]), BattleAnimSetup.Deserialize(lines[7]), lines[12], lines[17], null, bool.Parse(header[0]), 0, lines[8], pvp);
		}

		/// <summary>Runs the duel up to the box's clock, keeping states to take past orders; the step.</summary>
		static int Advance(Battle battle)
		{
			BattleSimulation simulation = battle.Simulation;
			int step = (int)(battle.Clock.Elapsed.TotalSeconds / simulation.GlobalSettings.TimestepAsDouble);
			simulation.Update(step, () =>
			{
				if (simulation.TimestepIndex % SaveStateSteps == 0) simulation.SaveState();
			});
			return simulation.TimestepIndex;
		}

		/// <summary>A duel's clock tick: the battle runs on, the opponent gives its orders, the client's clock
		/// is kept to the box's, and the box's winner ends it.</summary>
		void Tick(Session session, Battle battle)
		{
			if (battle.Over || session.State != battle) return;
			int step = Advance(battle);
			int second = battle.Simulation.GlobalSettings.TimestepsPerSecond;
			bool leftWon;
			if (battle.Simulation.Battlefield.DoWeHaveAWinner(out leftWon))
			{
				End(session, battle, step, leftWon ? 0 : 1, -1);
				return;
			}
			// While the armies wait to march, the opponent's first order goes out at once; its second is
			// given later and arrives a second late, stamped with the step it was given at, after the
			// client's clock is brought to the box's.
			if (battle.OpponentOrders == 0 && step >= second / 5)
			{
				string order = OpponentOrder(battle);
				if (order != null)
				{
					battle.OpponentOrders++;
					battle.Simulation.ExecuteOrder(order, false, true);
					GameServer.Log("battle box: " + StandInBattle.OpponentName + "'s order " + order + " runs at step " + step);
					Send(session, BattleOrder(1, step, false, order));
				}
			}
			else if (battle.OpponentOrders == 1 && battle.LateOrder == null && step >= second / 2)
			{
				string order = OpponentOrder(battle);
				if (order != null) battle.LateOrder = new BattleOrder { TimeStamp = step, LeftSide = false, Description = order };
			}
			else if (battle.LateOrder != null && step >= battle.LateOrder.TimeStamp + second)
			{
				SendLateOrder(session, battle);
			}
			if (step - battle.LastSync >= second)
			{
				battle.LastSync = step;
				Send(session, BattleServerMessageType.TimeSync + "\n" + step + "\n");
			}
		}

		/// <summary>The opponent's order held back, if any: the client's clock goes to the box's first, so
		/// the client takes the order in its past, rewinds and replays; so does the box.</summary>
		void SendLateOrder(Session session, Battle battle)
		{
			BattleOrder late = battle.LateOrder;
			if (late == null) return;
			battle.LateOrder = null;
			battle.OpponentOrders++;
			int step = Advance(battle);
			battle.Simulation.ProcessPastOrder(late);
			battle.LastSync = step;
			GameServer.Log("battle box: " + StandInBattle.OpponentName + "'s order " + late.Description + " arrives late: stamped at step " +
				late.TimeStamp + ", the box at step " + step);
			Send(session, BattleServerMessageType.TimeSync + "\n" + step + "\n" + BattleOrder(1, late.TimeStamp, false, late.Description));
		}

		/// <summary>The stand-in opponent's order: one of its units that can move to a free place beside it
		/// moves there, the first such unit for its first order, the next for the next.</summary>
		static string OpponentOrder(Battle battle)
		{
			List<string> moves = new List<string>();
			foreach (UnitModel unit in battle.Simulation.Battlefield.RightArmy.AliveUnits)
			{
				for (int side = -1; side <= 1; side += 2)
				{
					int y = unit.CurrentState.Y + side;
					if (unit.CanChangeSlotTo(unit.CurrentState.X, y) && unit.Army.GetAliveUnit(unit.CurrentState.X, y) == null)
					{
						moves.Add(BattleOrderType.ChangeSlot + " " + unit.UniqueID + " " + unit.CurrentState.X + " " + y);
						break;
					}
				}
			}
			return moves.Count > 0 ? moves[Math.Min(battle.OpponentOrders, moves.Count - 1)] : null;
		}

		static string BattleOrder(int clientId, int step, bool leftSide, string order)
		{
			return BattleServerMessageType.BattleOrder + "\n" + clientId + "\n" + step + "\n" + leftSide + "\n" + order + "\n";
		}

		/// <summary>The outcome: StartVictory with the winner, the surrendering client and the lord's
		/// experience from the box's run of the battle; the result is kept for the realm box.</summary>
		void End(Session session, Battle battle, int step, int winner, int surrendered)
		{
			battle.Over = true;
			if (battle.Ticker != null) battle.Ticker.Dispose();
			DifficultyType difficulty;
			ArmyExperience experience = Experience(battle, winner == 0, surrendered == 0, surrendered == 1, out difficulty);
			GameServer.Log("battle box: battle over at step " + step + ", " + (winner == 0 ? "the lord won" : "the lord lost") +
				(surrendered >= 0 ? " (surrendered)" : "") + ", " + experience.TotalExperiencePoints + " XP");
			if (session.Account != null)
			{
				session.Account.MissionInProgress = null;
				// As the client reads a result: a duel's battle id is PVP, with its opponent.
				session.Account.LastResult = new CompletedBattleInfo
				{
					BattleID = battle.IsDuel ? "PVP" : battle.Mission, PlayerWon = winner == 0, Surrendered = surrendered >= 0,
					Experience = experience.TotalExperiencePoints, Difficulty = difficulty,
					OpponentName = battle.IsDuel ? StandInBattle.OpponentName : "", Friendly = battle.Type == BattleType.FriendlyDuel,
				};
			}
			Send(session, (battle.IsDuel ? BattleServerMessageType.TimeSync + "\n" + step + "\n" : "") +
				BattleServerMessageType.StartVictory + "\n" + winner + "\n" + surrendered + "\n" + ArmyExperience.Serialize(experience) + "\n");
		}

		/// <summary>The lord's experience by the game's rules (BattleStats) over the box's run of the battle, and
		/// the battle's difficulty.</summary>
		static ArmyExperience Experience(Battle battle, bool won, bool surrendered, bool opponentSurrendered, out DifficultyType difficulty)
		{
			BattleSimulation simulation = battle.Simulation;
			difficulty = DifficultyType.Normal;
			if (simulation == null) return new ArmyExperience { Won = won, Surrendered = surrendered };
			BattleSystemSetup settings = simulation.BattleSystemSettings;
			MilitaryConfig army = simulation.GetMilitaryConfig(true);
			int armyRank = army.GetArmyRank(settings);
			difficulty = battle.IsDuel ? settings.GetMissionDifficulty(armyRank, simulation.GetMilitaryConfig(false).GetArmyRank(settings))
				: BattleStats.PvEBattleDifficulty(armyRank, battle.Mission, settings);
			ArmyModel lord = simulation.Battlefield.LeftArmy;
			return BattleStats.CalculateExperience(won, surrendered, opponentSurrendered, difficulty, army, lord, Dead(lord), Dead(lord.EnemyArmy),
				battle.IsDuel, false, false, 1, false, settings);
		}

		/// <summary>The army's units killed in the battle (a reserve that never came in is not one).</summary>
		static int Dead(ArmyModel army)
		{
			int dead = 0;
			foreach (UnitModel unit in army.Units)
				if (!unit.IsAlive && !unit.IsReserve) dead++;
			return dead;
		}
	}
}
