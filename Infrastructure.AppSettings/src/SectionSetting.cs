/*
 * Pairs a setting name with a stored value and an optional fallback, and reading SettingsValue
 * returns the fallback whenever the stored value is null.
 */
#region using
using System;
#endregion

namespace Norvatec.FlowGate500.Infrastructure.AppSettings
{
    [Serializable]
    public class SectionSetting
    {

        private object settingsValue;
        /// <summary>
        /// When defaultValue is omitted it is null, so a null settingsValue then reads back as
        /// null.
        /// </summary>
        public SectionSetting(string settingsName, object settingsValue, object defaultValue = null)
        {
            SettingsName = settingsName;
            SettingsValue = settingsValue;
            DefaultValue = defaultValue;
        }
        public SectionSetting() { }

        public object DefaultValue { get; set; }
        public string SettingsName { get; set; }
        public object SettingsValue
        {
            get
            {
                // Only null triggers the fallback: assigning null restores DefaultValue, while a
                // stored 0 or empty string is returned as is.
                if (settingsValue == null)
                    return DefaultValue;
                return settingsValue;
            }
            set { settingsValue = value; }
        }

    }
}
