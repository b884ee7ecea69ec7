/// <summary>
/// Names operating systems, with Unknown as the zero default and UWP at 5.
/// </summary>
public enum OSType
{
	Unknown,
	Windows,
	OSX,
	IOS,
	Android,
	UWP
}
