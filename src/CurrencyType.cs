/// <summary>
/// None is 0; the shop cycles the real currencies 1 to 4.
/// </summary>
public enum CurrencyType
{
	None,
	USD,
	GBP,
	Eur,
	Yen
}
