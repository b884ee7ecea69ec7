using System;
using UnityEngine;

/// <summary>
/// Implements the details of a single friend. Provides serialization / deserialization functionality for a collection of friend details.
/// </summary>
public class FriendDetails
{
    // Serialization seperators
    private const string Comma = ",";

    /// <summary>
    /// The user identifier.
    /// </summary>
    public int ID;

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
    /// The honour.
    /// </summary>
    public int Honour;

    /// <summary>
    /// The serialized PVP rank.
    /// </summary>
    public string PVPRankSerialized;

    /// <summary>
    /// The status.
    /// </summary>
    public FriendStatus Status;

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

    #region Serialization Code

    /// <summary>
    /// Layout is "v,ID,Name,Portrait,Crest,Honour,PVPRank,Status", always eight words, or "x" for
    /// null. Deserialize reads the fields in this same order, so both methods must change together.
    /// </summary>
    public static string Serialize(FriendDetails o)
    {
        if (null == o)
            return "x"; // x => null

        string ret = "v" + Comma;

        ret += o.ID + Comma;
        ret += EncodeString(o.Name) + Comma;
        ret += EncodeString(o.PortraitSerialized) + Comma;
        ret += EncodeString(o.CrestSerialized) + Comma;
        ret += o.Honour + Comma;
        ret += EncodeString(o.PVPRankSerialized) + Comma;
        // The enum name is written rather than its number; Enum.Parse on the reading side accepts
        // either form.
        ret += o.Status + Comma;

        return ret.Substring(0, ret.Length - 1); // remove last comma
    }

    /// <summary>
    /// Deserialize the specified string and returns a FriendDetails object
    /// </summary>
    public static FriendDetails Deserialize(string s)
    {
        string[] words = s.Trim().Split(',');
        int c = 0;
        return Deserialize(words, ref c);
    }

    /// <summary>
    /// Deserialize the specified string and returns a FriendDetails object
    /// </summary>
    public static FriendDetails Deserialize(string[] words, ref int i)
    {
        // Is "null"?
        if (words[i++] == "x")
            return null;

        var o = new FriendDetails();
        o.ID = int.Parse(words[i++]);
        o.Name = DecodeString(words[i++]);
        o.PortraitSerialized = DecodeString(words[i++]);
        o.CrestSerialized = DecodeString(words[i++]);
        o.Honour = int.Parse(words[i++]);
        o.PVPRankSerialized = DecodeString(words[i++]);
        o.Status = (FriendStatus)Enum.Parse(typeof(FriendStatus), words[i++]);

        return o;
    }

    /// <summary>
    /// Null is stored as "x", so a real string equal to "x" would read back as null. Commas become
    /// semicolons so the field survives the outer Split(','). A string that already holds a
    /// semicolon is rejected, because it could not be told apart from an encoded comma. Example:
    /// "a,b" is written as "a;b".
    /// </summary>
    private static string EncodeString(string s)
    {
        if (s == null)
            return "x";

        if (s.Contains(";"))
            throw new Exception("Nesting too deep");

        return s.Replace(',', ';');
    }

    private static string DecodeString(string s)
    {
        // Reverses EncodeString: "x" becomes null and every semicolon becomes a comma again.
        return (s == "x") ? null : s.Replace(';', ',');
    }

    #endregion Serialization Code
}
