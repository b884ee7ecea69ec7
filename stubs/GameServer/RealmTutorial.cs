// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: the realm box stand-in's
// keeping of a player's place in the realm tutorial, and of the realm its orders change. The script is the
// client's (TutorialCommandSequence); the stand-in keeps, per account, the step the player has reached and
// sends it in every realm state as the Tutorial token, in the words ClientRealmTutorial.Initialise reads: the
// section's index, then its first step, its length and the step reached in it (TutorialSection). A section is
// a run of the steps the client runs itself; the steps it leaves to the server
// (ClientRealmTutorial.TryProcessPendingCommand) lie between the sections and are passed over, but for
// WaitConstructionOf, where the place stays until the work the player ordered is done. Each TutorialAdvance
// moves the place one step on; ClientTutorialComplete ends the tutorial, and a place past the script's end
// tells the client so. While the tutorial runs, the realm has what the script sends the player to (its select
// steps' cells, the road it repairs) and the tutorial's orders are answered with the states the script waits
// for (Answer, below).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using KingdomsComponent;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class RealmTutorial
	{
		/// <summary>The steps the client leaves to the server.</summary>
		static readonly TutorialCommandType[] ms_serverSteps =
		{
			TutorialCommandType.RestorePoint, TutorialCommandType.SendMetrics, TutorialCommandType.SpawnBanditCamp,
			TutorialCommandType.PrepBlacksmith, TutorialCommandType.SetDigsiteLocation, TutorialCommandType.DropWaterAfterSeconds,
			TutorialCommandType.WaitConstructionOf, TutorialCommandType.WaitCollectionOf, TutorialCommandType.HighlightCell,
			TutorialCommandType.ShowObjectives, TutorialCommandType.ShowLastCompletedObjectives, TutorialCommandType.AdvanceHonorLevel,
			TutorialCommandType.SetPlayerResource, TutorialCommandType.StartKingsPath, TutorialCommandType.StartHonorLevelQuests,
			TutorialCommandType.AwardAdvisor,
		};

		/// <summary>What a new realm has where the script sends the player before any step builds it, by the
		/// advice of the step that selects the cell (WaitCellSelected): the blacksmith the script prepares
		/// (PrepBlacksmith), the woodcutter and the oak and pine trees it fells, the quarry it prospects with, the
		/// ruins it clears (Ruins: a residence the flood ruined) and the river's water it dams and bridges.</summary>
		static readonly Dictionary<string, GridCellType> ms_layout = new Dictionary<string, GridCellType>
		{
			{ "Advisor_Action_SelectBlacksmith", GridCellType.Blacksmith },
			{ "Advisor_Action_SelectWoodCutter", GridCellType.WoodCutter },
			{ "Advisor_Action_OakTrees", GridCellType.DecidForest },
			{ "Advisor_Action_PineTrees", GridCellType.PineForest },
			{ "Advisor_Action_SelectQuarry", GridCellType.Quarry },
			{ "Advisor_Action_Ruins", GridCellType.Ruins },
			{ "Advisor_Action_River", GridCellType.Riverbed },
		};

		/// <summary>The script's structure at a cell while the tutorial runs (ms_layout, the road's ends); None
		/// elsewhere.</summary>
		public static GridCellType LayoutAt(int x, int y)
		{
			foreach (int[] end in ms_road)
				if (end[0] == x && end[1] == y) return GridCellType.Path;
			return Selected(x, y);
		}

		/// <summary>The structure at a cell by the advice of a step that selects it (ms_layout); None elsewhere.</summary>
		static GridCellType Selected(int x, int y)
		{
			foreach (TutorialCommand command in TutorialCommandSequence.Commands)
			{
				WaitCellSelected select = command as WaitCellSelected;
				if (select != null && select.X == x && select.Y == y && ms_layout.ContainsKey(select.AdvisorText)) return ms_layout[select.AdvisorText];
			}
			return GridCellType.None;
		}

		/// <summary>The neighbours' steps in the grid's skewed coordinates (x + y / 2, y), as GridCell's.</summary>
		static readonly int[][] ms_steps = { new[] { 1, 0 }, new[] { 1, 1 }, new[] { 0, 1 }, new[] { -1, 0 }, new[] { -1, -1 }, new[] { 0, -1 } };

		static int[] Step(int[] cell, int dq, int dr)
		{
			int r = cell[1] + dr;
			return new[] { cell[0] + cell[1] / 2 + dq - r / 2, r };
		}

		/// <summary>Cells apart, as GridCell.DistanceTo counts.</summary>
		static int Distance(int[] a, int[] b)
		{
			int dr = b[1] - a[1], dq = b[0] + b[1] / 2 - (a[0] + a[1] / 2);
			return dr >= 0 && dq >= 0 || dr < 0 && dq < 0 ? Math.Max(Math.Abs(dr), Math.Abs(dq)) : Math.Abs(dr) + Math.Abs(dq);
		}

		/// <summary>The road the script has the player repair (Realm_Advisor32): its ends, which the path on the
		/// ruins and the bridge over the river beside them join. It comes to the ruins from the town's side (the
		/// free neighbour nearest the castle, off the river's banks) and goes on across the river, straight on
		/// from the ruins (the bridge's two directions, either of which the script lets the player pick).</summary>
		static readonly int[][] ms_road = Road();

		static int[][] Road()
		{
			WaitCellSelected ruinsStep = SelectStep("Advisor_Action_Ruins");
			int[] ruins = { ruinsStep.X, ruinsStep.Y }, river = null, castle = { NewRealm.CastleX, NewRealm.CastleY }, town = null;
			foreach (TutorialCommand command in TutorialCommandSequence.Commands)
			{
				WaitCellSelected select = command as WaitCellSelected;
				if (select != null && select.AdvisorText == "Advisor_Action_River" && Distance(ruins, new[] { select.X, select.Y }) == 1)
					river = new[] { select.X, select.Y };
			}
			int[] across = Step(river, river[0] + river[1] / 2 - (ruins[0] + ruins[1] / 2), river[1] - ruins[1]);
			foreach (int[] step in ms_steps)
			{
				int[] near = Step(ruins, step[0], step[1]);
				if (Selected(near[0], near[1]) == GridCellType.None && Distance(near, river) > 1 && (town == null || Distance(near, castle) < Distance(town, castle)))
					town = near;
			}
			return new[] { town, across };
		}

		/// <summary>The script's first step that asks for a cell with this advice.</summary>
		static WaitCellSelected SelectStep(string advice)
		{
			foreach (TutorialCommand command in TutorialCommandSequence.Commands)
			{
				WaitCellSelected select = command as WaitCellSelected;
				if (select != null && select.AdvisorText == advice) return select;
			}
			return null;
		}

		/// <summary>The structures the script has (ms_layout) and builds (the construction menu's buttons it has
		/// the player select: the road's path too), while the tutorial runs; none otherwise.</summary>
		public static List<GridCellType> Structures(Account account)
		{
			List<GridCellType> types = new List<GridCellType>();
			if (!Running(account)) return types;
			foreach (TutorialCommand command in TutorialCommandSequence.Commands)
			{
				WaitHighlightedButtonSelected button = command as WaitHighlightedButtonSelected;
				GridCellType type;
				if (button != null && Enum.TryParse(button.ButtonName, out type) && !types.Contains(type)) types.Add(type);
			}
			foreach (GridCellType layout in ms_layout.Values)
			{
				GridCellType type = layout == GridCellType.Ruins ? GridCellType.Houses : layout;
				if (!types.Contains(type) && type != GridCellType.Riverbed) types.Add(type);
			}
			return types;
		}

		static int Steps { get { return TutorialCommandSequence.Commands.Length; } }

		static bool IsServerStep(int step)
		{
			return Array.IndexOf(ms_serverSteps, TutorialCommandSequence.Commands[step].Type) >= 0;
		}

		/// <summary>True while the player's tutorial runs.</summary>
		public static bool Running(Account account)
		{
			return account.TutorialStep < Steps;
		}

		/// <summary>The stand-in's setting (GAMESERVER_TUTORIAL): where a new account's tutorial starts. Unset, at
		/// the script's start; a number n, at the script's n-th RestorePoint (where a player's tutorial resumes);
		/// "done", past its end, as the realm of a player who finished it (no Tutorial token).</summary>
		public static string StartAt = Environment.GetEnvironmentVariable("GAMESERVER_TUTORIAL");

		/// <summary>A new account's place (StartAt): the first step there the client runs.</summary>
		public static void Start(Account account)
		{
			if (StartAt == "done") return;
			int restorePoints = StartAt != null ? int.Parse(StartAt) : 0;
			account.TutorialStep = 0;
			for (int step = 0; restorePoints > 0 && step < Steps; step++)
			{
				if (TutorialCommandSequence.Commands[step].Type == TutorialCommandType.RestorePoint && --restorePoints == 0)
					account.TutorialStep = step;
			}
			account.TutorialSection = 0;
			SkipServerSteps(account);
		}

		/// <summary>TutorialAdvance: the next step; past the steps left to the server, the next section.</summary>
		public static void Advance(Account account)
		{
			if (!Running(account)) return;
			int from = ++account.TutorialStep;
			if (!Waiting(account)) SkipServerSteps(account);
			// The honour level the script raises the player to unlocks that level's buildings, which the next
			// state tells (GatedContent: the unlocked, then the newly unlocked, which the client celebrates).
			for (int step = from; step < account.TutorialStep; step++)
				if (TutorialCommandSequence.Commands[step].Type == TutorialCommandType.AdvanceHonorLevel)
					account.TutorialUnlocks = NewRealm.HonorLevelUnlocks[0];
		}

		/// <summary>ClientTutorialComplete: the place goes past the script's end.</summary>
		public static void Complete(Account account)
		{
			account.TutorialStep = Steps;
			account.TutorialSection++;
		}

		static void SkipServerSteps(Account account)
		{
			if (account.TutorialStep >= Steps || !IsServerStep(account.TutorialStep)) return;
			while (account.TutorialStep < Steps && IsServerStep(account.TutorialStep))
				account.TutorialStep++;
			account.TutorialSection++;
		}

		/// <summary>The Tutorial token and the place, while the tutorial runs or just after its end (once, so
		/// the client ends it); nothing otherwise.</summary>
		public static string Token(Account account)
		{
			if (account.TutorialStep > Steps) return "";
			int start = account.TutorialStep, end = account.TutorialStep;
			while (start > 0 && !IsServerStep(start - 1)) start--;
			while (end < Steps && !IsServerStep(end)) end++;
			StringBuilder text = new StringBuilder().Append((char)ClientRealmStateSerializationToken.Tutorial);
			text.Append(account.TutorialSection).Append(' ').Append(start).Append(' ').Append(end - start).Append(' ')
				.Append(account.TutorialStep - start).Append('\n');
			if (account.TutorialStep == Steps) account.TutorialStep++;
			return text.ToString();
		}

		/// <summary>The answer to TutorialAdvance and ClientTutorialComplete: a realm state holding the place.</summary>
		public static string State(Account account)
		{
			string unlocks = "";
			if (account.TutorialUnlocks != null)
			{
				// The script waits on one celebration: the first is told as newly unlocked.
				unlocks = (char)ClientRealmStateSerializationToken.GatedContent + "" + account.TutorialUnlocks.Length + " " +
					string.Join(" ", account.TutorialUnlocks) + " 1 " + account.TutorialUnlocks[0] + "\n";
				account.TutorialUnlocks = null;
			}
			return RealmServerMessageType.ClientRealmState + "\n" + Token(account) + unlocks + RealmAnswers.BattleResult(account) +
				(char)ClientRealmStateSerializationToken.ClientRealmStateEnd + "\n";
		}

		// The realm the tutorial's orders change. The script waits for the states its orders would make: a
		// construction in progress, then done (WaitConstructionOf, a step the server holds until the work is
		// done), a production to complete with gold, the pickup it leaves, which the player collects. The
		// stand-in answers the tutorial's own orders with those states, written in the words the client's
		// readers take (ClientGridCell, CellAction, ClientGridCellPickups), and runs no rule of its own.

		/// <summary>Seconds a work the tutorial's orders start takes (a construction); a production the script
		/// has the player complete with gold takes longer than the player waits.</summary>
		const int WorkSeconds = 3, ProductionSeconds = 600;

		/// <summary>The pickups the script has the player collect, by the advice of its step
		/// (WaitHighlightedPickupTaken), and the work at the cell that leaves each: the residence's settling
		/// worker, which the script has the player complete with gold; the barracks' soldier and the church's
		/// artefact, their construction.</summary>
		static readonly Dictionary<string, object[]> ms_pickups = new Dictionary<string, object[]>
		{
			{ "Advisor_Action_Worker", new object[] { ResourceType.Worker, CellActionType.CreatingWorker } },
			{ "Advisor_Action_Soldier", new object[] { ResourceType.Soldier, CellActionType.Construct } },
			{ "Advisor_Action_Artefact", new object[] { ResourceType.Church, CellActionType.Construct } },
		};

		/// <summary>A cell the tutorial's orders changed: its structure (facing its direction; a church's power), its
		/// terrain's level and water, the work in progress there (its seconds and the collector doing it, or the
		/// quarry of a digsite) and the pickup waiting on it (Count for none; the collector's).</summary>
		public sealed class Place
		{
			public int X, Y;
			public GridCellType Type;
			public int Direction, Level = 1, Water;
			public PowerType Power;
			public CellActionType Work;
			public int Seconds;
			public Place Source;
			public ResourceType Pickup = ResourceType.Count;
			public Timer Timer;
		}

		/// <summary>True while the place is at a step the server holds (WaitConstructionOf) and a work the
		/// tutorial's orders started (one that ends by itself: a construction, a clearing, a dig) is in progress.</summary>
		static bool Waiting(Account account)
		{
			if (account.TutorialStep >= Steps || TutorialCommandSequence.Commands[account.TutorialStep].Type != TutorialCommandType.WaitConstructionOf)
				return false;
			foreach (Place place in account.TutorialPlaces.Values)
				if (place.Work != CellActionType.None && place.Seconds < ProductionSeconds) return true;
			return false;
		}

		static Place PlaceAt(Account account, int x, int y)
		{
			Place place;
			if (!account.TutorialPlaces.TryGetValue(y * NewRealm.Width + x, out place))
			{
				place = Layout(x, y) ?? new Place { X = x, Y = y, Type = GridCellType.Grass };
				account.TutorialPlaces.Add(y * NewRealm.Width + x, place);
			}
			return place;
		}

		/// <summary>An order while the tutorial runs: the tutorial's own orders are answered with the state
		/// they make (send; later, under gate, when a work is done); false for the others.</summary>
		public static bool Answer(Account account, RealmClientOrderType order, string[] parts, object gate, Action<string> send)
		{
			if (!Running(account)) return false;
			Place place;
			switch (order)
			{
				case RealmClientOrderType.StartConstruction:
					place = PlaceAt(account, int.Parse(parts[1]), int.Parse(parts[2]));
					place.Type = (GridCellType)Enum.Parse(typeof(GridCellType), parts[4].Trim());
					place.Direction = int.Parse(parts[3]);
					Start(account, place, CellActionType.Construct, WorkSeconds, gate, send);
					break;
				case RealmClientOrderType.StructureAction:
					StructureCapability capability = (StructureCapability)Enum.Parse(typeof(StructureCapability), parts[1].Trim());
					place = PlaceAt(account, int.Parse(parts[2]), int.Parse(parts[3]));
					switch (capability)
					{
						case StructureCapability.Fell:
							// The woodcutter's collectors fell the tree the player picked; the script has the player
							// complete it with gold, as it has the quarry's prospecting.
							Place tree = PlaceAt(account, int.Parse(parts[4]), int.Parse(parts[5]));
							tree.Source = place;
							Start(account, tree, CellActionType.Collecting, ProductionSeconds, gate, send);
							break;
						case StructureCapability.Prospect:
							Start(account, place, CellActionType.Prospecting, ProductionSeconds, gate, send);
							break;
						case StructureCapability.Dig:
							Start(account, place, CellActionType.Digging, WorkSeconds, gate, send);
							break;
						case StructureCapability.Clear:
							Start(account, place, CellActionType.Clearing, WorkSeconds, gate, send);
							break;
						case StructureCapability.Complete:
							if (place.Work == CellActionType.None) return false;
							GameServer.Log("realm box: the tutorial's " + place.Work + " at " + place.X + "," + place.Y + " completed with gold");
							send(Done(account, place));
							break;
						default:
							return false;
					}
					break;
				case RealmClientOrderType.PickupMilitaryUnit:
				case RealmClientOrderType.UnlockPowerType:
					// The barracks' soldier, recruited, or the church's artefact, its power chosen: the pickup is taken.
					place = PlaceAt(account, int.Parse(parts[1]), int.Parse(parts[2]));
					GameServer.Log("realm box: the tutorial's " + place.Pickup + " at " + place.X + "," + place.Y + " taken: " + parts[3].Trim());
					place.Pickup = ResourceType.Count;
					if (order == RealmClientOrderType.UnlockPowerType) place.Power = (PowerType)Enum.Parse(typeof(PowerType), parts[3].Trim());
					send(Changes(account, new[] { place }));
					break;
				case RealmClientOrderType.Pickup:
					List<Place> taken = new List<Place>();
					for (int i = 1; i + 1 < parts.Length; i += 2)
					{
						place = PlaceAt(account, int.Parse(parts[i]), int.Parse(parts[i + 1]));
						GameServer.Log("realm box: the tutorial's " + place.Pickup + " at " + place.X + "," + place.Y + " collected");
						place.Pickup = ResourceType.Count;
						taken.Add(place);
					}
					send(Changes(account, taken));
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>A work starts at the place; the state tells it, and when its seconds are over it is done.</summary>
		static void Start(Account account, Place place, CellActionType work, int seconds, object gate, Action<string> send)
		{
			place.Work = work;
			place.Seconds = seconds;
			GameServer.Log("realm box: the tutorial's " + work + " of " + place.Type + " at " + place.X + "," + place.Y + " started");
			send(Changes(account, new[] { place }));
			if (seconds >= ProductionSeconds) return;
			place.Timer = new Timer(state =>
			{
				lock (gate)
				{
					if (place.Work != work) return;
					GameServer.Log("realm box: the tutorial's " + work + " of " + place.Type + " at " + place.X + "," + place.Y + " done");
					send(Done(account, place));
				}
			}, null, seconds * 1000, Timeout.Infinite);
		}

		/// <summary>The place's work done: what the script's next steps at the cell wait for follows (ms_pickups),
		/// and a place held at the work's WaitConstructionOf moves on. The state telling it.</summary>
		static string Done(Account account, Place place)
		{
			CellActionType work = place.Work;
			place.Work = CellActionType.None;
			List<Place> changed = new List<Place> { place };
			switch (work)
			{
				case CellActionType.Collecting:
					// A felled tree leaves its stumps and the wood for the woodcutter to collect.
					place.Type = place.Type == GridCellType.PineForest ? GridCellType.PineStumps : GridCellType.DecidStumps;
					place.Pickup = ResourceType.Wood;
					break;
				case CellActionType.Prospecting:
					// The prospectors set up their digsite where the script sends the player (SetDigsiteLocation).
					WaitCellSelected select = SelectStep("Advisor_Action_Digsite");
					Place digsite = PlaceAt(account, select.X, select.Y);
					digsite.Type = GridCellType.Digsite;
					digsite.Source = place;
					changed.Add(digsite);
					break;
				case CellActionType.Digging:
					// What the dig unearths: the stone deposit the script's next advice tells of.
					place.Type = GridCellType.StoneDeposit;
					break;
				case CellActionType.Clearing:
					place.Type = GridCellType.Grass;
					break;
				case CellActionType.Construct:
					// Raised or lowered terrain is the meadow a level up or down.
					if (place.Type == GridCellType.Raising || place.Type == GridCellType.Lowering)
					{
						place.Level += place.Type == GridCellType.Raising ? 1 : -1;
						place.Type = GridCellType.Grass;
					}
					break;
			}
			foreach (TutorialCommand command in TutorialCommandSequence.Commands)
			{
				WaitHighlightedPickupTaken pickup = command as WaitHighlightedPickupTaken;
				if (pickup == null || pickup.X != place.X || pickup.Y != place.Y || !ms_pickups.ContainsKey(pickup.AdvisorText)) continue;
				CellActionType leaves = (CellActionType)ms_pickups[pickup.AdvisorText][1];
				if (leaves == work) place.Pickup = (ResourceType)ms_pickups[pickup.AdvisorText][0];
				else if (work == CellActionType.Construct) { place.Work = leaves; place.Seconds = ProductionSeconds; }
			}
			bool held = account.TutorialStep < Steps && TutorialCommandSequence.Commands[account.TutorialStep].Type == TutorialCommandType.WaitConstructionOf;
			if (held && !Waiting(account))
			{
				SkipServerSteps(account);
				GameServer.Log("realm box: the tutorial moves on to step " + account.TutorialStep + " (section " + account.TutorialSection + ")");
			}
			return Changes(account, changed);
		}

		/// <summary>A realm state telling the places (their cells, works and pickups) and the tutorial's place.</summary>
		static string Changes(Account account, IEnumerable<Place> places)
		{
			StringBuilder text = new StringBuilder().Append(RealmServerMessageType.ClientRealmState).Append('\n');
			text.Append((char)ClientRealmStateSerializationToken.HexGrid).Append('\n');
			foreach (Place place in places) text.Append(Cell(account, place.X, place.Y)).Append('\n');
			text.Append((char)ClientHexGridSerializationToken.HexGridEnd).Append('\n');
			text.Append(Works(places, true));
			text.Append(Token(account)).Append((char)ClientRealmStateSerializationToken.ClientRealmStateEnd).Append('\n');
			return text.ToString();
		}

		/// <summary>The places' works (CellAction's client words: type, structure layer, not paused, the cell, the
		/// collector doing it or none, not rushed, no direction or count, a single timer, no child action), ended
		/// ones as None with their cell when all is told; and their pickups (a package: the resource, one unit, the
		/// collector it goes to or none, the cell's type), none when taken.</summary>
		static string Works(IEnumerable<Place> places, bool all)
		{
			StringBuilder works = new StringBuilder(), pickups = new StringBuilder();
			int workCount = 0, pickupCount = 0;
			foreach (Place place in places)
			{
				if (place.Work != CellActionType.None)
				{
					works.Append(' ').Append((int)place.Work).Append(' ').Append((int)CellActionLayer.Structure).Append(" 0 ").Append(place.X).Append(' ')
						.Append(place.Y).Append(' ').Append(place.Source != null ? place.Source.X + " " + place.Source.Y : "-1 -1").Append(" 0 0 0 ")
						.Append((int)TimerType.Single).Append(' ')
						.Append(EventTimer.Serialize(new EventTimer(place.Seconds), false)).Append((int)CellActionType.None);
					workCount++;
				}
				else if (all)
				{
					works.Append(' ').Append(CellActionType.None).Append(' ').Append(place.X).Append(' ').Append(place.Y);
					workCount++;
				}
				if (place.Pickup != ResourceType.Count || all)
				{
					pickups.Append(' ').Append(place.X).Append(' ').Append(place.Y);
					if (place.Pickup == ResourceType.Count) pickups.Append(" 0");
					else pickups.Append(" 1 ").Append(place.Pickup).Append(" 1 ").Append(place.Source != null ? place.Source.X + " " + place.Source.Y : "0 0")
						.Append(' ').Append(place.Type);
					pickupCount++;
				}
			}
			return (char)ClientRealmStateSerializationToken.ExclusiveCellActions + "" + workCount + works + "\n" +
				(char)ClientRealmStateSerializationToken.Pickups + pickupCount + pickups + "\n";
		}

		/// <summary>The works and pickups of the places the tutorial's orders changed, for a whole realm state.</summary>
		public static string Works(Account account)
		{
			return Running(account) ? Works(account.TutorialPlaces.Values, false) : "";
		}

		/// <summary>A cell as the tutorial left it (Place) or has it (LayoutAt), in the words NewRealm writes its
		/// cells in; null for the others and when the tutorial doesn't run.</summary>
		public static string Cell(Account account, int x, int y)
		{
			Place place;
			if (!account.TutorialPlaces.TryGetValue(y * NewRealm.Width + x, out place))
			{
				place = Running(account) ? Layout(x, y) : null;
				if (place == null) return null;
			}
			GridCellType type = place.Type == GridCellType.Ruins ? GridCellType.Houses : place.Type;
			// Level, grass, water distance and count, not wetted.
			string terrain = place.Water > 0 ? " 0 0 " + place.Water + " 0 " : " 3 9 0 0 ";
			return (char)ClientHexGridSerializationToken.Cell + " " + x + " " + y + " " + (int)type + " " + place.Level + terrain + (int)MobileType.None +
				" 0 " + (int)MasterType.None + " " + (int)UnitType.None + States(place);
		}

		/// <summary>The cell as the script has it (LayoutAt), or null: on the meadow's level (NewRealm's) but the road
		/// and the ruins on it, which are at the level paths are built on; a river's bed has water.</summary>
		static Place Layout(int x, int y)
		{
			GridCellType type = LayoutAt(x, y);
			if (type == GridCellType.None) return null;
			Place place = new Place { X = x, Y = y, Type = type };
			if (type == GridCellType.Path || type == GridCellType.Ruins) place.Level = GridCell.PathLevel;
			if (type == GridCellType.Riverbed) place.Water = 2;
			return place;
		}

		/// <summary>A structure's states (ClientStructure.InitialiseStates): its facing; built, at tier 0, whole or
		/// ruined (and then of no town); a town building of the castle's town (its power, no walls; the blacksmith
		/// needs a skilled worker at each tier); the woodcutter and the quarry collecting in range 2, not idle; a tree fully grown (rank 1
		/// of 1); a digsite's quarry (in its propagation range's top bytes), a deposit's stone; a path or bridge not
		/// connected yet. Cells with no structure have none.</summary>
		static string States(Place place)
		{
			GridCellType type = place.Type;
			string common = " " + (char)ClientHexGridSerializationToken.Common + " " + place.Direction + " -1 -1 False ";
			string built = (char)ClientHexGridSerializationToken.Constructable + " 0 " + (type == GridCellType.Ruins) + " 0 ";
			string collector = (char)ClientHexGridSerializationToken.Collector + " 2 False ";
			string town = (char)ClientHexGridSerializationToken.TownBuilding + " " + place.Power + " " + NewRealm.CastleX + " " + NewRealm.CastleY + " False ";
			string end = "" + (char)ClientHexGridSerializationToken.StatesEnd;
			switch (type)
			{
				case GridCellType.Blacksmith:
					return common + built + town + "1 1 1 " + end;
				case GridCellType.Ruins:
					return common + built + end;
				case GridCellType.Houses:
				case GridCellType.Barracks:
				case GridCellType.Church:
					return common + built + town + "0 0 0 " + end;
				case GridCellType.WoodCutter:
				case GridCellType.Quarry:
					return common + collector + built + end;
				case GridCellType.Digsite:
					return common + (char)ClientHexGridSerializationToken.Propagator + " " + (place.Source.X << 24 | place.Source.Y << 16) + " " + end;
				case GridCellType.StoneDeposit:
					return common + (char)ClientHexGridSerializationToken.Extractable + " " + ResourceType.Stone + " 10 10 " + end;
				case GridCellType.Path:
				case GridCellType.Bridge:
					return common + built + (char)ClientHexGridSerializationToken.Path + " False 0 " + end;
				case GridCellType.DecidForest:
				case GridCellType.PineForest:
					return common + (char)ClientHexGridSerializationToken.Producer + " 1 1 " + end;
				case GridCellType.Grass:
				case GridCellType.Riverbed:
				case GridCellType.DecidStumps:
				case GridCellType.PineStumps:
					return "";
				default:
					return common + built + end;
			}
		}
	}
}
