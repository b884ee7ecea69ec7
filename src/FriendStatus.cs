/// <summary>
/// Where a friend is, or how a pending friend request stands. Sent by the server by name.
/// RequestSource and RequestTarget mark a duel request still waiting for an answer.
/// </summary>
public enum FriendStatus
{
	InRealm,
	InBattle,
	InOutpost,
	Offline,
	RequestSource,
	RequestTarget
}
