/// <summary>
/// Declares shop enums for store platforms, item kinds, authorization results and shop states; in
/// ShopItemType, None and Count both equal 9, the number of items.
/// </summary>
public enum ShopType
{
	None,
	Steam,
	GooglePlay,
	Apple,
	Windows10
}

public enum ShopItemType
{
	StarterPack,
	GoldPack0,
	GoldPack1,
	GoldPack2,
	GoldPack3,
	GoldPack4,
	SteamDLCPack0,
	SteamDLCPack1,
	SteamDLCPack2,
	None,
	Count = 9
}

public enum TransactionAuthorizationType
{
	None,
	UserValidated,
	UserDeclined
}

public enum ShopState
{
	Unavailable,
	Idle,
	Waiting,
	Busy
}
