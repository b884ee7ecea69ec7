using System;
using System.IO;

/// <summary>
/// The heroes tables of the current decade, one for each HeroType.
/// </summary>
public class HeroesCategoriesDetails
{
	/// <summary>
	/// Reads a line holding the decade end time (Unix seconds) and the decade ended flag
	/// (True/False), then one table for each hero type in HeroType order.
	/// </summary>
	public HeroesCategoriesDetails( TextReader reader )
	{
		string[] words = ParsingHelpers.ReadLine(reader);
		m_decadeEndsTimeStamp = int.Parse(words[0]);
		DecadeEnded = bool.Parse(words[1]);
		m_categories = new HeroCategoryDetails[(int)HeroType.Count];
		for ( int i = 0; i < m_categories.Length; ++i )
		{
			m_categories[i] = new HeroCategoryDetails( (HeroType)i, reader );
		}
	}

	/// <summary>
	/// Set when a decade has just ended and its winners have not been shown yet.
	/// </summary>
	public bool DecadeEnded { get; set; }

	/// <summary>
	/// Whole hours left until the decade ends, rounded down and never below zero.
	/// </summary>
	public int RemainingHoursInDecade { get { return Math.Max( 0, m_decadeEndsTimeStamp - TimeHelpers.GetUnixTime() ) / TimePeriod.Hour; } }

	public HeroCategoryDetails GetHeroCategoryDetails( HeroType heroType )
	{
		return m_categories[(int)heroType];
	}

	private readonly int m_decadeEndsTimeStamp;
	private readonly HeroCategoryDetails[] m_categories;
}
