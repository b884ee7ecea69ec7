using System;
using System.IO;

/// <summary>
/// One player on a heroes table: who they are, how they look and what they did.
/// </summary>
public class HeroDetails
{
	public HeroDetails( TextReader reader )
	{
		// Underscores stand for spaces, so a name reads as a single word.
		Name = ParsingHelpers.ReadWord(reader).Replace("_", " ");
		CrestAttributes = ReadIntArray(reader);
		PortraitAttributes = ReadIntArray(reader);
		ActionCount = int.Parse(ParsingHelpers.ReadWord(reader));
		PvPRank = int.Parse(ParsingHelpers.ReadWord(reader));
	}

	public string Name { get; private set; }
	public int[] CrestAttributes { get; private set; }
	public int[] PortraitAttributes { get; private set; }
	/// <summary>
	/// Pledges made for a saint protector, duels won for a greatest duelist.
	/// </summary>
	public int ActionCount { get; private set; }
	public int PvPRank { get; private set; }

	/// <summary>
	/// A count followed by that many values; a negative count is rejected.
	/// </summary>
	private static int[] ReadIntArray( TextReader reader )
	{
		var length = int.Parse(ParsingHelpers.ReadWord(reader));
		if ( length < 0 )
		{
			throw new FormatException();
		}
		var values = new int[length];
		for ( int i = 0; i < length; ++i )
		{
			values[i] = int.Parse(ParsingHelpers.ReadWord(reader));
		}
		return values;
	}
}
