using System;

/// <summary>
/// What a master asks of the player: an objective type and the count to reach.
/// </summary>
[Serializable]
public class MasterObjective
{
    private const string Comma = ",";

    public MasterObjectiveType ObjectiveType;
    public int ObjectiveValue;

    public MasterObjective()
    {
    }

    /// <summary>
    /// "v,Type,Value", or "x" for null.
    /// </summary>
    public static string Serialize(MasterObjective o)
    {
        if (o == null)
        {
            return "x";
        }
        string s = "v,";
        s += o.ObjectiveType + Comma;
        s += o.ObjectiveValue + Comma;
        return s.Substring(0, s.Length - 1);
    }

    public static MasterObjective Deserialize(string[] words, ref int i)
    {
        if (words[i++] == "x")
        {
            return null;
        }
        MasterObjective o = new MasterObjective();
        o.ObjectiveType = (MasterObjectiveType)Enum.Parse(typeof(MasterObjectiveType), words[i++]);
        o.ObjectiveValue = int.Parse(words[i++]);
        return o;
    }
}
