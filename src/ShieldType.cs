/// <summary>
/// Names shield sizes: None 0, Small to Large 1 to 3, and Count 4.
/// </summary>
public enum ShieldType
{
	None,
	Small,
	Medium,
	Large,
	Count
}
