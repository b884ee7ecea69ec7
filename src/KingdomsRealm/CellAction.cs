/*
 * Represents one timed action on a grid cell and carries it through start, cancel and completion
 * by handing itself to RealmState callbacks, while an EventTimer tracks its progress. Actions
 * nest: each may hold a ChildAction, and both the text reader constructor and Serialize walk that
 * chain recursively. The child's type token leads its own record, and a None token ends the chain.
 * One integer field backs several meanings (direction, worker index, kill counts, grass level),
 * and the action type decides which one applies. The static tables classify every action type for
 * priority, passivity and reinstatement.
 */
using System;
using System.IO;

namespace KingdomsRealm
{
	public class CellAction
	{
		readonly RealmState m_realmState;
		readonly GridCell m_sourceCell;
		GridCell m_targetCell;
	    /// <summary>
	    /// Shared storage read through Direction, WorkerIndex, PreviousGrassLevel and the two kill
	    /// counters, so writing one overwrites the others. The kill counters split it: the low 16
	    /// bits hold workers and bits 16 and up hold skilled workers.
	    /// </summary>
	    int m_handyInt;

	    /// <summary>
	    /// When existingTimer is given it is reused as is and time is ignored; otherwise a new
	    /// timer starts from time seconds. Direction is stored in the shared integer.
	    /// </summary>
	    public CellAction(RealmState realmState, CellActionType actionType, CellActionLayer actionLayer, float time,
			TimerType timerType, GridCell targetCell, GridCell sourceCell = null, bool rushed = false, int direction = 0,
			EventTimer existingTimer = null, GridCellType originalCellType = default(GridCellType))
		{
			m_realmState = realmState;
			m_sourceCell = sourceCell;
			m_targetCell = targetCell;

			CellTypeToRevertTo = originalCellType;
			
			Rushed = rushed;
			Direction = direction;
			
			CellActionType = actionType;
			CellActionLayer = actionLayer;
			TimerType = timerType;
			EventTimer = existingTimer ?? new EventTimer(time);
		}

		/// <summary>
		/// Reads one record in the order Serialize writes it, minus the leading action type, which
		/// the caller has already read and passes in. The order is layer, stacked-pause flag,
		/// target x y, source x y, rushed flag, direction, shared integer, timer type, timer, then
		/// the child's type. serverData selects the name-based token form written by
		/// Serialize(true).
		/// </summary>
		public CellAction(RealmState realmState, CellActionType actionType, TextReader reader, bool serverData = false)
		{
			m_realmState = realmState;

			CellActionType = actionType;

			CellActionLayer = (CellActionLayer)ParsingHelpers.ReadToken<CellActionLayer>(reader, serverData);
            WasPausedWhenStacked = ParsingHelpers.ReadTokenBool(reader, serverData);

			var x = int.Parse(ParsingHelpers.ReadWord(reader));
			var y = int.Parse(ParsingHelpers.ReadWord(reader));
			m_targetCell = realmState.HexGrid.GetCell(x, y);

			x = int.Parse(ParsingHelpers.ReadWord(reader));
			y = int.Parse(ParsingHelpers.ReadWord(reader));
			// A negative source x marks an action with no source cell, matching the -1 -1 that
			// Serialize writes for that case.
			m_sourceCell = x >= 0 ? realmState.HexGrid.GetCell(x, y) : null;

			Rushed = ParsingHelpers.ReadTokenBool(reader, serverData);
			// Direction and the shared integer are both stored in the record, but the next read
			// overwrites the value Direction just set, so the shared integer's stored value is the
			// one kept.
			Direction = int.Parse(ParsingHelpers.ReadWord(reader));
			m_handyInt = int.Parse(ParsingHelpers.ReadWord(reader));

			TimerType = (TimerType)ParsingHelpers.ReadToken<TimerType>(reader, serverData);
			EventTimer = EventTimer.Initialise(reader);

			var childActionType = (CellActionType)ParsingHelpers.ReadToken<CellActionType>(reader, serverData);
			// A None child type ends the chain. Any other type reads the child record from the
			// same reader, recursing until a None is found.
			if (childActionType != CellActionType.None)
			{
				ChildAction = new CellAction(realmState, childActionType, reader, serverData);
			}
		}

		public EventTimer EventTimer { get; set; }

		public CellAction ChildAction { get; set; }

        public bool WasPausedWhenStacked { get; set; }
		
		public bool IsPaused => EventTimer.IsPaused;
		
		public bool Rushed { get; private set; }

		/// <summary>
		/// Paying and rushing are one flag; there is no separate paid state.
		/// </summary>
		public bool PaidFor => Rushed;

		public int Direction
		{
			get => m_handyInt;
			private set => m_handyInt = value;
		}

		public int WorkerIndex => m_handyInt;

		public int WorkersKilled
		{
			get => m_handyInt & 0xFFFF;
			// Keeps the skilled count in bits 16 to 30 and ORs in the new value. Example: with
			// skilled at 3, setting WorkersKilled = 5 gives 0x30005 = 196613, and reading back
			// yields 5 and 3.
			set => m_handyInt = m_handyInt & 0x7FFF0000 | value;
		}

		public int SkilledWorkersKilled
		{
			get => m_handyInt >> 16;
			// Keeps the low 16 bits and shifts the new count up, so the two counters can be
			// updated in either order.
			set => m_handyInt = (m_handyInt & 0xFFFF) | (value << 16);
		}

		public int PreviousGrassLevel {
			get => m_handyInt;
			set => m_handyInt = value;
		}

		public GridCell SourceCell => m_sourceCell;

		public GridCell TargetCell => m_targetCell;

		public TimerType TimerType { get; private set; }

		public CellActionType CellActionType { get; private set; }

		public CellActionLayer CellActionLayer { get; private set; }

		public float TimeTotal => EventTimer.InitialSeconds;

		/// <summary>
		/// With no timer an action reports zero time left, zero Progress and a full
		/// ProgressRemaining of 1.
		/// </summary>
		public float TimeRemaining => EventTimer?.Seconds ?? 0;

		public GridCellType CellTypeToRevertTo { get; private set; }

		/// <summary>
		/// Fraction done. Example: InitialSeconds 60 and Seconds 15 give 1 - 0.25 = 0.75.
		/// </summary>
		public float Progress =>
			EventTimer != null ? 1 - EventTimer.Seconds / EventTimer.InitialSeconds : 0;

		public float ProgressRemaining => EventTimer?.ProgressRemaining ?? 1;

		public void OnCellActionStarted() => m_realmState.OnCellActionStarted(this);

		public void OnCancelled(bool cancellingAll) => m_realmState.OnCellActionCancelled(this, cancellingAll);

		// Return value indicates if split action has been scheduled when rushing to completion.
		public bool OnComplete(bool forced) => m_realmState.OnCellActionComplete(this, forced);

		/// <summary>
		/// True when cell equals either the source or the target. Because the source may be null, a
		/// null cell matches an action without a source.
		/// </summary>
		public bool InvolvesCell(GridCell cell) => m_sourceCell == cell || m_targetCell == cell;

		/// <summary>
		/// Builds a compact line that includes each child in turn and writes a 0 token after the
		/// last. Unlike Serialize, it writes the timer as only its initial seconds and paused
		/// state.
		/// </summary>
		public string SerializeWithoutTimer()
		{
			string s = "" +
				(int)CellActionType + " " + (int)CellActionLayer + " " + (WasPausedWhenStacked ? 0 : 1) + " " +
				m_targetCell.X + " " + m_targetCell.Y + " " +
				(m_sourceCell != null ? m_sourceCell.X + " " + m_sourceCell.Y + " " : -1 + " " + -1) + " " +
				(Rushed ? 0 : 1) + " " + Direction + " " + m_handyInt + " " + (int) TimerType + " " +
				EventTimer.InitialSeconds + " " + EventTimer.IsPaused + " ";
			if (ChildAction == null)
			{
				s += "0 ";
			}
			else
			{
				s += ChildAction.SerializeWithoutTimer();
			}

			return s;
		}

		/// <summary>
		/// Writes the record that the reader constructor parses, led by the action type. serverSave
		/// writes enum and bool names instead of numbers and 1/0. It is passed down to the timer
		/// and to each child, so the whole chain uses one form.
		/// </summary>
		public string Serialize(bool serverSave)
		{
			string s = "" +
				(serverSave ? "" + CellActionType : "" + (int)CellActionType) + " " +
				(serverSave ? "" + CellActionLayer : "" + (int)CellActionLayer) + " " +
				(serverSave ? "" + WasPausedWhenStacked : WasPausedWhenStacked ? "1" : "0") + " " +
				m_targetCell.X + " " + m_targetCell.Y + " " +
				(m_sourceCell != null ? m_sourceCell.X + " " + m_sourceCell.Y + " " : -1 + " " + -1) + " " +
				(serverSave ? "" + Rushed : Rushed ? "1" : "0") + " " +
				Direction + " " +
				m_handyInt + " " +
				(serverSave ? "" + TimerType : "" + (int)TimerType) + " " +
				EventTimer.Serialize(EventTimer, serverSave);

			if (ChildAction == null)
			{
			    // Ends the chain with a None type token, matching the reader constructor's stop
			    // test.
			    s += (serverSave ? "" + CellActionType.None : "" + 0) + " ";
			}
			else
			{
				s += ChildAction.Serialize(serverSave);
			}

			return s;
		}

		/// <summary>
		/// Maps each action type to one of four interruption priorities. Every type must appear
		/// here and in IsPassive and IsReinstatable, because an unlisted type throws
		/// ArgumentOutOfRangeException; a new enum value therefore needs a case in all three.
		/// </summary>
		public static CellActionPriority Priority(CellActionType actionType)
		{
			switch (actionType)
			{
				case CellActionType.Clearing:
				case CellActionType.BreakingIce:
				case CellActionType.Construct:
				case CellActionType.Demolish:
				case CellActionType.Digging: // RealmGameModeDigging handles Digging not Digging at a transition tile to Construct because cell transitions cancel actions.
				case CellActionType.Extracting:
				case CellActionType.Looting:
				case CellActionType.BuyingSheep:
				case CellActionType.BuyingCattle:
				case CellActionType.Shearing:
				case CellActionType.Butchering:
				case CellActionType.Trading:
				case CellActionType.Skinning:
				case CellActionType.Grazing:
				case CellActionType.ClearingGrazers:
					return CellActionPriority.Top;
				case CellActionType.Decay: // Can't actually happen because of transition cell rules, but it's already there.
				case CellActionType.Ruin:
				case CellActionType.Burning:
					return CellActionPriority.Insertable; // Transition tile restrictions. 
				case CellActionType.Producing:
				case CellActionType.CreatingWorker:
				case CellActionType.Prospecting:
				case CellActionType.Pledging:
				case CellActionType.Raiding:
				case CellActionType.Upgrading:
					return CellActionPriority.Pause; // Transition tile restrictions. 
				case CellActionType.Propagate:
				case CellActionType.Collecting:
				case CellActionType.Douse: // Can't happen on a transition tile.
				case CellActionType.FireImmune:
				case CellActionType.WorkerLifetime:
				case CellActionType.SkilledWorkerLifetime:
				case CellActionType.RaidingWall:
				case CellActionType.Cursing:
				case CellActionType.BeingCursed:
				case CellActionType.FillDam:
				case CellActionType.Freezing:
				case CellActionType.ProducingWool:
				case CellActionType.Tracking:
				case CellActionType.Crafting:
				case CellActionType.WaitingToCallIdle:
				case CellActionType.Migrating:
				case CellActionType.Navigating:
					return CellActionPriority.None; // Background events that really never interrupt.
				default:
					throw new ArgumentOutOfRangeException(actionType.ToString());
			}
		}

		/// <summary>
		/// Splits action types into a false group of work and timed actions and a true group of
		/// states. The existing comments mark many of the true group as not pausable or
		/// cancellable. Unlisted types throw as in Priority.
		/// </summary>
		public static bool IsPassive(CellActionType actionType)
		{
			switch (actionType)
			{
				case CellActionType.Clearing:
				case CellActionType.BreakingIce:
				case CellActionType.Construct:
				case CellActionType.Demolish:
				case CellActionType.Producing:
				case CellActionType.CreatingWorker:
				case CellActionType.Collecting:

				case CellActionType.Digging: // No need for cancel penalty, no state change requiring event transition.
				case CellActionType.Prospecting:
				case CellActionType.Decay: // Irreversable.
				case CellActionType.Ruin:
				case CellActionType.Burning:
				case CellActionType.Extracting:
				case CellActionType.Pledging:
				case CellActionType.Looting: // Instead of complete cancel.
				case CellActionType.Raiding:
				case CellActionType.Upgrading:
				case CellActionType.FillDam:
				case CellActionType.BuyingSheep:
				case CellActionType.BuyingCattle:
				case CellActionType.Shearing:
				case CellActionType.Butchering:
				case CellActionType.Trading:
				case CellActionType.Skinning:
				case CellActionType.Grazing:
				case CellActionType.ClearingGrazers:
				case CellActionType.Tracking:
				case CellActionType.Crafting:
					return false;
				case CellActionType.Propagate: // Normal event not really an action.
				case CellActionType.Douse: // Immune from cancel because needed to lift on fire result - pays GTE.
				case CellActionType.FireImmune: // Can't pause or cancel this state.
				case CellActionType.WorkerLifetime: // Can't pause or cancel this state.
				case CellActionType.SkilledWorkerLifetime: // Can't pause or cancel this state.
				case CellActionType.RaidingWall:
				case CellActionType.Cursing:
				case CellActionType.BeingCursed: // Can't pause or cancel this state.
				case CellActionType.Freezing:
				case CellActionType.ProducingWool:
				case CellActionType.WaitingToCallIdle: // Can't pause or cancel this state.
				case CellActionType.Migrating:
				case CellActionType.Navigating: // Can't Pause or cancel this state.
					return true;
				default:
					throw new ArgumentOutOfRangeException(actionType.ToString());
			}
		}

		/// <summary>
		/// Splits action types into two groups. The true group is production, upgrade, decay,
		/// burning, grazing, crafting and waiting actions. Unlisted types throw as in Priority.
		/// </summary>
		public static bool IsReinstatable(CellActionType actionType)
		{
			switch (actionType)
			{
				case CellActionType.Clearing:
				case CellActionType.BreakingIce:
				case CellActionType.Construct:
				case CellActionType.Demolish:
				case CellActionType.Propagate:
				case CellActionType.Collecting:

				case CellActionType.Digging: // No need for cancel penalty, no state change requiring event transition.
				case CellActionType.Douse: // See above.
				case CellActionType.FireImmune: // See above.
				case CellActionType.WorkerLifetime: // See above.
				case CellActionType.SkilledWorkerLifetime: // See above.
				case CellActionType.Looting:
				case CellActionType.Raiding:
				case CellActionType.RaidingWall:
				case CellActionType.Cursing:
				case CellActionType.BeingCursed: // See above.
				case CellActionType.FillDam:
				case CellActionType.BuyingSheep:
				case CellActionType.BuyingCattle:
				case CellActionType.Freezing:
				case CellActionType.Shearing:
				case CellActionType.Butchering:
				case CellActionType.Trading:
				case CellActionType.Skinning:
				case CellActionType.ProducingWool:
				case CellActionType.ClearingGrazers:
				case CellActionType.Tracking:
				case CellActionType.Migrating:
				case CellActionType.Navigating:
					return false;
				case CellActionType.Producing:
				case CellActionType.CreatingWorker:
				case CellActionType.Prospecting:
				case CellActionType.Decay:
				case CellActionType.Ruin:
				case CellActionType.Burning:
				case CellActionType.Extracting:
				case CellActionType.Pledging:
				case CellActionType.Upgrading:
				case CellActionType.Grazing:
				case CellActionType.Crafting:
				case CellActionType.WaitingToCallIdle: // See above.
					return true;
				default:
					throw new ArgumentOutOfRangeException(actionType.ToString());
			}
		}
	}
}
