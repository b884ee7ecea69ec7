/*
 * Snapshots a timer for the selection UI: remaining and total seconds, paused and rushed flags,
 * the timer kind and the related cell action, plus preformatted remaining-time text. Values are
 * copied at construction, so a new instance is needed to see the timer advance.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class SelectionItemProgressDetails
	{
		readonly float m_secondsRemaining;
		readonly float m_totalSeconds;
		readonly bool m_isPaused;
		readonly bool m_isRushed;

		public SelectionItemProgressDetails(EventTimer timer, GameTimerType timerType, bool rushed, CellAction cellAction)
		{
			CellAction = cellAction;
			// A null timer gives -1 for both values, which makes TimerNormal clamp 1 - (-1 / -1) =
			// 0 to 0.
			m_totalSeconds = timer != null ? timer.InitialSeconds : -1f;
			m_secondsRemaining = timer != null ? timer.Seconds : -1f;
			m_isPaused = timer != null && timer.IsPaused;
			m_isRushed = rushed;
			GameTimerType = timerType;
			// Zero or negative remaining time shows a single space rather than a formatted time.
			TimeRemainingText = m_secondsRemaining > 0f ? UIManager.FormatTimePartial(m_secondsRemaining, TimeHelpers.TimeFormat.Dynamic) : " ";
		}

		public SelectionItemProgressDetails(float seconds, float totalSeconds, bool isPaused, GameTimerType timerType, CellAction cellAction)
		{
			CellAction = cellAction;
			// This overload takes raw seconds for progress that is computed rather than read from
			// a timer; IsRushed stays false.
			m_totalSeconds = totalSeconds;
			m_secondsRemaining = seconds;
			m_isPaused = isPaused;
			GameTimerType = timerType;
			TimeRemainingText = m_secondsRemaining > 0f ? UIManager.FormatTimePartial(m_secondsRemaining, TimeHelpers.TimeFormat.Dynamic) : " ";
		}

		public CellAction CellAction { get; private set; }
		public GameTimerType GameTimerType { get; private set; }
		public string TimeRemainingText { get; private set; }

		public float SecondsRemaining
		{
			get { return m_secondsRemaining; }
		}

		public bool IsPaused
		{
			get { return m_isPaused; }
		}

		public bool IsRushed
		{
			get { return m_isRushed; }
		}

		public float TimerNormal
		{
			// This is the fraction elapsed, clamped to 0..1; e.g. 30 of 120 seconds remaining
			// gives 1 - 0.25 = 0.75.
			get { return Mathf.Clamp01(1f - m_secondsRemaining / m_totalSeconds); }
		}
	}
}
