/*
 * Builds an in-memory lookup table that maps each register, split by whether the device is an EVC
 * and by an LCD region number, to a display abbreviation and an optional subscript. The
 * constructor defines five columns, sets a three-column primary key, then fills every row through
 * Populate, which calls AddItem once per entry. I18N keeps one instance in a static field and
 * exposes it through its Abbreviations property, so the table is built when that class is first
 * initialised. Callers can then look up a row by EVC flag, register key and region, for example
 * with Rows.Find.
 */
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using System.Data;

namespace Norvatec.FlowGate500.Domain.Frontend.I18n
{
    /// <summary>
    /// Because the type derives from DataTable, callers get the full DataTable API, and every row
    /// added here is a regular DataRow of this table.
    /// </summary>
    public class RegionalRegisterAbbreviations : DataTable
    {
        /// <summary>
        /// The names are readonly instance fields and are used both to create the columns and to
        /// fill them, so changing one renames that column for every reader of the table.
        /// </summary>
        public readonly string ColumnNameEVC = "EVC";
        public readonly string ColumnNameRegisterKey = "Register";
        public readonly string ColumnNameLCDRegion = "LCDRegion";
        public readonly string ColumnNameAbbreviation = "Abbreviation";
        public readonly string ColumnNameSubscript = "AbbrSubscript";
        public RegionalRegisterAbbreviations() : base()
        {
            TableName = "Abbreviations";
            Columns.Add(ColumnNameEVC, typeof(bool));
            Columns.Add(ColumnNameRegisterKey, typeof(string));
            Columns.Add(ColumnNameLCDRegion, typeof(int));
            Columns.Add(ColumnNameAbbreviation, typeof(string));
            Columns.Add(ColumnNameSubscript, typeof(string));
            // The composite key makes (EVC flag, register key, region) unique, so Rows.Add throws
            // a ConstraintException if Populate lists the same triple twice.
            this.PrimaryKey = new DataColumn[] { Columns[ColumnNameEVC], Columns[ColumnNameRegisterKey], Columns[ColumnNameLCDRegion] };
            // Populate must run after the columns and key exist, because AddItem writes to the
            // columns by name.
            Populate();
        }
        /// <summary>
        /// The subscript defaults to null for entries that show only the abbreviation, such as the
        /// plain "V" rows.
        /// </summary>
        private void AddItem(bool isEvc, string regKey, int lcdRegion, string abbreviation, string subscript = null)
        {
            DataRow row = NewRow();
            row[ColumnNameEVC] = isEvc;
            row[ColumnNameRegisterKey] = regKey;
            row[ColumnNameLCDRegion] = lcdRegion;
            row[ColumnNameAbbreviation] = abbreviation;
            row[ColumnNameSubscript] = subscript;
            // The row is only part of the table once Rows.Add runs, and the primary key is checked
            // at that point.
            Rows.Add(row);
        }

        /// <summary>
        /// Each register gets one row per region from 0 to 3. Rows with the EVC flag false come
        /// first, then rows with the flag true, which also cover registers that have no non-EVC
        /// rows.
        /// </summary>
        private void Populate()
        {
            AddItem(false, RegKey.REG_COUNTER_VM, 0, "V");
            AddItem(false, RegKey.REG_COUNTER_VM, 1, "V");
            AddItem(false, RegKey.REG_COUNTER_VM, 2, "V");
            AddItem(false, RegKey.REG_COUNTER_VM, 3, "V");

            // Entries in the same register family share the abbreviation and differ only in the
            // subscript text, which can hold several comma-separated parts, such as "b, error".
            AddItem(false, RegKey.REG_COUNTER_VMS, 0, "V", "err");
            AddItem(false, RegKey.REG_COUNTER_VMS, 1, "V", "err");
            AddItem(false, RegKey.REG_COUNTER_VMS, 2, "V", "err");
            AddItem(false, RegKey.REG_COUNTER_VMS, 3, "V", "err");

            AddItem(false, RegKey.REG_FLOWRATE_ACTUAL, 0, "Q");
            AddItem(false, RegKey.REG_FLOWRATE_ACTUAL, 1, "Q");
            AddItem(false, RegKey.REG_FLOWRATE_ACTUAL, 2, "Q");
            AddItem(false, RegKey.REG_FLOWRATE_ACTUAL, 3, "Q");
            AddItem(false, RegKey.REG_GASVELOCITY, 0, "VOG");
            AddItem(false, RegKey.REG_GASVELOCITY, 1, "VOG");
            AddItem(false, RegKey.REG_GASVELOCITY, 2, "VOG");
            AddItem(false, RegKey.REG_GASVELOCITY, 3, "VOG");
            // The subscript changes with the region. For example, looking up (false,
            // REG_COUNTER_VB, 1) gives "V" with subscript "n", and region 2 gives "c". Regions 0
            // and 3 both give "b".
            AddItem(false, RegKey.REG_COUNTER_VB, 0, "V", "b");
            AddItem(false, RegKey.REG_COUNTER_VB, 1, "V", "n");
            AddItem(false, RegKey.REG_COUNTER_VB, 2, "V", "c");
            AddItem(false, RegKey.REG_COUNTER_VB, 3, "V", "b");

            AddItem(false, RegKey.REG_COUNTER_VBS, 0, "V", "b, error");
            AddItem(false, RegKey.REG_COUNTER_VBS, 1, "V", "n, error");
            AddItem(false, RegKey.REG_COUNTER_VBS, 2, "V", "c, error");
            AddItem(false, RegKey.REG_COUNTER_VBS, 3, "V", "b, error");

            AddItem(false, RegKey.REG_PRESSURE_AKT, 0, "P");
            // The case of the abbreviation also depends on the region: "P" is used for regions 0
            // and 3, and "p" for regions 1 and 2.
            AddItem(false, RegKey.REG_PRESSURE_AKT, 1, "p");
            AddItem(false, RegKey.REG_PRESSURE_AKT, 2, "p");
            // Region 3 adds the subscript "f" to pressure and temperature, while regions 0 to 2
            // have no subscript.
            AddItem(false, RegKey.REG_PRESSURE_AKT, 3, "P", "f");

            AddItem(false, RegKey.REG_TEMPERATURE_AKT, 0, "T");
            AddItem(false, RegKey.REG_TEMPERATURE_AKT, 1, "T");
            AddItem(false, RegKey.REG_TEMPERATURE_AKT, 2, "T");
            AddItem(false, RegKey.REG_TEMPERATURE_AKT, 3, "T", "f");
            AddItem(false, RegKey.REG_SPEEDOFSOUND, 0, "SOS");
            AddItem(false, RegKey.REG_SPEEDOFSOUND, 1, "SOS");
            AddItem(false, RegKey.REG_SPEEDOFSOUND, 2, "SOS");
            AddItem(false, RegKey.REG_SPEEDOFSOUND, 3, "SOS");

            // For EVC devices the same meter counter carries a subscript that depends on the
            // region ("m", "B", none, "f"), unlike the non-EVC rows, where it is a bare "V".
            AddItem(true, RegKey.REG_COUNTER_VM, 0, "V", "m");
            AddItem(true, RegKey.REG_COUNTER_VM, 1, "V", "B");
            AddItem(true, RegKey.REG_COUNTER_VM, 2, "V");
            AddItem(true, RegKey.REG_COUNTER_VM, 3, "V", "f");

            AddItem(true, RegKey.REG_COUNTER_VMS, 0, "V", "m, error");
            AddItem(true, RegKey.REG_COUNTER_VMS, 1, "V", "B, error");
            // Region 2 has no region letter, so its subscript holds only "error".
            AddItem(true, RegKey.REG_COUNTER_VMS, 2, "V", "error");
            AddItem(true, RegKey.REG_COUNTER_VMS, 3, "V", "f, error");

            AddItem(true, RegKey.REG_COUNTER_VB, 0, "V", "b");
            AddItem(true, RegKey.REG_COUNTER_VB, 1, "V", "n");
            AddItem(true, RegKey.REG_COUNTER_VB, 2, "V", "c");
            AddItem(true, RegKey.REG_COUNTER_VB, 3, "V", "b");

            AddItem(true, RegKey.REG_COUNTER_VBS, 0, "V", "b, error");
            AddItem(true, RegKey.REG_COUNTER_VBS, 1, "V", "n, error");
            AddItem(true, RegKey.REG_COUNTER_VBS, 2, "V", "c, error");
            AddItem(true, RegKey.REG_COUNTER_VBS, 3, "V", "b, error");

            // The total counter appears only in the EVC set and follows the b/n/c/b pattern of the
            // base-volume counters.
            AddItem(true, RegKey.REG_COUNTER_VBT, 0, "V", "b, total");
            AddItem(true, RegKey.REG_COUNTER_VBT, 1, "V", "n, total");
            AddItem(true, RegKey.REG_COUNTER_VBT, 2, "V", "c, total");
            AddItem(true, RegKey.REG_COUNTER_VBT, 3, "V", "b, total");

            AddItem(true, RegKey.REG_FLOWRATE_ACTUAL, 0, "Q");
            AddItem(true, RegKey.REG_FLOWRATE_ACTUAL, 1, "Q");
            AddItem(true, RegKey.REG_FLOWRATE_ACTUAL, 2, "Q");
            AddItem(true, RegKey.REG_FLOWRATE_ACTUAL, 3, "Q", "f");

            AddItem(true, RegKey.REG_EVC_FLOWRATE_BASE, 0, "Q", "b");
            AddItem(true, RegKey.REG_EVC_FLOWRATE_BASE, 1, "Q", "n");
            AddItem(true, RegKey.REG_EVC_FLOWRATE_BASE, 2, "Q", "c");
            AddItem(true, RegKey.REG_EVC_FLOWRATE_BASE, 3, "Q", "b");

            AddItem(true, RegKey.REG_PRESSURE_AKT, 0, "P");
            AddItem(true, RegKey.REG_PRESSURE_AKT, 1, "p");
            AddItem(true, RegKey.REG_PRESSURE_AKT, 2, "p");
            AddItem(true, RegKey.REG_PRESSURE_AKT, 3, "P", "f");

            // Region 1 uses the lowercase "p" here as well, matching the lowercase rows of the
            // current pressure.
            AddItem(true, RegKey.REG_EVC_NORM_PRESSURE, 0, "P", "b");
            AddItem(true, RegKey.REG_EVC_NORM_PRESSURE, 1, "p", "n");
            AddItem(true, RegKey.REG_EVC_NORM_PRESSURE, 2, "P", "c");
            AddItem(true, RegKey.REG_EVC_NORM_PRESSURE, 3, "P", "b");

            AddItem(true, RegKey.REG_TEMPERATURE_AKT, 0, "T");
            AddItem(true, RegKey.REG_TEMPERATURE_AKT, 1, "T");
            AddItem(true, RegKey.REG_TEMPERATURE_AKT, 2, "T");
            AddItem(true, RegKey.REG_TEMPERATURE_AKT, 3, "T", "f");

            AddItem(true, RegKey.REG_EVC_NORM_TEMPERATURE, 0, "T", "b");
            AddItem(true, RegKey.REG_EVC_NORM_TEMPERATURE, 1, "T", "n");
            AddItem(true, RegKey.REG_EVC_NORM_TEMPERATURE, 2, "T", "c");
            AddItem(true, RegKey.REG_EVC_NORM_TEMPERATURE, 3, "T", "b");

            AddItem(true, RegKey.REG_GASVELOCITY, 0, "VOG");
            AddItem(true, RegKey.REG_GASVELOCITY, 1, "VOG");
            AddItem(true, RegKey.REG_GASVELOCITY, 2, "VOG");
            AddItem(true, RegKey.REG_GASVELOCITY, 3, "VOG");
            AddItem(true, RegKey.REG_SPEEDOFSOUND, 0, "SOS");
            AddItem(true, RegKey.REG_SPEEDOFSOUND, 1, "SOS");
            AddItem(true, RegKey.REG_SPEEDOFSOUND, 2, "SOS");
            AddItem(true, RegKey.REG_SPEEDOFSOUND, 3, "SOS");

            // From here on, each register uses the same abbreviation and subscript in all four
            // regions, so the region changes nothing for these rows.
            AddItem(true, RegKey.REG_EVC_COMPRESSIBILITY, 0, "K");
            AddItem(true, RegKey.REG_EVC_COMPRESSIBILITY, 1, "K");
            AddItem(true, RegKey.REG_EVC_COMPRESSIBILITY, 2, "K");
            AddItem(true, RegKey.REG_EVC_COMPRESSIBILITY, 3, "K");

            AddItem(true, RegKey.REG_EVC_CONVERSION_FACTOR, 0, "C");
            AddItem(true, RegKey.REG_EVC_CONVERSION_FACTOR, 1, "C");
            AddItem(true, RegKey.REG_EVC_CONVERSION_FACTOR, 2, "C");
            AddItem(true, RegKey.REG_EVC_CONVERSION_FACTOR, 3, "C");
            AddItem(true, RegKey.REG_DIGITALIO_METER_FACTOR, 0, "I");
            AddItem(true, RegKey.REG_DIGITALIO_METER_FACTOR, 1, "I");
            AddItem(true, RegKey.REG_DIGITALIO_METER_FACTOR, 2, "I");
            AddItem(true, RegKey.REG_DIGITALIO_METER_FACTOR, 3, "I");
            AddItem(true, RegKey.REG_EVC_HEATVALUE, 0, "H", "s");
            AddItem(true, RegKey.REG_EVC_HEATVALUE, 1, "H", "s");
            AddItem(true, RegKey.REG_EVC_HEATVALUE, 2, "H", "s");
            AddItem(true, RegKey.REG_EVC_HEATVALUE, 3, "H", "s");
            // The subscript "2" is stored as a string like the other subscripts, so it is shown as
            // subscript text, giving H with subscript 2.
            AddItem(true, RegKey.REG_EVC_XH2, 0, "H", "2");
            AddItem(true, RegKey.REG_EVC_XH2, 1, "H", "2");
            AddItem(true, RegKey.REG_EVC_XH2, 2, "H", "2");
            AddItem(true, RegKey.REG_EVC_XH2, 3, "H", "2");
            AddItem(true, RegKey.REG_EVC_XCO2, 0, "CO", "2");
            AddItem(true, RegKey.REG_EVC_XCO2, 1, "CO", "2");
            AddItem(true, RegKey.REG_EVC_XCO2, 2, "CO", "2");
            AddItem(true, RegKey.REG_EVC_XCO2, 3, "CO", "2");
            AddItem(true, RegKey.REG_EVC_XN2, 0, "N", "2");
            AddItem(true, RegKey.REG_EVC_XN2, 1, "N", "2");
            AddItem(true, RegKey.REG_EVC_XN2, 2, "N", "2");
            AddItem(true, RegKey.REG_EVC_XN2, 3, "N", "2");
        }
    }
}
