/*
 * Loads a static table of per-manager-type client setups from a text stream (a count, then that
 * many type names, each followed by that setup's fields) and answers lookups from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;

namespace KingdomsClient
{
    public class ClientSystemManagersSetup : KingdomsRealm.SystemManagerSetup
    {
        private static readonly Dictionary<SystemManagerType, ClientSystemManagerSetup> Setups = new Dictionary<SystemManagerType, ClientSystemManagerSetup>();

        public static ClientSystemManagerSetup GetSystemManagerSetup(SystemManagerType managerType)
        {
            var setup = Setups != null && Setups.ContainsKey(managerType) ? Setups[managerType] : null;

            return setup;
        }

        public static void DeserializeSystemManagerSetups(StringReader reader)
        {
            // Each call replaces the whole table, and a type repeated within one stream makes Add
            // throw.
            Setups.Clear();

            int managerSetupCount = Int32.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < managerSetupCount; i++)
            {
                SystemManagerType managerType = (SystemManagerType)Enum.Parse(typeof(SystemManagerType), ParsingHelpers.ReadWord(reader));
                // The constructor consumes that setup's fields, which leaves the reader at the
                // next type name.
                Setups.Add(managerType, new ClientSystemManagerSetup(reader));
            }
        }
    }
}
