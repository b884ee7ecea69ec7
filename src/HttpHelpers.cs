using System;

public static class HttpHelpers
{
	/// <summary>
	/// Escapes a value for one URL path segment or query value: reserved characters, '/' included,
	/// become %XX.
	/// </summary>
	public static string UrlEncode( string value )
	{
		return Uri.EscapeDataString( value ?? string.Empty );
	}
}
