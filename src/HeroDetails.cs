/// <summary>
/// Implements the details of one hero of the decade: a player listed in a hero category with the
/// count of actions (pledges made or duels won) that placed them there.
/// </summary>
public class HeroDetails
{
    /// <summary>
    /// The user name.
    /// </summary>
    public string Name;

    /// <summary>
    /// The serialized portrait config.
    /// </summary>
    public string PortraitSerialized;

    /// <summary>
    /// The serialized crest config.
    /// </summary>
    public string CrestSerialized;

    /// <summary>
    /// The pledges made or duels won, depending on the hero category.
    /// </summary>
    public int ActionCount;

    /// <summary>
    /// The serialized PVP rank.
    /// </summary>
    public string PVPRankSerialized;

    /// <summary>
    /// Gets an array of portrait attribute indices.
    /// </summary>
    public int[] PortraitAttributes { get { return PortraitSerialized != null ? PortraitConfig.Deserialize(PortraitSerialized).AttributeValues : null; } }

    /// <summary>
    /// Gets an array of crest attribute indices.
    /// </summary>
    public int[] CrestAttributes { get { return CrestSerialized != null ? CrestConfig.Deserialize(CrestSerialized).AttributeValues : null; } }

    /// <summary>
    /// Gets the PVP rank. (20 if no rank is set)
    /// </summary>
    public int PvPRank { get { return PVPRankSerialized != null ? PVPRank.Deserialize(PVPRankSerialized).Rank : 20; } }

    /// <summary>
    /// Layout is "v,Name,Portrait,Crest,ActionCount,PVPRank", or "x" for null. Strings are encoded
    /// as in FriendDetails: "x" is null and semicolons stand for commas.
    /// </summary>
    public static HeroDetails Deserialize(string s)
    {
        string[] words = s.Trim().Split(',');
        if (words[0] == "x")
            return null;

        int i = 1;
        var o = new HeroDetails();
        o.Name = DecodeString(words[i++]);
        o.PortraitSerialized = DecodeString(words[i++]);
        o.CrestSerialized = DecodeString(words[i++]);
        o.ActionCount = int.Parse(words[i++]);
        o.PVPRankSerialized = DecodeString(words[i++]);
        return o;
    }

    private static string DecodeString(string s)
    {
        return (s == "x") ? null : s.Replace(';', ',');
    }
}
