using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// The part of the tutorial script the player is in: Length commands from StartIndex on, with
    /// CommandIndex counting the commands of the section already reached. A new section is empty.
    /// </summary>
    public class TutorialSection
    {
        public int StartIndex { get; private set; }

        public int Length { get; private set; }

        public int CommandIndex { get; private set; }

        public void Initialise(TextReader reader)
        {
            // Words come in the order start index, length and command index.
            StartIndex = int.Parse(ParsingHelpers.ReadWord(reader));
            Length = int.Parse(ParsingHelpers.ReadWord(reader));
            CommandIndex = int.Parse(ParsingHelpers.ReadWord(reader));
        }
    }
}
