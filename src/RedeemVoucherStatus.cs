/// <summary>
/// Names voucher redeem results: four error codes 0 to 3, then Success at 4.
/// </summary>
public enum RedeemVoucherStatus
{
	ErrorUnknown,
	ErrorUsed,
	ErrorExpired,
	ErrorInvalid,
	Success
}
