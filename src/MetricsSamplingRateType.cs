/// <summary>
/// Orders metrics sampling levels from Off (0) to On (4); Count is 5.
/// </summary>
public enum MetricsSamplingRateType
{
	Off,
	VeryLow,
	Low,
	Medium,
	On,
	Count
}
