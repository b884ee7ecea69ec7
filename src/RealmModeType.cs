/// <summary>
/// Names realm modes Normal (0) and Outpost (1); Count is 2.
/// </summary>
public enum RealmModeType
{
	Normal,
	Outpost,
	Count
}
