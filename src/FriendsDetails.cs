using System;

/// <summary>
/// A collection of friend details. Provides serialization / deserialization functionality.
/// </summary>
public class FriendsDetails
{
    /// <summary>
    /// Upper bound on friends; nothing in this class checks it, so Serialize and Deserialize accept
    /// any count.
    /// </summary>
    public const int MaxFriendCount = 5;

    // Serialization seperators
    private const string Comma = ",";

    // List of friend details
    public FriendDetails[] Friends;

    /// <summary>
    /// Gets the friend with the specified ID. Returns null if the friend could not be found.
    /// </summary>
    public FriendDetails GetFriend(int friendID)
    {
        if (Friends == null)
            return null;

        foreach (var detail in Friends)
        {
            if (detail.ID == friendID)
            {
                return detail;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the name of the friend with the specified ID, or null if the friend could not be found.
    /// </summary>
    public string GetFriendName(int friendID)
    {
        var details = GetFriend(friendID);
        return details != null ? details.Name : null;
    }

    #region Serialization

    /// <summary>
    /// Layout is "v,&lt;count&gt;,&lt;friend&gt;,&lt;friend&gt;..." with count -1 for a null array,
    /// or "x" alone for a null object. For example, two friends give "v,2," followed by each
    /// friend's seven fields.
    /// </summary>
    public static string Serialize(FriendsDetails o)
    {
        if (null == o) return "x"; // x => null

        string ret = "v" + Comma;

        if (o.Friends == null)
        {
            ret += "-1" + Comma;
        }
        else
        {
            // The count must precede the entries, because Deserialize reads exactly that many
            // friends and does not look for a terminator.
            ret += o.Friends.GetLength(0) + Comma;
            foreach (var originalFriend in o.Friends)
            {
                ret += FriendDetails.Serialize(originalFriend) + Comma;
            }

        }

        // Every field appends a trailing comma, so the last one is dropped here. An empty array
        // gives "v,0".
        return ret.Substring(0, ret.Length - 1); // remove last comma
    }

    /// <summary>
    /// Deserialize the specified string and returns a FriendsDetails object
    /// </summary>
    public static FriendsDetails Deserialize(string s)
    {
        // This splits on every comma, so the friend strings must not contain raw commas.
        // FriendDetails.EncodeString keeps them out.
        string[] words = s.Trim().Split(',');
        int c = 0;
        return Deserialize(words, ref c);
    }

    /// <summary>
    /// Deserialize the specified string and returns a FriendsDetails object
    /// </summary>
    public static FriendsDetails Deserialize(string[] words, ref int i)
    {
        // Is "null"?
        if (words[i++] == "x")
            return null;

        var o = new FriendsDetails();

        int count = int.Parse(words[i++]);
        // A negative count leaves Friends null, which mirrors the -1 written for a null array.
        if (count >= 0)
        {
            o.Friends = new FriendDetails[count];
            for (int index = 0; index < count; ++index)
            {
                o.Friends[index] = FriendDetails.Deserialize(words, ref i);
            }
        }

        return o;
    }

    #endregion Serialization
}
