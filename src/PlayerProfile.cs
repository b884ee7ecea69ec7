/*
 * Holds the player profile as plain fields and writes it out in two text forms. The first is a
 * newline-separated layout, with the numeric fields on the first line and one serialized string on
 * each following line. The second is a hand-built JSON object. The line form carries only some
 * fields: the expected battle result, registration and timer fields appear only in JSON.
 * PortraitConfig turns a portrait's attribute integers into a comma list that starts with a marker
 * word and a count, parses that list back, and builds default portraits from fixed strings.
 */
using System;
using System.Text;
using System.Security;


//***
//
// Summary: This is a format that holds a minimal load of data, needed to transfer and persist the player profile.
//
// We save this as a text to enhance persistence over game updates. 
//
public class PlayerProfile
{
    public string Name;             
    
    public int UserId;
    public int Gold;
    public int Honor;

    /// <summary>
    /// These strings are written verbatim, so the line layout holds only if none contains a
    /// newline, and the JSON stays valid only if none contains a quote or backslash.
    /// </summary>
    public string PVPRankSerialized; 
    public string ArmyConfigSerialized;
    public string PortraitSettingsSerialized;
    public string CrestSettingsSerialized;
    public string UnlockGatedContentSerialized;
    public string BattleStatsTrackerSerialized;

    public string ExpectedBattleResult;
    public int ExpectedBattleResultTimeLimit;
    public bool IsRegistered;
    public int LastPromptedForRegistration;

    public int NextDecadeEnds;

    public int MostPledgesMadeEver;

    public int NextVikingOutpostEnds;
    public int VikingOutpostShipmentsCount;

    public string GetContentInUnityFileFormat()
    {
        StringBuilder content = new StringBuilder(1024);

        // 1st line
        content.Append(UserId + " " + Gold + " " + Honor + " " + MostPledgesMadeEver + " " + VikingOutpostShipmentsCount + "\n");

        // 2nd line - contains the name
        content.Append(Name + "\n");

        //3rd line 
        content.Append(PVPRankSerialized + "\n");

        //4th line 
        content.Append(ArmyConfigSerialized + "\n");

        //5th line 
        content.Append(PortraitSettingsSerialized + "\n");

        //6th line 
        content.Append(CrestSettingsSerialized + "\n");

        //7th line 
        content.Append(UnlockGatedContentSerialized + "\n");

        //8th line 
        content.Append(BattleStatsTrackerSerialized + "\n");

        // A null field appends as an empty line, so the output always has eight newline-terminated
        // lines.
        return content.ToString();
    }

    public string GetContentInJsonFormat()
    {
        // Fields go out in a fixed order with CRLF breaks and a tab indent; booleans become true
        // or false literals, and every string field is wrapped in quotes.
        StringBuilder content = new StringBuilder(2048);
        
        content.Append("{\r\n");
        content.Append("\t\"UserId\": " + UserId + ",\r\n");
        content.Append("\t\"Gold\": " + Gold + ",\r\n");
        content.Append("\t\"MostPledgesMadeEver\": " + MostPledgesMadeEver + ",\r\n");
        content.Append("\t\"ArmyConfigSerialized\": \"" + ArmyConfigSerialized + "\",\r\n");
        content.Append("\t\"PortraitSettingsSerialized\": \"" + PortraitSettingsSerialized + "\",\r\n");
        content.Append("\t\"CrestSettingsSerialized\": \"" + CrestSettingsSerialized + "\",\r\n");
        content.Append("\t\"UnlockGatedContentSerialized\": \"" + UnlockGatedContentSerialized + "\",\r\n");
        content.Append("\t\"Name\": \"" + Name + "\",\r\n");
        content.Append("\t\"PVPRankSerialized\": \"" + PVPRankSerialized + "\",\r\n");
        content.Append("\t\"BattleStatsTrackerSerialized\": \"" + BattleStatsTrackerSerialized + "\",\r\n");
        content.Append("\t\"Honor\": " + Honor + ",\r\n");
        content.Append("\t\"ExpectedBattleResult\": \"" + ExpectedBattleResult + "\",\r\n");
        content.Append("\t\"ExpectedBattleResultTimeLimit\": " + ExpectedBattleResultTimeLimit + ",\r\n");
        content.Append("\t\"IsRegistered\": " + (IsRegistered ? "true" : "false") + ",\r\n");
        content.Append("\t\"LastPromptedForRegistration\": " + LastPromptedForRegistration + ",\r\n");
        content.Append("\t\"NextDecadeEnds\": " + NextDecadeEnds + ",\r\n");
        content.Append("\t\"NextVikingOutpostEnds\": " + NextVikingOutpostEnds + ",\r\n");
        // The last member has no trailing comma, so adding a field after it needs a comma here.
        content.Append("\t\"VikingOutpostShipmentsCount\": " + VikingOutpostShipmentsCount + "\r\n");
        content.Append("}");

        return content.ToString();
    }
}

public class PortraitConfig
{
    /// <summary>
    /// Both defaults use Serialize's format: the marker v, the count 8, then eight attribute
    /// values, the first of which Gender reads.
    /// </summary>
    public const string DefaultSerializedPortraitMale =
        "v,8,0,1,15,0,-1,10,-1,2";

    public const string DefaultSerializedPortraitFemale =
        "v,8,1,1,14,4,-1,3,-1,2";

    private const string Comma = ",";

    public int[] AttributeValues;

    /// <summary>
    /// Throws if AttributeValues is null or empty, because gender is read from index 0.
    /// </summary>
    public GenderType Gender { get { return (GenderType)AttributeValues[0]; } }

    public PortraitConfig()
    {
    }

    // typically used for default guest profiles, etc.
    public static PortraitConfig CreateDefaultSetup(bool male)
    {
        return Deserialize(male ? DefaultSerializedPortraitMale : DefaultSerializedPortraitFemale);
    }

    public static string Serialize(PortraitConfig o)
    {
        // Null serializes as the single word x, which Deserialize turns back into null.
        if (o == null)
            return "x";
        
        var ret = "v,";
        
        // A null array is recorded as count -1, so it round-trips as null rather than as an empty
        // array.
        if (o.AttributeValues == null)
            ret += "-1,";
        else
        {
            ret += o.AttributeValues.GetLength(0) + Comma;
            foreach (int a in o.AttributeValues)
                ret += a + Comma;
        }
        // Drops the trailing comma; for example, values {3,7} build "v,2,3,7," and return
        // "v,2,3,7".
        return ret.Substring(0, ret.Length - 1);
    }

    public static PortraitConfig Deserialize(string s)
    {
        var words = s.Trim().Split(',');
        var i = 0;

        return Deserialize(words, ref i);
    }

    // i incremented in place as it is parsed.
    public static PortraitConfig Deserialize(string[] words, ref int i)
    {
        // The first word is consumed whatever it is; any value other than x, including v, is
        // accepted as the marker without a check.
        if (words[i++] == "x")
            return null;

        var o = new PortraitConfig();

        // A negative count leaves AttributeValues null; a count larger than the remaining words
        // throws IndexOutOfRangeException, and a non-numeric word makes int.Parse throw
        // FormatException.
        var attributes = int.Parse(words[i++]);
        if (attributes >= 0)
        {
            o.AttributeValues = new int[attributes];
            for (var j = 0; j < attributes; ++j)
                o.AttributeValues[j] = int.Parse(words[i++]);
        }

        // On return, i points just past this portrait's words, so a caller can keep parsing later
        // fields from the same array.
        return o;
    }
}
