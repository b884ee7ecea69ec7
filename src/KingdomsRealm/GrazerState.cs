/*
 * Holds a herd's type, current size and cap. These are restored either from three words read in
 * the order Serialize writes them or, when there is no reader, from the setup's defaults.
 */
using System.IO;
using UnityEngine;

namespace KingdomsRealm
{
    public class GrazerState
    {
        public GrazerType GrazerType { get; set; }

        public int GroupSize { get; set; }

        public int MaxGroupSize { get; set; }

        public void Initialise(RealmState realmState, TextReader textReader, GrazerSetup setup)
        {
            var grazerType = (GrazerType) (textReader != null
                ? System.Enum.Parse(typeof(GrazerType), ParsingHelpers.ReadWord(textReader)) // serialized state
                : GrazerType);
            var currGroupSize = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : setup.InitialGroupSize;
            var maxGroupSize = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : setup.MaxGroupSize;

            GrazerType = grazerType;
            GroupSize = currGroupSize;
            // A non-null setup always overrides the saved cap, so changed designer values apply to
            // loaded herds. With no reader, the grazer type keeps its current value.
            MaxGroupSize = setup != null ? setup.MaxGroupSize : maxGroupSize;
        }

        public string Serialize(bool serverSave)
        {
            return GrazerType + " " + GroupSize + " " + MaxGroupSize + " ";
        }
    }
}
