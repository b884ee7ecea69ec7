/*
 * Holds a master type with an optional cooldown timer, read from a text reader or given directly,
 * and written back as the type name followed by the timer's serialized text.
 */
using System;
using UnityEngine;
using System.IO;

namespace KingdomsRealm
{
    public class AssignableMasterDetails
    {
        public AssignableMasterDetails(TextReader reader)
        {
            MasterType = (MasterType)Enum.Parse(typeof(MasterType), ParsingHelpers.ReadWord(reader));

            EventTimer = EventTimer.Initialise(reader);
        }

        public AssignableMasterDetails(MasterType masterType, EventTimer eventTimer)
        {
            MasterType = masterType;
            EventTimer = eventTimer;
        }

        public EventTimer EventTimer { get; set; }

        public bool OnCooldown
        {
            // Cooldown holds only while a timer exists with positive initial seconds; assigning
            // false drops the timer, and assigning true changes nothing.
            get { return EventTimer != null && EventTimer.InitialSeconds > 0; }
            set { if (!value) EventTimer = null; }
        }

        public MasterType MasterType { get; private set; }

        public string Serialize(bool serverSave)
        {
            return MasterType + " " +
                    EventTimer.Serialize(EventTimer, serverSave);
        }
    }
}
