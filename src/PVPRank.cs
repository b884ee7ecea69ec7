using System;

/// <summary>
/// A player's duelling rank, from 20 (lowest) to 1 (highest), with the medals won at that rank:
/// MedalIndex 0 bronze, 1 silver, 2 gold. A won duel earns the next medal, and a won duel with
/// gold moves one rank up and starts again at bronze; a lost duel takes one medal back but never
/// a rank.
/// </summary>
[Serializable]
public class PVPRank
{
    private const string Comma = ",";

    public const int LowestRank = 20;
    public const int HighestRank = 1;
    public const int MedalCount = 3;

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
            else if (MedalIndex > 0)
            {
                MedalIndex--;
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
