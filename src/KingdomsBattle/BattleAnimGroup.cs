/*
 * Holds one animation category per BattleAnimCategoryType slot. Groups are serialized in the same
 * count-prefixed word format as categories and variations, so a whole group can be rebuilt from
 * one comma-separated string.
 */
namespace KingdomsBattle
{
    public class BattleAnimGroup
    {
        public BattleAnimCategory[] Categories = new BattleAnimCategory[(int)BattleAnimCategoryType.Count];

        private const string Comma = ",";

        /// <summary>
        /// Returns null for an empty slot or a category with no variations, so callers test only
        /// one value.
        /// </summary>
        public BattleAnimInfo[] GetVariations(BattleAnimCategoryType categoryType)
        {
            var category = Categories[(int)categoryType];
            return category != null && category.Variations.Length > 0 ? category.Variations : null;
        }

        /// <summary>
        /// Empty slots are written as "x" and read back as null, keeping every slot in its
        /// position.
        /// </summary>
        public static string Serialize(BattleAnimGroup o)
        {
            if (o == null)
                return "x";

            string s = "v,";

            if (o.Categories == null)
                s += "-1,";
            else
            {
                s += o.Categories.GetLength(0) + ",";
                foreach (var p in o.Categories)
                    s += BattleAnimCategory.Serialize(p) + ",";
            }

            return s.Substring(0, s.Length - 1);
        }

        public static BattleAnimGroup Deserialize(string s)
        {
            var words = s.Trim().Split(',');
            int i = 0;
            return Deserialize(words, ref i);
        }

        /// <summary>
        /// With a count of -1, the field initializer's array stays in place rather than becoming
        /// null; it is sized to BattleAnimCategoryType.Count with empty slots.
        /// </summary>
        public static BattleAnimGroup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
                return null;

            var o = new BattleAnimGroup();

            int count = int.Parse(words[i++]);
            if (count >= 0)
            {
                o.Categories = new BattleAnimCategory[count];
                for (int j = 0; j < count; ++j)
                    o.Categories[j] = BattleAnimCategory.Deserialize(words, ref i);
            }

            return o;
        }
    }
}
