/*
 * Collects the header data of one device archive from one of two sources: a driver's register
 * cache, or a two-column name/value DataTable. The driver constructor maps the archive type to a
 * log index and a start address. It then reads seven log registers whose keys are rewritten for
 * that index, builds a table through ConvertArchivInfoToTable and marks the source as Meter.
 * Assigning ArchivInfoTable instead copies the given table, parses its rows back into the
 * properties and marks the source as File. IsInitialisized becomes true once either path has run.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class ArchiveInfo
    {
        #region Members

        /// <summary>
        /// Header text of the name column in tables built by ConvertArchivInfoToTable; reading a
        /// table back goes by column position, not by these names.
        /// </summary>
        private const string ColumnNameArchiveInfo = "Archivinformation";
        private const string ColumnNameArchiveValue = "Value";
        /// <summary>
        /// Backing store for ArchivInfoTable, holding either the copy made by the setter or the
        /// table built from the driver.
        /// </summary>
        private DataTable dataTable;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every property at its default; the object only counts as initialised once a table
        /// is assigned to ArchivInfoTable.
        /// </summary>
        public ArchiveInfo()
        {
            IsInitialisized = false;
        }

        public ArchiveInfo(IDeviceDriver meterDriver, ArchiveType archivType)
        {
            IsInitialisized = false;
            ArchivType = archivType;
            // This goes through the setter: the empty table is copied and parsed, and since it has
            // no rows no field changes. The setter still sets IsInitialisized and marks the source
            // as File, until the end of this constructor sets Meter and replaces the table.
            ArchivInfoTable = new DataTable();
            // Stays "1", with start address 0, for any archive type not listed below.
            string logIndex = "1";

            switch (archivType)
            {
                case ArchiveType.EventLogbook:
                    logIndex = "1";
                    StartAddress = 0;
                    break;
                case ArchiveType.ParameterLogbook:
                    logIndex = "2";
                    StartAddress = 10000;
                    break;
                case ArchiveType.MetrologyLogbook:
                    logIndex = "3";
                    StartAddress = 20000;
                    break;
                case ArchiveType.MeasurementPeriodArchive:
                    logIndex = "4";
                    StartAddress = 30000;
                    break;
                case ArchiveType.DailyArchive:
                    logIndex = "5";
                    StartAddress = 40000;
                    break;
                case ArchiveType.MonthlyArchive:
                    logIndex = "6";
                    StartAddress = 50000;
                    break;
            }

            var regList = new List<string>
                          {
                              RegKey.REG_LOG1_STATUS,
                              RegKey.REG_LOG1_ENTRY_CNT,
                              RegKey.REG_LOG1_ENTRY_MAX,
                              RegKey.REG_LOG1_ENTRY_SIZE,
                              RegKey.REG_LOG1_ENTRY_TYPE,
                              RegKey.REG_LOG1_ENTRY_POS,
                              RegKey.REG_LOG1_ENTRY_ID
                          };

            foreach (string registerIdent in regList)
            {
                string tempRegisterKey = registerIdent;
                // Every "1" in the key text is replaced, so a key with the text REG_LOG1_ENTRY_CNT
                // becomes REG_LOG5_ENTRY_CNT for the daily archive.
                tempRegisterKey = tempRegisterKey.Replace("1", logIndex);

                RegisterInfoSet registerSet = meterDriver.GetCacheValue(tempRegisterKey);

                // Registers missing from the cache are skipped and leave their property at zero.
                if (registerSet == null)
                {
                    continue;
                }

                if (registerSet.TransitionError == 0)
                {
                    // Turns the index back into "x" so one set of cases serves all six logs;
                    // REG_LOG5_ENTRY_CNT becomes REG_LOGx_ENTRY_CNT. Any key that does not end up
                    // as one of these texts reaches the default case and throws.
                    tempRegisterKey = tempRegisterKey.Replace(logIndex, "x");

                    switch (tempRegisterKey)
                    {
                        case "REG_LOGx_STATUS":
                            // These are unboxing casts, so ActualValue must hold exactly a boxed
                            // ushort (a boxed uint for the entry ID); any other type makes the
                            // cast throw InvalidCastException.
                            Status = (ushort)registerSet.ActualValue;
                            break;

                        case "REG_LOGx_ENTRY_CNT":
                            EntryCount = (ushort)registerSet.ActualValue;
                            break;

                        case "REG_LOGx_ENTRY_MAX":
                            EntryMaximal = (ushort)registerSet.ActualValue;
                            break;

                        case "REG_LOGx_ENTRY_SIZE":
                            EntryByteSize = (ushort)registerSet.ActualValue;
                            break;

                        case "REG_LOGx_ENTRY_TYPE":
                            EntryType = (ushort)registerSet.ActualValue;
                            break;

                        case "REG_LOGx_ENTRY_POS":
                            EntryCurrentPointer = (ushort)registerSet.ActualValue;
                            break;

                        case "REG_LOGx_ENTRY_ID":
                            EntryCurrentId = (uint)registerSet.ActualValue;
                            break;

                        default:
                            throw new InvalidEnumArgumentException(tempRegisterKey);
                    }
                }
                else
                {
                    // A failed register leaves its property unchanged; when several registers
                    // fail, ErrorCode keeps the error of the last one.
                    ErrorCode = registerSet.TransitionError;
                }
            }

            ArchivSource = ArchivSourceType.Meter;
            // Runs after the loop and needs the firmware, serial, tag and ID registers present in
            // the driver cache, since their ActualValue is read directly.
            dataTable = ConvertArchivInfoToTable(meterDriver);
            IsInitialisized = true;
        }

        #endregion

        #region Properties

        public DataTable ArchivInfoTable
        {
            get
            {
                return dataTable;
            }
            set
            {
                // The value must not be null. The table is copied, so later changes to the
                // caller's table do not reach this object.
                if (dataTable == null)
                {
                    dataTable = new DataTable();
                }
                dataTable = value.Copy();
                ConvertArchivInfoFromTable(dataTable);
                // Set after parsing, so it overrides any ArchivSource row in the table.
                ArchivSource = ArchivSourceType.File;
            }
        }

        public ArchivSourceType ArchivSource { get; private set; }

        public ArchiveType ArchivType { get; private set; }

        public ushort EntryByteSize { get; private set; }

        public ushort EntryCount { get; private set; }

        public uint EntryCurrentId { get; private set; }

        public ushort EntryCurrentPointer { get; private set; }

        public ushort EntryMaximal { get; private set; }

        public ushort EntryType { get; private set; }

        public int ErrorCode { get; private set; }

        public int FirmwareVersion { get; private set; }

        public bool IsInitialisized { get; private set; }

        public int MeterId { get; private set; }

        public string MeterTag { get; private set; }

        public int SerialNumber { get; private set; }

        public int StartAddress { get; private set; }

        public ushort Status { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the first column of each row as a property name and the second as its value.
        /// Unknown names are ignored, enum names match case-insensitively, and a value that does
        /// not convert throws. IsInitialisized is set even when the table has no rows.
        /// </summary>
        private void ConvertArchivInfoFromTable(DataTable convTable)
        {
            string registerIdent;

            foreach (DataRow row in convTable.Rows)
            {
                registerIdent = Convert.ToString(row[0]);

                switch (registerIdent)
                {
                    case "ArchivSource":
                        ArchivSource = (ArchivSourceType)Enum.Parse(typeof(ArchivSourceType), Convert.ToString(row[1]), true);
                        break;

                    case "FirmwareVersion":
                        FirmwareVersion = Convert.ToInt32(row[1]);
                        break;

                    case "SerialNumber":
                        SerialNumber = Convert.ToInt32(row[1]);
                        break;

                    case "MeterId":
                        MeterId = Convert.ToInt32(row[1]);
                        break;

                    case "MeterTag":
                        MeterTag = Convert.ToString(row[1]);
                        break;

                    case "Status":
                        Status = Convert.ToUInt16(row[1]);
                        break;

                    case "EntryCount":
                        EntryCount = Convert.ToUInt16(row[1]);
                        break;

                    case "EntryMaximal":
                        EntryMaximal = Convert.ToUInt16(row[1]);
                        break;

                    case "EntryByteSize":
                        EntryByteSize = Convert.ToUInt16(row[1]);
                        break;

                    case "EntryType":
                        EntryType = Convert.ToUInt16(row[1]);
                        break;

                    case "EntryCurrentPointer":
                        EntryCurrentPointer = Convert.ToUInt16(row[1]);
                        break;

                    case "EntryCurrentId":
                        EntryCurrentId = Convert.ToUInt32(row[1]);
                        break;

                    case "StartAddress":
                        StartAddress = Convert.ToInt32(row[1]);
                        break;

                    case "ArchivType":
                        ArchivType = (ArchiveType)Enum.Parse(typeof(ArchiveType), Convert.ToString(row[1]), true);
                        break;
                }
            }

            IsInitialisized = true;
        }

        /// <summary>
        /// Builds a 14-row table with two string columns, one for the name and one for the value.
        /// Each pass of the loop writes the names and values in turn into that pass's row, fetching
        /// the firmware, serial, tag and ID registers from the driver cache on the way.
        /// </summary>
        private DataTable ConvertArchivInfoToTable(IDeviceDriver meterDriver)
        {
            var infoTable = new DataTable();
            infoTable.Columns.Add(ColumnNameArchiveInfo, typeof(string));
            infoTable.Columns.Add(ColumnNameArchiveValue, typeof(string));
            const int rowCount = 14;

            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                infoTable.Rows.Add(infoTable.NewRow());
                DataRow row = infoTable.Rows[rowIndex];

                row[0] = "ArchivSource";
                row[1] = ArchivSource.ToString();

                RegisterInfoSet registerSet = meterDriver.GetCacheValue(RegKey.REG_FIRMWARE_VERSION);
                row[0] = "FirmwareVersion";
                row[1] = registerSet.ActualValue.ToString();

                registerSet = meterDriver.GetCacheValue(RegKey.REG_DEVICE_SERIAL);
                row[0] = "SerialNumber";
                row[1] = registerSet.ActualValue.ToString();

                registerSet = meterDriver.GetCacheValue(RegKey.REG_DEVICE_TAG);
                row[0] = "MeterTag";
                row[1] = registerSet.ActualValue.ToString();

                registerSet = meterDriver.GetCacheValue(RegKey.REG_DEVICE_ID);
                row[0] = "MeterId";
                row[1] = registerSet.ActualValue.ToString();

                row[0] = "Status";
                row[1] = Status.ToString();

                row[0] = "EntryCount";
                row[1] = EntryCount.ToString();

                row[0] = "EntryMaximal";
                row[1] = EntryMaximal.ToString();

                row[0] = "EntryByteSize";
                row[1] = EntryByteSize.ToString();

                row[0] = "EntryType";
                row[1] = EntryType.ToString();

                row[0] = "EntryCurrentPointer";
                row[1] = EntryCurrentPointer.ToString();

                row[0] = "EntryCurrentId";
                row[1] = EntryCurrentId.ToString();

                row[0] = "StartAddress";
                row[1] = StartAddress.ToString();

                row[0] = "ArchivType";
                row[1] = ArchivType.ToString();
            }

            return infoTable;
        }

        #endregion

        /// <summary>
        /// Records which path last filled the properties: the driver constructor (Meter) or the
        /// ArchivInfoTable setter (File).
        /// </summary>
        public enum ArchivSourceType
        {
            Meter,
            File
        }
    }
}
