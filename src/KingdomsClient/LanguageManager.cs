using System;
using System.Collections.Generic;

namespace KingdomsClient
{
    /// <summary>
    /// Looks texts up in the table of the chosen language. A LocalizedStringID is the position in
    /// the LocalizedStrings* tables; a string key is the name of a LocalizedStringID member.
    /// </summary>
    public class LanguageManager
    {
        private readonly Dictionary<string, string> m_extraStrings;
        private Language m_language;
        private string[] m_strings;

        /// <summary>
        /// extraStrings holds texts by key that are not in the tables, for example texts the
        /// server sends; a key found there wins over the tables. It may be null.
        /// </summary>
        public LanguageManager(Language language, Dictionary<string, string> extraStrings)
        {
            m_extraStrings = extraStrings;
            Language = language;
        }

        /// <summary>
        /// None and any other value without a table read the English table.
        /// </summary>
        public Language Language
        {
            get { return m_language; }
            set
            {
                m_language = value;
                m_strings = StringsFor(value);
            }
        }

        /// <summary>
        /// The two-letter ISO 639-1 code of the language, "en" for English and for None.
        /// </summary>
        public string LanguageCode
        {
            get
            {
                switch (m_language)
                {
                    case Language.French:
                        return "fr";
                    case Language.German:
                        return "de";
                    case Language.Spanish:
                        return "es";
                    default:
                        return "en";
                }
            }
        }

        /// <summary>
        /// An id past the end of the language's table falls back to the English text, and then to
        /// the id's name, so a gap shows which text is missing.
        /// </summary>
        public string GetLocalizedString(LocalizedStringID stringID)
        {
            int index = (int)stringID;
            string text = Lookup(m_strings, index) ?? Lookup(LocalizedStringsEnglish.Strings, index);
            return text ?? stringID.ToString();
        }

        /// <summary>
        /// The key is the name of a LocalizedStringID member, for example "Season_Title_Summer".
        /// A key that names no member comes back unchanged, which is how texts that are already
        /// final (a mission name from the server, say) pass through.
        /// </summary>
        public string GetLocalizedString(string key)
        {
            if (key == null)
            {
                return null;
            }

            string extraString;
            if (m_extraStrings != null && m_extraStrings.TryGetValue(key, out extraString))
            {
                return extraString;
            }

            LocalizedStringID stringID;
            // Numbers are not names: Enum.TryParse would take "12" as the twelfth member.
            if (key.Length > 0 && !char.IsDigit(key[0]) && key[0] != '-' && Enum.TryParse(key, false, out stringID) && Enum.IsDefined(typeof(LocalizedStringID), stringID))
            {
                return GetLocalizedString(stringID);
            }
            return key;
        }

        private static string Lookup(string[] strings, int index)
        {
            return index >= 0 && index < strings.Length ? strings[index] : null;
        }

        private static string[] StringsFor(Language language)
        {
            switch (language)
            {
                case Language.French:
                    return LocalizedStringsFrench.Strings;
                case Language.German:
                    return LocalizedStringsGerman.Strings;
                case Language.Spanish:
                    return LocalizedStringsSpanish.Strings;
                default:
                    return LocalizedStringsEnglish.Strings;
            }
        }
    }
}
