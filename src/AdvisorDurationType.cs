/// <summary>
/// How long an awarded advisor stays.
/// </summary>
public enum AdvisorDurationType
{
	Week2
}
