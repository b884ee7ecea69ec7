/*
 * Top of the animation data tree: one BattleAnimGroup per BattleAnimGroupType slot. It offers
 * lookup by type, a count of clip slots, and the same comma-separated serialization, nesting
 * groups, categories and variations into a single word list.
 */
namespace KingdomsBattle
{
    public class BattleAnimSetup
    {
        public BattleAnimGroup[] Groups = new BattleAnimGroup[(int)BattleAnimGroupType.Count];

        private const string Comma = ",";

        public BattleAnimGroup GetGroup(BattleAnimGroupType groupType)
        {
            // None has no slot, so it returns null.
            return groupType == BattleAnimGroupType.None ? null : Groups[(int)groupType];
        }

        /// <summary>
        /// Highest variation Index across all groups plus one, so it can size an array indexed by
        /// clip index; with no variations it is 1. Null categories are skipped.
        /// </summary>
        public int ClipCount
        {
            get
            {
                int maxIndex = 0;
                foreach (var group in Groups)
                    foreach (var category in group.Categories)
                    {
                        if (category == null)
                            continue;
                        foreach (var variation in category.Variations)
                            if (variation.Index > maxIndex)
                                maxIndex = variation.Index;
                    }

                return maxIndex + 1;
            }
        }

        public static string Serialize(BattleAnimSetup o)
        {
            if (o == null)
                return "x";

            string s = "v,";

            if (o.Groups == null)
                s += "-1,";
            else
            {
                s += o.Groups.GetLength(0) + ",";
                foreach (var p in o.Groups)
                    s += BattleAnimGroup.Serialize(p) + ",";
            }

            return s.Substring(0, s.Length - 1);
        }

        public static BattleAnimSetup Deserialize(string s)
        {
            var words = s.Trim().Split(',');
            int i = 0;
            return Deserialize(words, ref i);
        }

        /// <summary>
        /// Consumes the whole tree from one shared index. A count of -1 keeps the initializer's
        /// array of BattleAnimGroupType.Count empty slots.
        /// </summary>
        public static BattleAnimSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
                return null;

            var o = new BattleAnimSetup();

            int count = int.Parse(words[i++]);
            if (count >= 0)
            {
                o.Groups = new BattleAnimGroup[count];
                for (int j = 0; j < count; ++j)
                    o.Groups[j] = BattleAnimGroup.Deserialize(words, ref i);
            }

            return o;
        }
    }
}
