/// <summary>
/// Names five server transaction error kinds, numbered 0 to 4.
/// </summary>
public enum ServerTransactionErrorType
{
	Duplicate,
	FailedToSave,
	TransactionError,
	ServerError,
	DoesBelongToOtherPlayer
}
