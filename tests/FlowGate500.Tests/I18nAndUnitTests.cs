/*
 * These tests check which language I18N.GetUserLanguage picks from the stored setting and the
 * current culture, and conversions done by UnitConverter. The language test changes the process
 * culture and the static Language setting, and puts both back in finally.
 */
using System.Globalization;
using Norvatec.FlowGate500.Domain.BusinessLogic.UnitConversion;
using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Xunit;

namespace FlowGate500.Tests
{
    [Collection("AppSettings")]
    public class I18nAndUnitTests
    {
        /// <summary>
        /// Cases: a stored de-DE wins over the system culture; with nothing stored, ru-RU is taken
        /// from the system; "de" with de-AT falls to de-DE by its two letters; fr-FR falls back to
        /// en-US.
        /// </summary>
        [Theory]
        [InlineData("de-DE", "en-US", "de-DE")]
        [InlineData(null, "ru-RU", "ru-RU")]
        [InlineData("de", "de-AT", "de-DE")]
        [InlineData(null, "fr-FR", "en-US")]
        public void UserLanguage_StoredTagThenSystemCultureThenTwoLetterMatchThenFallback(string stored, string system, string expected)
        {
            AppSettingsService.LoadFactorySettings();
            // A null stored value means no language is stored.
            AppSettingsService.AppSettings[Names.Language].Value = stored;
            var previous = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo(system);
                Assert.Equal(expected, I18N.GetUserLanguage());
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
                // The setting is set back to null so that other tests in the collection find no
                // stored language.
                AppSettingsService.AppSettings[Names.Language].Value = null;
            }
        }

        [Fact]
        public void UnitConverter_ConvertsKnownValues()
        {
            // 1.01325 is the offset that gauge pressures are taken relative to.
            var converter = new UnitConverter(1.01325m);
            object converted;
            Assert.True(converter.ConvertValueByUnit(100f, "ft³/h", out converted, "m³/h", false));
            // 100 ft³/h × 0.028316846592 m³/ft³ = 2.8316846592 m³/h.
            Assert.Equal(2.8316846592, (double)converted, 6);
            converter.ConvertValueByUnit(20.0, "°C", out converted, "°F");
            // 20 × 9/5 + 32 = 68 °F.
            Assert.Equal(68.0, (double)converted, 6);
            // Gauge pressure is taken relative to the offset: 0 psi(g) is the offset itself.
            converter.ConvertValueByUnit("0", "psi(g)", out converted, "bar(a)");
            // The input may also be a string: "0" psi(g) plus the offset gives 1.01325 bar(a).
            Assert.Equal(1.01325, (double)converted, 6);
            // Units of different quantities do not convert.
            Assert.False(converter.ConvertValueByUnit(1.0, "bar(a)", out converted, "m³/h"));
            // A failed conversion also sets the out value to null.
            Assert.Null(converted);
        }
    }
}
