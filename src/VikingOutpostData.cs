/*
 * Holds a Viking outpost round's state, its players and optionally the previous round's results,
 * and converts all of it to and from space-separated text. Serialize writes an optional
 * "PreviousResults" word followed by the nested round, then the scalar fields, the shipment cost,
 * a player count and each player's words. Deserialize reads the same sequence from a TextReader
 * through ParsingHelpers.ReadWord, recursing for the nested round. Remaining times are counted
 * from a Unix-time end stamp against the current Unix time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;

class Version
{
  public const int CurrentVersion = 121;
}

public class VikingOutpostDetails
{
	public VikingOutpostDetails( TextReader reader )
	{
		Deserialize( reader );
	}

  public VikingOutpostDetails( int mapIndex
                             , List<VikingOutpostPlayerDetails> currentPlayersDetails
                             , ConstructionCost shipmentDesc
                             , bool hasTicket
                             , bool hasOutpostAvailable
                             , int weekEnds = -1
                             , VikingOutpostDetails previousOutpostResults = null )
  {
		// A value of -1 means no end time was given, so the round ends now and HasEnded is true at
		// once.
		if ( weekEnds == -1 )
		{
			weekEnds = TimeHelpers.GetUnixTime();
		}

  	m_weekEndsTimeStamp = weekEnds;
    MapIndex = mapIndex;
    PreviousOutpostResults = previousOutpostResults;
    // A null player list becomes an empty one, so TopOutpostDetails and Serialize always have a
    // list to work on.
    m_playersDetails = currentPlayersDetails != null ? currentPlayersDetails : new List<VikingOutpostPlayerDetails>();
    HasTicket = hasTicket;
    m_hasOutpostAvailable = hasOutpostAvailable;
    ShipmentDesc = shipmentDesc;
  }

  public int ShipmentsMade { get; set; }
  public bool ShowEntryPanel { get; set; }
  public bool HasTicket { get; set; }
	public bool HasOutpostAvailable { get { return m_hasOutpostAvailable; } }
  public bool HasEnded { get { return RemainingSeconds <= 0.0f; } }
  /// <summary>
  /// The difference is truncated to whole seconds and clamped at zero. For example, an end stamp of
  /// 1000 at time 900 gives 100.
  /// </summary>
  public float RemainingSeconds { get { return Math.Max( 0, (int)(m_weekEndsTimeStamp - TimeHelpers.GetUnixTime()) ); } }
  public int MapIndex { get; private set; }
  public ConstructionCost ShipmentDesc { get; private set; }
  public VikingOutpostDetails PreviousOutpostResults { get; private set; }
  /// <summary>
  /// Counts down to 7200 seconds after the round's end stamp. With an end of 1000 at time 900, this
  /// gives 7300.
  /// </summary>
  public float NextRemainingSeconds { get { return Math.Max( 0, (int)(m_weekEndsTimeStamp + 7200 - TimeHelpers.GetUnixTime()) ); } }
	public VikingOutpostPlayerDetails TopOutpostDetails { get { return m_playersDetails.Count > 0 ? m_playersDetails[0] : null; } } //could be null
  public List<VikingOutpostPlayerDetails> PlayersDetails { get { return m_playersDetails; } }

	private const string PreviousResultsToken = "PreviousResults";
	
  private bool m_hasOutpostAvailable;
  private int m_weekEndsTimeStamp = -1;
  private readonly List<VikingOutpostPlayerDetails> m_playersDetails = new List<VikingOutpostPlayerDetails>();
	
  public string Serialize()
  {
  	string res = string.Empty;

    if ( PreviousOutpostResults != null )
    {
    	// Clearing the nested round's own link before writing limits the text to one level of
    	// history. Note that this changes the nested object itself.
    	PreviousOutpostResults.PreviousOutpostResults = null; //chain only one level (in case we have the results already serialized, no reason to send them twice)
    	res += PreviousResultsToken + " " + PreviousOutpostResults.Serialize() + " ";
    }
    
    res += ShipmentsMade + " "
         + ShowEntryPanel + " "
         + MapIndex + " " 
         + HasTicket + " "
         + m_hasOutpostAvailable + " "
         + m_weekEndsTimeStamp + " "
         + ConstructionCost.Serialize(ShipmentDesc) + " "
         ;
		
    // Each player's text ends with a space, so the entries can be concatenated and read back one
    // after another.
    res += m_playersDetails.Count + " ";
    foreach( var playerDetails in m_playersDetails ) {
      res += playerDetails.Serialize();
    }
		        
		return res; 
  }
  
  private void Deserialize( TextReader reader )
	{
	  string word = ParsingHelpers.ReadWord(reader);
	  
	  // The optional token is told apart from ShipmentsMade by the first word. When the token is
	  // present, the nested round consumes its own words from the same reader before ShipmentsMade
	  // is read.
	  if ( word == PreviousResultsToken )
	  {
	  	PreviousOutpostResults = new VikingOutpostDetails(reader);
	  	ShipmentsMade = int.Parse(ParsingHelpers.ReadWord(reader));
	  }
	  else
	  {
	    ShipmentsMade = int.Parse(word);
	  }
		ShowEntryPanel = bool.Parse(ParsingHelpers.ReadWord(reader));
    MapIndex    = int.Parse(ParsingHelpers.ReadWord(reader));
		HasTicket  = bool.Parse(ParsingHelpers.ReadWord(reader));
    m_hasOutpostAvailable = bool.Parse(ParsingHelpers.ReadWord(reader));
    m_weekEndsTimeStamp = int.Parse(ParsingHelpers.ReadWord(reader));
    ShipmentDesc = ConstructionCost.Deserialize( ParsingHelpers.ReadWord(reader) );
    
    // Clearing first means the list holds only the players read here.
    m_playersDetails.Clear();
    var length = int.Parse(ParsingHelpers.ReadWord(reader));
    for ( int i = 0; i < length; ++i )
    {
      m_playersDetails.Add( new VikingOutpostPlayerDetails(reader) );
    }
	}
}

public class VikingOutpostPlayerDetails
{
	public VikingOutpostPlayerDetails( TextReader reader )
	{
    // Names are written with spaces turned into underscores so that each name stays one word.
    // Reading turns every underscore back into a space, including any underscore the name had to
    // begin with.
    Name = ParsingHelpers.ReadWord(reader).Replace("_", " ");

    CrestAttributes = ReadIntArray(reader);

    PortraitAttributes = ReadIntArray(reader);

    ActionCount = int.Parse(ParsingHelpers.ReadWord(reader));
	}

  private static int[] ReadIntArray( TextReader reader )
  {
    var length = int.Parse(ParsingHelpers.ReadWord(reader));
    // A negative count is rejected with FormatException. A count of zero gives an empty array.
    if ( length < 0 )
    {
      throw new FormatException();
    }
    var values = new List<int>();
    for ( int i = 0; i < length; ++i )
    {
      values.Add( int.Parse(ParsingHelpers.ReadWord(reader)) );
    }
    return values.ToArray();
  }
  
  public VikingOutpostPlayerDetails( PlayerProfile profile, int actionCount = 99 )
  {
  	// Without a profile, a placeholder name and the default crest and portrait setups are used.
  	var hasProfile = profile != null;
  	
    Name = hasProfile ? profile.Name : "Default Generated";
    CrestAttributes = hasProfile ? CrestConfig.Deserialize(profile.CrestSettingsSerialized).AttributeValues : CrestConfig.CreateDefaultSetup().AttributeValues;
    PortraitAttributes = hasProfile ? PortraitConfig.Deserialize(profile.PortraitSettingsSerialized).AttributeValues : PortraitConfig.CreateDefaultSetup(false).AttributeValues;
    ActionCount = actionCount;
  }

  public string Name { get; private set; }
  public int[] CrestAttributes { get; private set; }
  public int[] PortraitAttributes { get; private set; }
  public int ActionCount { get; set; }

  public string Serialize()
  {
  	string res = Name.Replace(" ", "_") + " ";
    
    res += CrestAttributes.Length + " ";
    foreach( var att in CrestAttributes ) {
      res += att + " ";
    }
    
    res += PortraitAttributes.Length + " ";
    foreach( var att in PortraitAttributes ) {
      res += att + " ";
    }

    res += ActionCount + " ";
  	
  	return res;
  }
}
