/*
 * Converts a Gift and its nested GiftElement array to and from one comma-separated string.
 * Serialize writes a marker word, the fields and an element count, then adds each element's own
 * comma-separated words, so the result is one flat word list. Deserialize splits that list and
 * walks it with a shared index that each nested Deserialize advances.
 */
using System;

public class Gift
{
    private const string Comma = ",";

    public string GifterName;               // The nickname of the player that made this gift possible.
    public int    GifterValue;              // The value of the GifterName
    public GiftElement[] Elements;          // Array of opened gift elements

    public Gift() {}

    public static string Serialize(Gift o)
    {
        // Null becomes the single word "x", which Deserialize turns back into null.
        if (o == null) return "x";
        var s = "v,";
        s += EncodeString(o.GifterName) + ",";
        s += o.GifterValue + ",";
        // A null array is written as count -1 so it reads back as null, apart from an empty array,
        // which is written as 0.
        if (o.Elements == null) 
        {
            s += "-1,";
        } 
        else 
        {
            s += o.Elements.GetLength(0) + ",";
            foreach (var element in o.Elements) 
            { 
                s += GiftElement.Serialize(element) + ","; 
            }
        }

        // Drops the trailing comma. Example: name "Bob", value 5 and one element with Value 3 give
        // "v,Bob,5,1,v,<type name>,3".
        return s.Substring(0, s.Length - 1);
    }

    public static Gift Deserialize(string s)
    {
        var words = s.Trim().Split(Comma.ToCharArray());
        var i = 0;
        return Deserialize(words, ref i);
    }

    public static Gift Deserialize(string[] words, ref int i)
    {
        // Only "x" is tested; any other first word is taken as the marker and skipped.
        if (words[i++] == "x") return null;
        var o = new Gift();
        o.GifterName = DecodeString(words[i++]);
        o.GifterValue = int.Parse(words[i++]);

        var elementsCount = int.Parse(words[i++]);
        if (elementsCount >= 0) 
        {
            o.Elements = new GiftElement[elementsCount];
            for (var p = 0; p < elementsCount; p++) 
            { 
                o.Elements[p] = GiftElement.Deserialize(words, ref i); 
            }
        }
      
        return o;
    }
    
    /// <summary>
    /// Commas in the name become semicolons so they don't split the word. A name that already holds
    /// a semicolon is rejected, because decoding would turn that semicolon into a comma.
    /// </summary>
    private static string EncodeString(string s) 
    {
        if (s == null) return "x";
		if (s.Contains(";")) throw new Exception("Nesting too deep");
        return s.Replace(',', ';');
    }

    private static string DecodeString(string s)
    {
        return s == "x" ? null : s.Replace(';', ',');
    }

    public class GiftElement
    {
        public GiftElementType Type;
        public int Value;                       // The value of the 'Type'.

        public GiftElement() {}

        public static string Serialize(GiftElement o)
        {
            if (o == null) return "x";
            var s = "v,";
            s += o.Type + ",";
            s += o.Value + ",";
            return s.Substring(0, s.Length - 1);
        }

        public static GiftElement Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x") return null;
            var o = new GiftElement();
            // Type was written as its enum name, so Enum.Parse turns it back into the value.
            o.Type = (GiftElementType) Enum.Parse(typeof(GiftElementType), words[i++]);
            o.Value = int.Parse(words[i++]);
            return o;
        }
    }
}
