/// <summary>
/// The answer to a friendly duel request, sent by the server by name.
/// </summary>
public enum FriendlyDuelResponseType
{
	None,
	Accept,
	Decline,
	Postpone,
	Error,
	Timedout
}
