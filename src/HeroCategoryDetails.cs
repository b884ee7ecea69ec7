using System.Collections.Generic;
using System.IO;

/// <summary>
/// The heroes table of one category, best first.
/// </summary>
public class HeroCategoryDetails
{
	/// <summary>
	/// Reads a line holding the hero count, then one HeroDetails line for each hero.
	/// </summary>
	public HeroCategoryDetails( HeroType heroType, TextReader reader )
	{
		HeroType = heroType;
		var length = int.Parse(ParsingHelpers.ReadLine(reader)[0]);
		for ( int i = 0; i < length; ++i )
		{
			m_heroesDetails.Add( HeroDetails.Deserialize(reader.ReadLine()) );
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
