/*
 * Extends a construction cost with a build time that is held as text and converted to seconds on
 * each read. The reader constructor and Serialize both put the build-time word first, ahead of the
 * base cost data, so the two stay in step.
 */
using System;
using System.IO;
using UnityEngine;

namespace KingdomsRealm
{
    /// <summary>
    /// construction costs for a location type
    /// </summary>
    [Serializable]
    public class UpgradeDetails : ConstructionCost
    {
        public String m_buildTime;

        public UpgradeDetails(TextReader reader)
        {
            m_buildTime = ParsingHelpers.ReadWord(reader);
            Deserialize(reader);
        }

        public UpgradeDetails()
        {
            m_buildTime = "00:00";
        }

        public int UpgradeSeconds
        {
            get { return TimeHelpers.TimeToSeconds(m_buildTime); }
        }

        public override void Serialize(TextWriter writer)
        {
            writer.Write(m_buildTime + " ");
            base.Serialize(writer);
        }
    }
}
