using System.Collections.Generic;
using System.IO;

/// <summary>
/// The heroes table of one category, best first.
/// </summary>
public class HeroCategoryDetails
{
	public HeroCategoryDetails( HeroType heroType, TextReader reader )
	{
		HeroType = heroType;
		// The hero count comes first so the reader knows how many records follow.
		var length = int.Parse(ParsingHelpers.ReadWord(reader));
		for ( int i = 0; i < length; ++i )
		{
			m_heroesDetails.Add( new HeroDetails(reader) );
		}
	}

	public HeroType HeroType { get; private set; }
	public List<HeroDetails> HeroesDetails { get { return m_heroesDetails; } }
	/// <summary>
	/// The first entry, or null when the table is empty.
	/// </summary>
	public HeroDetails TopHeroDetails { get { return m_heroesDetails.Count > 0 ? m_heroesDetails[0] : null; } }

	private readonly List<HeroDetails> m_heroesDetails = new List<HeroDetails>();
}
