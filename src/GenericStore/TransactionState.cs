/*
 * Names the states a store transaction can hold, with None as the zero default.
 */
namespace GenericStore
{
	public enum TransactionState
	{
		None,
		Pending,
		UserValidated,
		ServerValidated,
		Failed,
		WaitingForPurchaseAck,
		Processed
	}
}
