/*
 * Describes one animation clip (name, clip index, and length and sync point in milliseconds) and
 * converts it to and from four comma-separated words after a presence marker.
 */
using System;

namespace KingdomsBattle
{
    public class BattleAnimInfo
    {
        public string Name;
        public int Index;
        public int LengthInMs;
        public int SyncTimeInMs;

        /// <summary>
        /// Converts milliseconds to Fixed32 seconds; for example, 1500 gives 1.5.
        /// </summary>
        public Fixed32 Length { get { return (Fixed32)LengthInMs / Fixed32.OneThousand; } }
        public Fixed32 SyncTime { get { return (Fixed32)SyncTimeInMs / Fixed32.OneThousand; } }

        private const string Comma = ",";

        public static string Serialize(BattleAnimInfo o)
        {
            if (o == null)
                return "x";

            string s = "v,";

            // Name "Run", Index 3, 500 ms and 250 ms serialize as "v,Run,3,500,250".
            s += EncodeString(o.Name) + ",";
            s += o.Index + ",";
            s += o.LengthInMs + ",";
            s += o.SyncTimeInMs + ",";

            return s.Substring(0, s.Length - 1);
        }

        public static BattleAnimInfo Deserialize(string s)
        {
            var words = s.Trim().Split(',');
            int i = 0;
            return Deserialize(words, ref i);
        }

        public static BattleAnimInfo Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
                return null;

            var o = new BattleAnimInfo();

            // Words must come in the order Serialize writes them; int.Parse throws on anything
            // non-numeric.
            o.Name = DecodeString(words[i++]);
            o.Index = int.Parse(words[i++]);
            o.LengthInMs = int.Parse(words[i++]);
            o.SyncTimeInMs = int.Parse(words[i++]);

            return o;
        }

        /// <summary>
        /// Commas in a name are written as semicolons so the name stays one word. A name that
        /// already holds a semicolon could not be told apart on reading, so it is rejected; a null
        /// name is written as "x".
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
            return s == "x" ? null : s.Replace(';', ',');
        }
    }
}
