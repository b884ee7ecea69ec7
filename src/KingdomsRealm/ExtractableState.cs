using System;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// What is left to extract from a deposit, fish shoal, tomb or hunting ground.
    /// </summary>
    public class ExtractableState
    {
        public ResourceType ExtractableResource { get; private set; }

        public int ExtractableResourceValue { get; set; }

        /// <summary>
        /// The value the cell started with, so ExtractableResourceValue over it is the part left.
        /// </summary>
        public int MaxExtractableResourceValue { get; private set; }

        public void Initialise(TextReader textReader, ExtractableSetup setup, Random random)
        {
            // Words come in the order resource name, value left and starting value. With no reader
            // the resource comes from the setup and the cell starts full, at a value drawn between
            // the setup's minimum and maximum, both included.
            ExtractableResource = textReader != null
                ? (ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(textReader))
                : setup.ExtractableResource;
            var value = textReader != null
                ? int.Parse(ParsingHelpers.ReadWord(textReader))
                : random.Next(setup.ExtractableResourceValueMin, setup.ExtractableResourceValueMax + 1);
            var maxValue = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : value;

            ExtractableResourceValue = value;
            MaxExtractableResourceValue = maxValue;
        }
    }
}
