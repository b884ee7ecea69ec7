/*
 * Wraps a client mobile as a selectable item. Cell and position are forwarded to the mobile, the
 * name comes from localized strings, and ProgressDetails picks which timer the selection UI shows.
 * ProgressDetails checks the mobile's states in a fixed priority and builds a
 * SelectionItemProgressDetails from the matching cell action, or returns null when none applies.
 */
using KingdomsRealm;

namespace KingdomsClient
{
	public class MobileSelection : SelectionItem
	{
		/// <summary>
		/// The wrapped mobile, set once in the constructor; the overriding properties all read from
		/// it or from its cell.
		/// </summary>
		readonly ClientMobile m_mobile;

		public MobileSelection(ClientMobile mobile, ClientRealmState realmState)
			: base(realmState)
		{
			m_mobile = mobile;
		}

		public override ClientGridCell Cell
		{
			get { return m_mobile.ClientGridCell; }
		}

		public override UnityEngine.Vector3 Position
		{
			get { return m_mobile.Position; }
		}

		public ClientMobile Mobile
		{
			get { return m_mobile; }
		}
		
		public override string Name
		{
			get
			{
				// The name comes from the mobile stored on the cell, not directly from m_mobile. A
				// cell without grazers, or a type other than Sheep or Cattle, falls through to the
				// fixed English text below.
				if (Cell.HasGrazers)
				{
					switch (Cell.ClientMobile.Type)
					{
						case MobileType.Sheep: return m_realmState.UIManager.LanguageManager.GetLocalizedString(LocalizedStringID.Sheep_Name);
						case MobileType.Cattle: return m_realmState.UIManager.LanguageManager.GetLocalizedString(LocalizedStringID.Cattle_Name);
					}
				}

				return "Unrecognised Mobile";
			}
		}

		public override SelectionItemProgressDetails ProgressDetails
		{
			get
			{
				GameTimerType timerType = GameTimerType.None;

				// States are checked in priority order: an exclusive processing action wins over
				// freezing, freezing wins over wool regrowth, and wool wins over grazing; the
				// first match returns.
				if (m_mobile.IsBeingProcessed)
				{
					// CellActionType.None is passed as the type argument, and the action type
					// found is then mapped to a grazer action to choose the timer kind.
					CellAction activeAction = m_mobile.RealmState.GetExclusiveCellAction(m_mobile.GridCell, CellActionType.None);
					GrazerActionType grazerAction = SharedMobile.CellToGrazerAction(activeAction.CellActionType);

					// Any grazer type and action pair not listed leaves timerType as None, but
					// details are still returned with the action's timer.
					switch (m_mobile.Grazer.GrazerType)
					{
						case GrazerType.Sheep:
							switch (grazerAction)
							{
								case GrazerActionType.Shear: timerType = GameTimerType.SheepBeingSheared; break;
								case GrazerActionType.Butcher: timerType = GameTimerType.SheepBeingButchered; break;
								case GrazerActionType.Clear: timerType = GameTimerType.ClearingSheep; break;
							}
							break;

						case GrazerType.Cattle:
							switch (grazerAction)
							{
								case GrazerActionType.Skin: timerType = GameTimerType.CattleBeingSkinned; break;
								case GrazerActionType.Trade: timerType = GameTimerType.CattleBeingTraded; break;
								case GrazerActionType.Clear: timerType = GameTimerType.ClearingCattle; break;
							}
							break;
					}

					return new SelectionItemProgressDetails(activeAction.EventTimer, timerType, activeAction.Rushed, ProgressAction);
				}

				if (m_mobile.IsFreezing)
				{
					// The freezing timer kind is the sheep one whatever the grazer type.
					timerType = GameTimerType.SheepFreezing;
					CellAction action = m_mobile.RealmState.GetCellAction(m_mobile.GridCell, CellActionType.Freezing);
					return new SelectionItemProgressDetails(action.EventTimer, timerType, action.Rushed, ProgressAction);
				}

				// Only sheared sheep show wool regrowth; sheared cattle fall through to the
				// grazing check.
				if (m_mobile.HasBeenSheared && m_mobile.Grazer.GrazerType == GrazerType.Sheep)
				{
					CellAction woolAction = m_mobile.RealmState.GetCellAction(m_mobile.GridCell, CellActionType.ProducingWool);
					return new SelectionItemProgressDetails(woolAction.EventTimer, GameTimerType.SheepProducingWool, woolAction.Rushed, ProgressAction);
				}

				// Grazing progress is shown only while the group is below its maximum size; a full
				// group yields null.
				if (m_mobile.IsGrazing && m_mobile.Grazer.GroupSize < m_mobile.Grazer.MaxGroupSize)
				{
					float totalSeconds, secondsRemaining;
					CellAction grazingAction = m_mobile.ClientRealmState.GetCellAction(m_mobile.GridCell, CellActionType.Grazing);
					// Group size and maximum are passed as zero-based ranks, e.g. a group of 3
					// with maximum 5 becomes rank 2 of 4. If the helper returns false, no details
					// are produced.
					if (TimeHelpers.CalculateRankBasedTimeDetails(m_mobile.Grazer.GroupSize - 1, m_mobile.Grazer.MaxGroupSize - 1, grazingAction.TimeRemaining, grazingAction.TimeTotal, out totalSeconds, out secondsRemaining))
					{
						switch (m_mobile.Grazer.GrazerType)
						{
							case GrazerType.Cattle: timerType = GameTimerType.CattleGrazing; break;
							case GrazerType.Sheep: timerType = GameTimerType.SheepGrazing; break;
						}

						return new SelectionItemProgressDetails(secondsRemaining, totalSeconds, grazingAction.IsPaused, timerType, ProgressAction);
					}
				}
				
				return null;
			}
		}
	}
}
