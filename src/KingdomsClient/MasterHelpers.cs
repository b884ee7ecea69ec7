using System.Collections.Generic;

namespace KingdomsClient
{
    /// <summary>
    /// Texts and images of the masters. The texts are found by key, "Masters_" + the master type +
    /// a part name (Title, Name, Effect, Demand or Description), so the keys follow MasterType.
    /// </summary>
    public static class MasterHelpers
    {
        public static string GetMasterTitleString(MasterType masterType, LanguageManager languageManager)
        {
            return languageManager.GetLocalizedString(Key(masterType, "Title"));
        }

        public static string GetMasterNameString(MasterType masterType, LanguageManager languageManager)
        {
            return languageManager.GetLocalizedString(Key(masterType, "Name"));
        }

        public static string GetMasterFlavourText(MasterType masterType, LanguageManager languageManager)
        {
            return languageManager.GetLocalizedString(Key(masterType, "Description"));
        }

        /// <summary>
        /// The sprite of the master's portrait, for example "RE_master_oldseacaptain".
        /// </summary>
        public static string GetImageSpriteName(MasterType masterType)
        {
            return "RE_master_" + masterType.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// The effect text takes the effect value as {0}.
        /// </summary>
        public static string GetEffectsDescription(BattleSystemSetup.MasterDetails masterDetails, LanguageManager languageManager)
        {
            return string.Format(languageManager.GetLocalizedString(Key(masterDetails.MasterType, "Effect")), masterDetails.EffectValue);
        }

        /// <summary>
        /// The demand text takes the objective value as {0}.
        /// </summary>
        public static string GetDemandsDescription(BattleSystemSetup.MasterDetails masterDetails, LanguageManager languageManager)
        {
            return string.Format(languageManager.GetLocalizedString(Key(masterDetails.MasterType, "Demand")), masterDetails.Objective.ObjectiveValue);
        }

        /// <summary>
        /// The demand text followed by the progress made, for example "Have 5 Wetlands (2/5)". A
        /// demand with a second goal shows both counts.
        /// </summary>
        public static string GetDemandsDescription(MasterObjectiveDetails objectiveDetails, LanguageManager languageManager)
        {
            string description = string.Format(languageManager.GetLocalizedString(Key(objectiveDetails.MasterType, "Demand")), objectiveDetails.ObjectiveCount);
            string progress = objectiveDetails.ProgressCount1 + "/" + objectiveDetails.ObjectiveCount;
            if (objectiveDetails.HasSecondaryObjective)
            {
                progress += ", " + objectiveDetails.ProgressCount2 + "/" + objectiveDetails.ObjectiveCount;
            }
            return description + " (" + progress + ")";
        }

        /// <summary>
        /// The names of the buildings the master can be assigned to, joined with commas.
        /// </summary>
        public static string GetApplicableBuildingsDescription(BattleSystemSetup.MasterDetails masterDetails, LanguageManager languageManager)
        {
            var names = new List<string>();
            foreach (GridCellType buildingType in masterDetails.LegalBuildings)
            {
                names.Add(languageManager.GetLocalizedString(ClientGridCell.GetLocalizedNameID(buildingType)));
            }
            return string.Join(", ", names.ToArray());
        }

        private static string Key(MasterType masterType, string part)
        {
            return "Masters_" + masterType + "_" + part;
        }
    }
}
