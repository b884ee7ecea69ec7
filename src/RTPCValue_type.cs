/// <summary>
/// Names four RTPC value scopes, numbered 0 to 3 with Default first.
/// </summary>
public enum RTPCValue_type
{
	RTPCValue_Default,
	RTPCValue_Global,
	RTPCValue_GameObject,
	RTPCValue_Unavailable
}
