using System.IO;

namespace KingdomsRealm
{
    public class WaterSource
    {
        public WaterSource(GridCell cell)
        {
            GridCell = cell;
            DeactivatingRegionIndex = 0;
        }

        public bool       IsBlocked               { get; set; }
        public GridCell   GridCell                { get; set; }
        public int        DeactivatingRegionIndex { get; set; }

        /// <summary>
        /// IsBlocked is never restored from the stream. A first word that is not a boolean is taken
        /// as the index itself, and a null reader leaves the index at 0.
        /// </summary>
        public void Initialise(TextReader reader)
        {
            DeactivatingRegionIndex = 0;

            if (reader != null)
            {
                // Read Is Blocked. It is deprecated but we need to pull the tokesn out of the stream
                bool  isValid;
                // Read any values that are no longer used
                string value = ParsingHelpers.ReadWord(reader);
                if (bool.TryParse(value, out isValid))
                {
                    value = ParsingHelpers.ReadWord(reader);
                }

                // int.Parse throws if the word is not a number.
                DeactivatingRegionIndex = int.Parse(value);
            }
        }

        public string SerializeState()
        {
            // Writes e.g. "False 3 ", which Initialise reads back as the skipped boolean and the
            // index.
            return IsBlocked + " " + DeactivatingRegionIndex + " ";
        }
    }
}
