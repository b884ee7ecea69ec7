/*
 * Counts down Seconds from InitialSeconds and derives elapsed time and progress fractions from the
 * two. Serialize saves the remaining fraction instead of raw seconds, along with the total, paused
 * time and server advance total. Initialise rebuilds a timer from those words and returns null for
 * a null reader or a total that is not positive. UpdateInitialTime rescales the remaining time to
 * a new total.
 */
using System;
using System.IO;

namespace KingdomsRealm
{
	public class EventTimer
	{
		public float InitialSeconds;
		public float Seconds;
		public float PausedTime;
		public float ServerTimeAdvanceTotal;

		public EventTimer(float seconds)
		{
			Seconds = seconds;
			InitialSeconds = seconds;
		}

		public bool DirtyForClient { get; set; }

		public float SecondsPassed
		{
			get { return InitialSeconds - Seconds; }
		}

		public float Progress
		{
			get { return 1.0f - ProgressRemaining; }
		}

		public float ProgressRemaining
		{
			// A zero total reads as nothing remaining, which avoids dividing by zero. 30 seconds
			// left of 120 gives 0.25 remaining and 0.75 Progress.
			get { return (InitialSeconds > 0)?Seconds/InitialSeconds:0; }
			set { Seconds = InitialSeconds*value; }
		}

		public bool IsPaused
		{
			get { return PausedTime > 0; }
		}

		public static EventTimer Initialise(TextReader reader)
		{
			if (reader != null)
			{
				// The first word is the remaining fraction written by Serialize, so 0.25 of 120
				// rebuilds Seconds as 30.
				float amountPassed = float.Parse(ParsingHelpers.ReadWord(reader));
				float maxTime = float.Parse(ParsingHelpers.ReadWord(reader));
				float pausedTime = float.Parse(ParsingHelpers.ReadWord(reader));
				float advanceTotal = float.Parse(ParsingHelpers.ReadWord(reader));
				bool valid = maxTime > 0;
				if (valid) return new EventTimer(maxTime*amountPassed)
				{
					PausedTime = pausedTime,
					InitialSeconds = maxTime,
					ServerTimeAdvanceTotal = advanceTotal
				};
			}
			return null;

		}

		public static string Serialize(EventTimer timer, bool serverSave)
		{
			string data;
			if (timer != null)
			{
			    // On a server save the advance total is zeroed before writing, so 0 is stored.
			    if (serverSave) timer.ServerTimeAdvanceTotal = 0;

				if (timer.InitialSeconds > 0)
				{
					float amountPassed = timer.Seconds/timer.InitialSeconds;
					data = amountPassed + " " + timer.InitialSeconds + " " + timer.PausedTime + " " +
						   timer.ServerTimeAdvanceTotal + " ";
				}
				else
				{
					// Writing four zeros lets Initialise read them and return null.
					data = "0 0 0 0 ";
				}
				// Every non-null timer has its advance total reset after serializing, whatever
				// serverSave is.
				timer.ServerTimeAdvanceTotal = 0;

			}
			else
			{
				data = "0 0 0 0 ";
			}

			return data;
		}

		public void UpdateInitialTime(float newInitialTime, string context)
		{
			float amountPassed = Seconds / InitialSeconds;
			// Keeps the remaining fraction: 30 of 120 moved to a 60-second total leaves 15. The
			// result is capped at the new total, and a result of zero or less becomes 1 second.
			Seconds = Math.Min(newInitialTime, amountPassed * newInitialTime);
			if (Seconds <= 0.0f) Seconds = 1.0f;
			InitialSeconds = newInitialTime;
		}

		public void OnCycleCompleted()
		{
			DirtyForClient = true;
		}
	}
}
