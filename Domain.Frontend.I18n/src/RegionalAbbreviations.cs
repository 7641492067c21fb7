/*
 * Looks up a display abbreviation or subscript for a register in the shared abbreviation table
 * held in the static field, keyed by whether the device is an EVC, the register key and the LCD
 * region. Both lookups filter rows the same way and differ only in which column they read.
 */
namespace Norvatec.FlowGate500.Domain.Frontend.I18n
{
    using System.Data;
    using System.Linq;

    public static class RegionalAbbreviations
    {
        private static RegionalRegisterAbbreviations data = I18N.Abbreviations;
        public static string GetAbbreviation( bool isEvc, string regKey, int lcdRegion )
        {

            string retval = null;
            // Every cell is compared as text, so the bool must match the stored "True"/"False" and
            // the region is formatted with "0" (for example 3 becomes "3"). If several rows match,
            // the last one wins. If none match, the result is null.
            foreach ( DataRow row in data.AsEnumerable().Where( row => row[data.ColumnNameEVC].ToString() == isEvc.ToString()
                && row[data.ColumnNameRegisterKey].ToString() == regKey
                && row[data.ColumnNameLCDRegion].ToString() == lcdRegion.ToString( "0" ) ) )
            {
                retval = row[data.ColumnNameAbbreviation].ToString();
            }

            return retval;
        }

        public static string GetSubscript( bool isEvc, string regKey, int lcdRegion )
        {
            string retval = null;
            // Same filter as GetAbbreviation, so the same last-match and null-on-no-match rules
            // apply.
            foreach ( DataRow row in data.AsEnumerable().Where( row => row[data.ColumnNameEVC].ToString() == isEvc.ToString()
                && row[data.ColumnNameRegisterKey].ToString() == regKey
                && row[data.ColumnNameLCDRegion].ToString() == lcdRegion.ToString( "0" ) ) )
            {
                retval = row[data.ColumnNameSubscript].ToString();
            }

            return retval;
        }
    }
}
