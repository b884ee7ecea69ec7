/// <summary>
/// Extension method telling whether a resource type is exactly ResourceType.Gold.
/// </summary>
public static class ResourceTypeInfo
{
	public static bool IsGold(this ResourceType resource)
	{
		return resource == ResourceType.Gold;
	}
}
