/// <summary>
/// Extension method, true only for the three SteamDLCPack shop item values.
/// </summary>
public static class ShopItemTypeInfo
{
	public static bool IsSteamDLCPack(this ShopItemType shopItem)
	{
		return shopItem == ShopItemType.SteamDLCPack0 || shopItem == ShopItemType.SteamDLCPack1 || shopItem == ShopItemType.SteamDLCPack2;
	}
}
