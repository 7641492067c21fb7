using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Norvatec.FlowGate500.Domain.Frontend.I18n
{
    /// <summary>
    ///     Helper class for language management
    /// </summary>
    public static class Languages
    {
        #region Static properties

        /// <summary>
        ///     Gets the default language
        /// </summary>
        public static string DefaultLanguageTag
        {
            // Used when no two-letter prefix of a tag matches AvailableLanguages.
            get { return "en-US"; }
        }
        
        /// <summary>
        ///     Tables of the available languages
        /// </summary>
        public static Dictionary<string, string> AvailableLanguages = new Dictionary<string, string>
        {
            {"de", "de-DE"},
            {"en", "en-US"},
            {"ru", "ru-RU"},
            {"zh", "zh-CN"},
        };

        #endregion

        #region Public methods

        /// <summary>
        ///     Gets the best match language from the language tag
        /// </summary>
        /// <param name="languageTag">
        ///     The language tag (xx-XX) to check - Can be empty in which case the function will return
        ///     DefaultLanguageTag
        /// </param>
        /// <returns>Corresponding available language tag</returns>
        /// <remarks>This function returns the default language if the parameter is null or empty</remarks>
        public static string GetBestMatchingLanguageTag(string languageTag)
        {
            // Takes the first two lowercase letters only, e.g. "ru-UA" gives "ru"; "RU" or an
            // empty tag gives "" and falls back to the default.
            var langIso = new Regex("^[a-z]{2}").Match(languageTag ?? string.Empty).Value;

            // Example: "zh-TW" gives "zh-CN", and "fr-FR" gives "en-US".
            return AvailableLanguages.ContainsKey(langIso) ? AvailableLanguages[langIso] : DefaultLanguageTag;
        }

        /// <summary>
        ///     Determines if the specified language is available
        /// </summary>
        /// <param name="languageTag">The language tag (xx-XX) to check</param>
        /// <returns>True if the language is available, false otherwise</returns>
        public static bool IsAvailable(string languageTag)
        {
            // Matches full tags only and is case sensitive, so "de" or "de-de" counts as not
            // available.
            return AvailableLanguages.ContainsValue(languageTag);
        }
        #endregion
    }
}
