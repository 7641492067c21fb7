using System.Globalization;
using System.Reflection;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using System;

namespace Norvatec.FlowGate500.Domain.Frontend.I18n
{
    /// <summary>
    ///     Helper class for easing I18N transparency
    /// </summary>
    public static class I18N
    {
        #region Private members

        /// <summary>
        /// Holds only the most recently created manager; each factory call overwrites it.
        /// </summary>
        private static ExtendedResourceManager _resourceManager;
        /// <summary>
        /// Built once when the class is first used and shared by all callers through Abbreviations.
        /// </summary>
        private static RegionalRegisterAbbreviations abbreviations = new RegionalRegisterAbbreviations();
        #endregion

        public static RegionalRegisterAbbreviations Abbreviations { get { return abbreviations; } }


        /// <summary>
        ///     Retrieves an instance of the resource manager for the assembly
        /// </summary>
        /// <param name="resxFileName">Filename without the extension .resx </param>
        /// <returns>Resource Manager</returns>
        /// <remarks>Caller should be responsible of the lifetime of the returned value</remarks>
        public static ExtendedResourceManager GetResourceManager(string resxFileName)
        {
            // GetCallingAssembly names the assembly that called this method, so resources are
            // looked up in the caller's own assembly; inlining could change that result.
            _resourceManager = new ExtendedResourceManager(Assembly.GetCallingAssembly(), resxFileName);
            return _resourceManager;
        }

        public static ExtendedResourceManager GetLocalResourceManager(string resxFileName)
        {
            // Unlike GetResourceManager, this always reads from the assembly that contains I18N,
            // whoever calls it.
            _resourceManager = ((new ExtendedResourceManager(Assembly.GetAssembly(typeof(I18N)), resxFileName)));
            return _resourceManager;
        }

        public static ExtendedResourceManager GetResourceManager(string defaultnamespace, string resxFileName)
        {
            _resourceManager = new ExtendedResourceManager(Assembly.GetCallingAssembly(),
                defaultnamespace, resxFileName);
            return _resourceManager;
        }
        /// <summary>
        ///     Gets the current user language (via the settings)
        /// </summary>
        /// <returns>The user language ISO name</returns>
        public static string GetUserLanguage()
        {
            // The stored setting wins only when it is a full tag listed in Languages, such as
            // "de-DE".
            var language = (string)AppSettingsService.AppSettings[Names.Language].Value;
            var currentlanguage = CultureInfo.CurrentCulture.IetfLanguageTag;

            if (String.IsNullOrEmpty(language) || !Languages.IsAvailable(language))
            {
                // Next the system culture is used if it matches an available tag exactly.
                if (Languages.IsAvailable(currentlanguage))
                {
                    language = currentlanguage;
                }
                else
                {
                    // Otherwise the two-letter prefix picks a language, e.g. "de-AT" gives
                    // "de-DE"; an unknown prefix gives "en-US".
                    language = Languages.GetBestMatchingLanguageTag(currentlanguage);
                }
            }
            return language;
        }
    } //end class I18N
}
