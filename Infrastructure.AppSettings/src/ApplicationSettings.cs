/*
 * Stores settings in two levels, first by Section and then by setting name, inside serializable
 * dictionaries that ApplicationSettingsService writes as XML. Lookups return null instead of
 * creating entries; only SetSetting adds sections or settings.
 */
using System;

namespace Norvatec.FlowGate500.Infrastructure.AppSettings
{
    /// <summary>
    /// Holds application settings grouped by section.
    /// </summary>
    [Serializable]
    public class ApplicationSettings
    {
        public ApplicationSettings()
        {
            Settings = new SerializableDictionary<Section, SerializableDictionary<string, SectionSetting>>();
        }

        #region Public Enums

        public enum Section
        {
            General = 0,
            FieldVerification = 1
        }

        #endregion Public Enums

        public SerializableDictionary<Section, SerializableDictionary<string, SectionSetting>> Settings { get; set; }

        #region Public Methods

        public SerializableDictionary<string, SectionSetting> GetAllSectionSettings(Section section)
        {
            if (Settings.ContainsKey(section))
            {
                return Settings[section];
            }

            return null;
        }

        public SectionSetting GetSetting(Section section, string settingName)
        {
            // Checks each level in turn, so a missing section, a null inner dictionary or an
            // unknown name all give null.
            if (Settings.ContainsKey(section)
                && Settings[section] != null
                && Settings[section].ContainsKey(settingName))
            {
                return Settings[section][settingName];
            }

            return null;
        }

        /// <summary>
        /// Keyed by the setting's own SettingsName: a second setting with the same name replaces
        /// the first, and the method returns true in every case that does not throw.
        /// </summary>
        public bool SetSetting(Section section, SectionSetting sectionSetting)
        {
            if (!Settings.ContainsKey(section))
            {
                Settings.Add(section, new SerializableDictionary<string, SectionSetting>());
            }

            if (!Settings[section].ContainsKey(sectionSetting.SettingsName))
            {
                Settings[section].Add(sectionSetting.SettingsName, sectionSetting);
            }
            else
            {
                Settings[section][sectionSetting.SettingsName] = sectionSetting;
            }

            return true;
        }

        #endregion Public Methods
    }
}
