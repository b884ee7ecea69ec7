/*
 * Holds four integer camera border values and turns them into space-separated words and back,
 * always in the order Up, Down, Left, Right.
 */
using System.IO;

namespace KingdomsRealm
{
    public class CameraBorders
    {
        public int Up, Down, Left, Right;

        public static CameraBorders Deserialize(TextReader reader)
        {
            // Each ReadWord call takes the next word, so this order must match Serialize.
            return new CameraBorders { Up = int.Parse(ParsingHelpers.ReadWord(reader)), Down = int.Parse(ParsingHelpers.ReadWord(reader)), Left = int.Parse(ParsingHelpers.ReadWord(reader)), Right = int.Parse(ParsingHelpers.ReadWord(reader)) };
        }

        public string Serialize()
        {
            return Up + " " + Down + " " + Left + " " + Right;
        }
    }

}
