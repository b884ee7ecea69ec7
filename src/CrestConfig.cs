/*
 * Stores a crest's appearance as a plain integer array, with its positions named by ConfigIndex.
 * Serialize and Deserialize use comma-separated text: a header word, then a count, then that many
 * values. The text "x" stands for a null config, and a count of -1 stands for a null array.
 */
using System;
using UnityEngine;

public class CrestConfig
{
    /// <summary>
    /// Positions in AttributeValues: the CrestAttributeType of each.
    /// </summary>
    public enum ConfigIndex
    {
        BACKGROUND_PATTERN = CrestAttributeType.Background,
        PORTRAIT_PRIMARY_COLOUR = CrestAttributeType.PrimaryColour,
        PORTRAIT_SECONDARY_COLOUR = CrestAttributeType.SecondaryColour,
        SYMBOL_PRIMARY = CrestAttributeType.Emblem,
        SYMBOL_BACKGROUND_COLOUR = CrestAttributeType.EmblemColour,
        FRAME = CrestAttributeType.Layout
    }

    private const string Comma = ",";

    public int[] AttributeValues;

    public static CrestConfig CreateDefaultSetup()
    {
        // After the header, the 6 is the count, and the six numbers that follow are the attribute
        // values.
        return CrestConfig.Deserialize("v,6,6,13,1,12,5,3");
    }

    public static CrestConfig CreateBlackSetup()
    {
        return CrestConfig.Deserialize("v,6,0,3,5,-1,5,3");
    }

    public static string Serialize(CrestConfig o)
    {
        if (o == null)
        {
            return "x";
        }
        string text = "v,";
        if (o.AttributeValues == null)
        {
            text += "-1,";
        }
        else
        {
            text = text + o.AttributeValues.GetLength(0) + ",";
            int[] attributeValues = o.AttributeValues;
            for (int i = 0; i < attributeValues.Length; i++)
            {
                int num = attributeValues[i];
                text = text + num + ",";
            }
        }
        // Drops the final comma. For example, values {4, 9} build "v,2,4,9," and return "v,2,4,9",
        // while a null array gives "v,-1".
        return text.Substring(0, text.Length - 1);
    }

    public static CrestConfig Deserialize(string s)
    {
        string[] array = s.Trim().Split(new char[]
        {
            ','
        });
        int num = 0;
        return CrestConfig.Deserialize(array, ref num);
    }

    /// <summary>
    /// Advances i past every word it uses, so the caller can keep reading the words that come after
    /// the crest.
    /// </summary>
    public static CrestConfig Deserialize(string[] words, ref int i)
    {
        // Only "x" is checked here; any other first word is accepted as the header.
        if (words[i++] == "x")
        {
            return null;
        }
        CrestConfig crestConfig = new CrestConfig();
        int num = int.Parse(words[i++]);
        // A negative count, such as the -1 Serialize writes for a null array, leaves
        // AttributeValues null.
        if (num >= 0)
        {
            crestConfig.AttributeValues = new int[num];
            for (int j = 0; j < num; j++)
            {
                crestConfig.AttributeValues[j] = int.Parse(words[i++]);
            }
        }
        return crestConfig;
    }
}
