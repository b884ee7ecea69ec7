using System;

/// <summary>
/// A player's duelling rank, from 20 (lowest) to 1 (highest), with the medals won at that rank:
/// MedalIndex 0 bronze, 1 silver, 2 gold. A won duel earns the next medal, and a won duel with
/// gold moves one rank up and starts again at bronze. From rank 17 onwards a lost duel strips a
/// medal: gold or silver goes back one medal, bronze costs the rank (one rank down, with gold),
/// but never below rank 17, where the bronze is stripped and no medal (-1) is left. Above rank
/// 17 a lost duel changes nothing.
/// </summary>
[Serializable]
public class PVPRank
{
    private const string Comma = ",";

    public const int LowestRank = 20;
    public const int HighestRank = 1;
    public const int MedalCount = 3;
    /// <summary>The rank from which a lost duel strips a medal, and below which it never falls.</summary>
    public const int LowestLosingRank = 17;

    public int Rank = LowestRank;
    public int MedalIndex;

    /// <summary>
    /// Whether the last Modify changed the rank or the medal. Not part of the text form.
    /// </summary>
    [NonSerialized]
    public bool Changed;

    public PVPRank()
    {
    }

    public PVPRank(PVPRank other)
    {
        Rank = other.Rank;
        MedalIndex = other.MedalIndex;
        Changed = other.Changed;
    }

    /// <summary>
    /// Applies a duel result; friendly duels change nothing.
    /// </summary>
    public void Modify(bool won, bool friendly)
    {
        int oldRank = Rank;
        int oldMedalIndex = MedalIndex;

        if (!friendly)
        {
            if (won)
            {
                if (MedalIndex < MedalCount - 1)
                {
                    MedalIndex++;
                }
                else if (Rank > HighestRank)
                {
                    Rank--;
                    MedalIndex = 0;
                }
            }
            else if (Rank <= LowestLosingRank)
            {
                if (MedalIndex > 0 || Rank == LowestLosingRank)
                {
                    MedalIndex = Math.Max(MedalIndex - 1, -1);
                }
                else
                {
                    Rank++;
                    MedalIndex = MedalCount - 1;
                }
            }
        }

        Changed = Rank != oldRank || MedalIndex != oldMedalIndex;
    }

    /// <summary>
    /// "v,Rank,MedalIndex", or "x" for null.
    /// </summary>
    public static string Serialize(PVPRank o)
    {
        if (o == null)
        {
            return "x";
        }
        string s = "v,";
        s += o.Rank + Comma;
        s += o.MedalIndex + Comma;
        return s.Substring(0, s.Length - 1);
    }

    public static PVPRank Deserialize(string s)
    {
        string[] words = s.Trim().Split(',');
        int i = 0;
        if (words[i++] == "x")
        {
            return null;
        }
        PVPRank o = new PVPRank();
        o.Rank = int.Parse(words[i++]);
        o.MedalIndex = int.Parse(words[i++]);
        return o;
    }
}
