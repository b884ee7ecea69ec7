/// <summary>
/// The outcome of a friend request, sent by the server by name and sent back by name when the
/// player accepts, declines or blocks a request. None means no request is pending.
/// </summary>
public enum AddFriendStatus
{
	None,
	SuccessPending,
	SuccessCompleted,
	FailedItsYou,
	FailedDifferentWorld,
	FailedNotFound,
	FailedInFriendsList,
	FailedFriendMaxedOut,
	FailedYouMaxedOut,
	FailedBlocked,
	FailedDeclined
}
