/// <summary>
/// The tabs of the finances panel group. Shop, Voucher and Exchange are 0 to 2 because
/// FinancesPanelGroup indexes its three tab panels by the value cast to int.
/// </summary>
public enum FinancesPanelGroupTabType
{
	Shop,
	Voucher,
	Exchange,
	CompactShop,
	GlobalMarket,
	Loans,
	None
}
