/// <summary>
/// Ordered by rising quality.
/// </summary>
public enum CraftingQualityType
{
	Failed,
	Normal,
	Good,
	Perfect
}
