namespace Norvatec.FlowGate500.UI.Archive.ViewModel
{
    using Norvatec.FlowGate500.Driver.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;
    using System;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Viewmodel for the export screen
    /// </summary>
    public class ArchiveExportViewModel : ViewModelContainerBase
    {
        #region Fields
        /// <summary>
        /// Holds all archive data
        /// </summary>
        private System.Data.DataTable data;

        /// <summary>
        /// Holds the date of the last entry of the selected archive table
        /// </summary>
        private DateTime dateNewestEntry;

        /// <summary>
        /// Holds the date of the first entry of the selected archive table
        /// </summary>
        private DateTime dateOldestEntry;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets archiveType
        /// </summary>
        public ArchiveType ArchiveType { get; set; }

        /// <summary>
        /// Gets or sets data; setting it offers the whole table's date range
        /// </summary>
        public DataTable Data
        {
            get
            {
                return this.data;
            }

            set
            {
                this.data = value;
                var dates = value.AsEnumerable().Select(row => row.Field<DateTime>("colDATE_TIME")).ToList();
                if (dates.Any())
                {
                    this.DateOldestEntry = dates.Min();
                    this.DateNewestEntry = dates.Max();
                }
            }
        }

        /// <summary>
        /// Gets or sets the date of the last entry of the selected archive table
        /// </summary>
        public DateTime DateNewestEntry
        {
            get
            {
                return this.dateNewestEntry;
            }

            // Raises the change notification on every set, even when the value is unchanged.
            set
            {
                this.dateNewestEntry = value;
                this.OnPropertyChanged("DateNewestEntry");
            }
        }

        /// <summary>
        /// Gets or sets the date of the first entry of the selected archive table
        /// </summary>
        public DateTime DateOldestEntry
        {
            get
            {
                return this.dateOldestEntry;
            }

            set
            {
                this.dateOldestEntry = value;
                this.OnPropertyChanged("DateOldestEntry");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get the table name from the enum
        /// </summary>
        /// <param name="archivType">archive type as enum</param>
        /// <returns>read table name</returns>
        public string GetArchiveFileName(ArchiveType archivType)
        {           
            // An enum value without a case returns an empty string, not null.
            string archive = string.Empty;

            switch (archivType)
            {
                case ArchiveType.EventLogbook:
                    archive = "EventLogBook";
                    break;
                case ArchiveType.MetrologyLogbook:
                    archive = "MetrologyLogBook";
                    break;
                case ArchiveType.ParameterLogbook:
                    archive = "ParameterLogBook";
                    break;
                case ArchiveType.MeasurementPeriodArchive:
                    archive = "MeasPeriodArchiv";
                    break;
                case ArchiveType.DailyArchive:
                    archive = "DailyArchiv";
                    break;
                case ArchiveType.MonthlyArchive:
                    archive = "MonthlyArchiv";
                    break;
                default:
                    break;
            }

            return archive;
        }

        /// <summary>
        /// Get the table with rows inside the given dat range
        /// </summary>
        /// <param name="startDate">start date of the select data range</param>
        /// <param name="endDate">end date of the select data range</param>
        /// <returns>data as datatable with data from date range</returns>
        public System.Data.DataTable GetDataTable(DateTime startDate, DateTime endDate)
        {
            // The end date is inclusive by whole day: rows before midnight after endDate pass,
            // e.g. endDate 2020-03-05 keeps entries up to 2020-03-05 23:59:59.999. Every row needs
            // a non-null colDATE_TIME value, as Field<DateTime> throws on DBNull.
            var rows = this.data.AsEnumerable()
                .Where(row => startDate <= row.Field<DateTime>("colDATE_TIME") && row.Field<DateTime>("colDATE_TIME") < endDate.AddDays(1));
            // CopyToDataTable throws on an empty sequence, so an empty range falls back to Clone,
            // which gives the same columns with no rows.
            var table = rows.Any() ? rows.CopyToDataTable() : this.data.Clone();

            // The copied table does not keep the source captions, so they are set again by column
            // name; both tables share the same column names because both are built from this.data.
            foreach (DataColumn column in this.data.Columns)
            {
                table.Columns[column.ColumnName].Caption = column.Caption;
            }

            return table;
        }
        #endregion
    }
}
