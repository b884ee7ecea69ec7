using System.IO;
using System.Text;

/// <summary>
/// Reads the text of a web response as UTF-8.
/// </summary>
public class KingdomsStreamReader : StreamReader
{
	public KingdomsStreamReader( Stream stream )
		: base( stream, Encoding.UTF8 )
	{
	}
}
