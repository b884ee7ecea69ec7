/*
 * Holds seven integer resource amounts and converts them to and from two text forms. The static
 * Serialize/Deserialize pair uses commas with a leading "v" marker, or "x" for null.
 * Serialize(TextWriter) writes a space-separated form without a marker, which the TextReader
 * constructor reads back. Amount and SetResourceAmount map ResourceType values onto the fields.
 * Each operator returns a new instance computed field by field.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    [Serializable]
    public class ConstructionCost
    {
        const string Comma = ",";

        public int Gold;
        public int Silver;
        public int Food;
        public int Stone;
        public int Wood;
        public int CraftingMaterial;
        public int SilverBracelet;

        public ConstructionCost()
        {
        }

        public ConstructionCost(TextReader reader)
        {
            Deserialize(reader);
        }

        /// <summary>
        /// Copies all seven fields; toCopy must not be null.
        /// </summary>
        public ConstructionCost(ConstructionCost toCopy)
        {
            Gold = toCopy.Gold;
            Silver = toCopy.Silver;
            Food = toCopy.Food;
            Stone = toCopy.Stone;
            Wood = toCopy.Wood;
            CraftingMaterial = toCopy.CraftingMaterial;
            SilverBracelet = toCopy.SilverBracelet;
        }

        public ConstructionCost(ResourceType type, int amount)
        {
            SetResourceAmount(type, amount);
        }

        /// <summary>
        /// When both types are the same, the second amount wins.
        /// </summary>
        public ConstructionCost(ResourceType type0, int amount0, ResourceType type1, int amount1)
        {
            SetResourceAmount(type0, amount0);
            SetResourceAmount(type1, amount1);
        }

        public ConstructionCost(int gold, int silver = 0, int food = 0, int stone = 0, int wood = 0, int craftingMaterial = 0, int silverBracelet = 0)
        {
            Gold = gold;
            Silver = silver;
            Food = food;
            Stone = stone;
            Wood = wood;
            CraftingMaterial = craftingMaterial;
            SilverBracelet = silverBracelet;
        }

        /// <summary>
        /// Amounts 1 to 7 in field order give "v,1,2,3,4,5,6,7". The Substring cuts off the comma
        /// that follows the last field.
        /// </summary>
        public static string Serialize(ConstructionCost o)
        {
            if (o == null)
                return "x";

            var formatted = "v," + o.Gold + "," + o.Silver + "," + o.Food + "," + o.Stone + "," + o.Wood + "," + o.CraftingMaterial + "," + o.SilverBracelet + ",";
            return formatted.Substring(0, formatted.Length - 1);
        }

        /// <summary>
        /// Trims the whole string and starts at word 0; a null string throws here.
        /// </summary>
        public static ConstructionCost Deserialize(string s)
        {
            int i = 0;
            return Deserialize(s.Trim().Split(','), ref i);
        }

        /// <summary>
        /// Reads from words[i] and leaves i just past what it consumed: one word for "x", eight
        /// otherwise. This lets callers keep parsing the same array. The first word is only
        /// compared with "x", so any other value counts as the marker. Exceptions from int.Parse
        /// are not caught.
        /// </summary>
        public static ConstructionCost Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
                return null;
            var o = new ConstructionCost { Gold = int.Parse(words[i++]), Silver = int.Parse(words[i++]),
                Food = int.Parse(words[i++]), Stone = int.Parse(words[i++]), Wood = int.Parse(words[i++]), CraftingMaterial = int.Parse(words[i++]), SilverBracelet = int.Parse(words[i++]) };
            return o;
        }

        /// <summary>
        /// Sums Gold through CraftingMaterial only, so SilverBracelet is not counted. Amounts that
        /// cancel out, such as Gold 5 and Food -5, also read as zero.
        /// </summary>
        public bool IsZero
        {
            get
            {
                return (Gold + Silver + Food + Stone + Wood + CraftingMaterial == 0);
            }
        }

        /// <summary>
        /// Writes seven space-separated numbers with a trailing space and no marker.
        /// </summary>
        public virtual void Serialize(TextWriter writer)
        {
            writer.Write(Gold + " " + Silver + " " + Food + " " + Stone + " " + Wood + " " + CraftingMaterial + " " + SilverBracelet + " ");
        }

        public List<KeyValuePair<ResourceType, int>> Items
        {
            get
            {
                var list = new List<KeyValuePair<ResourceType, int>>();
                // Casts each integer 0 to 13 to ResourceType. Amount gives 0 for types it does not
                // map, so only positive amounts of mapped types are listed, in enum value order.
                for (int i = 0; i < 14; ++i)
                {
                    int sub = Amount((ResourceType)i);
                    if (sub > 0)
                        list.Add(new KeyValuePair<ResourceType, int>((ResourceType)i, sub));
                }
                return list;
            }
        }

        public int Amount(ResourceType type)
        {
            switch (type)
            {
                case ResourceType.Gold:
                    return Gold;
                case ResourceType.Silver:
                    return Silver;
                case ResourceType.Food:
                    return Food;
                case ResourceType.Stone:
                    return Stone;
                case ResourceType.Wood:
                    return Wood;
                case ResourceType.CraftingMaterial:
                    return CraftingMaterial;
                case ResourceType.SilverBracelets:
                    return SilverBracelet;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Types without a field are ignored, so the ResourceType constructors leave every field at
        /// 0 for them.
        /// </summary>
        public void SetResourceAmount(ResourceType type, int amount)
        {
            switch (type)
            {
                case ResourceType.Gold:
                    Gold = amount;
                    break;
                case ResourceType.Silver:
                    Silver = amount;
                    break;
                case ResourceType.Food:
                    Food = amount;
                    break;
                case ResourceType.Stone:
                    Stone = amount;
                    break;
                case ResourceType.Wood:
                    Wood = amount;
                    break;
                case ResourceType.CraftingMaterial:
                    CraftingMaterial = amount;
                    break;
                case ResourceType.SilverBracelets:
                    SilverBracelet = amount;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Any exception stops reading and is swallowed. Fields parsed before the failure keep
        /// their new values, and the rest keep what they had, which is 0 for a new instance.
        /// </summary>
        protected void Deserialize(TextReader reader)
        {
            try
            {
                Gold = int.Parse(ParsingHelpers.ReadWord(reader));
                Silver = int.Parse(ParsingHelpers.ReadWord(reader));
                Food = int.Parse(ParsingHelpers.ReadWord(reader));
                Stone = int.Parse(ParsingHelpers.ReadWord(reader));
                Wood = int.Parse(ParsingHelpers.ReadWord(reader));
                CraftingMaterial = int.Parse(ParsingHelpers.ReadWord(reader));
                SilverBracelet = int.Parse(ParsingHelpers.ReadWord(reader));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rounds with Math.Round's default banker's rounding. For example, Gold 5 times 0.5 gives
        /// 2.5, which becomes 2, while 7 times 0.5 gives 3.5, which becomes 4.
        /// </summary>
        public static ConstructionCost operator *(ConstructionCost lhs, float scalar)
        {
            return new ConstructionCost((int)Math.Round(lhs.Gold * scalar),
                                        (int)Math.Round(lhs.Silver * scalar),
                                        (int)Math.Round(lhs.Food * scalar),
                                        (int)Math.Round(lhs.Stone * scalar),
                                        (int)Math.Round(lhs.Wood * scalar),
                                        (int)Math.Round(lhs.CraftingMaterial * scalar),
                                        (int)Math.Round(lhs.SilverBracelet * scalar));
        }

        public static ConstructionCost operator +(ConstructionCost lhs, ConstructionCost rhs)
        {
            return new ConstructionCost(lhs.Gold + rhs.Gold,
                                        lhs.Silver + rhs.Silver,
                                        lhs.Food + rhs.Food,
                                        lhs.Stone + rhs.Stone,
                                        lhs.Wood + rhs.Wood,
                                        lhs.CraftingMaterial + rhs.CraftingMaterial,
                                        lhs.SilverBracelet + rhs.SilverBracelet);
        }

        /// <summary>
        /// There is no clamping, so Wood 3 minus Wood 5 gives -2.
        /// </summary>
        public static ConstructionCost operator -(ConstructionCost lhs, ConstructionCost rhs)
        {
            return new ConstructionCost(lhs.Gold - rhs.Gold,
                                        lhs.Silver - rhs.Silver,
                                        lhs.Food - rhs.Food,
                                        lhs.Stone - rhs.Stone,
                                        lhs.Wood - rhs.Wood,
                                        lhs.CraftingMaterial - rhs.CraftingMaterial,
                                        lhs.SilverBracelet - rhs.SilverBracelet);
        }
    }
}
