/// <summary>
/// Holds durations in seconds: 60 per minute, 3600 per hour, 86400 per day, 604800 per week, and
/// Infinite as the float 1E+08.
/// </summary>
internal static class TimePeriod
{
	public const int Minute = 60;

	public const int Hour = 3600;

	public const int Day = 86400;

	public const int Week = 604800;

	public const float Infinite = 1E+08f;
}
