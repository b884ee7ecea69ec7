/*
 * Holds one public Fixed32 timer, set from the constructor's default.
 */
namespace KingdomsBattle
{
	public class Tier2AISwaptimer
	{
		public Fixed32 Timer;

		public Tier2AISwaptimer(Fixed32 defaultTimerValue)
		{
			Timer = defaultTimerValue;
		}
	}
}
