/*
 * Converts an array of animation variations to a comma-separated word list and back, nesting each
 * BattleAnimInfo's own words after a count.
 */
namespace KingdomsBattle
{
    public class BattleAnimCategory
    {
        public BattleAnimInfo[] Variations;

        private const string Comma = ",";

        /// <summary>
        /// Null becomes "x". Otherwise the output is "v", the count (-1 for a null array) and each
        /// variation, so one variation gives "v,1,v,Run,3,500,250". The Substring drops the
        /// trailing comma.
        /// </summary>
        public static string Serialize(BattleAnimCategory o)
        {
            if (o == null)
                return "x";

            string s = "v,";

            if (o.Variations == null)
                s += "-1,";
            else
            {
                s += o.Variations.GetLength(0) + ",";
                foreach (var p in o.Variations)
                    s += BattleAnimInfo.Serialize(p) + ",";
            }

            return s.Substring(0, s.Length - 1);
        }

        public static BattleAnimCategory Deserialize(string s)
        {
            var words = s.Trim().Split(',');
            int i = 0;
            return Deserialize(words, ref i);
        }

        /// <summary>
        /// Reads from position i and leaves i after the last word consumed, so nested reads chain;
        /// a negative count leaves Variations null.
        /// </summary>
        public static BattleAnimCategory Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
                return null;

            var o = new BattleAnimCategory();

            int count = int.Parse(words[i++]);
            if (count >= 0)
            {
                o.Variations = new BattleAnimInfo[count];
                for (int j = 0; j < count; ++j)
                    o.Variations[j] = BattleAnimInfo.Deserialize(words, ref i);
            }

            return o;
        }
    }
}
