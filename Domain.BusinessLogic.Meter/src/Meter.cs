/*
 * Wraps an IMeterAdapter, which does all device and cache access, and shows its register cache to
 * the user interface as value sets and a status object. CreateAllValues builds one value set per
 * cached register, with rights taken from the connecting user's level. ReadActualValuesFromCache
 * copies translated cache values into those sets and then derives mode, lock and logbook state
 * from REG_SYS_STATUS. Adapter change events, downloads, writes and commands all end in that copy,
 * so values must be created first; keys with no value set are skipped. The adapter's polled
 * register sets are rebuilt from readAlwaysKeys and the per-story temporaryReads, and
 * REG_SYS_STATUS is always included.
 */
namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Contracts;
    using Domain.MeterAccess.Contracts;
    using Domain.Security;
    using Driver.Contracts;
    using Infrastructure.GlobalNames;
    using Infrastructure.GlobalTypes;

    /// <summary>
    /// The meter: keeps the values and status the user interface shows in step with the register
    /// cache of the meter adapter, and turns the user interface's requests into adapter calls.
    /// </summary>
    public class Meter : IMeter
    {
        /// <summary>
        /// Bits of REG_SYS_STATUS. For example, 3 has bits 0 and 1 set, and since calibration is
        /// checked first it decodes as Calibration.
        /// </summary>
        private const int ConfigurationModeBit = 0;
        private const int CalibrationModeBit = 1;
        private const int LockedBit = 2;
        private const int LogbookFullBit = 3;

        private readonly IMeterAdapter adapter;
        /// <summary>
        /// Its PropertyChanged is raised again as this meter's PropertyChanged with the same
        /// property name, so a change of Mode, IsConnected or IsLocked reaches listeners of the
        /// meter.
        /// </summary>
        private readonly MeterStatus status = new MeterStatus();
        /// <summary>
        /// Only keys held here are updated by ReadActualValuesFromCache; it stays empty until
        /// CreateAllValues runs.
        /// </summary>
        private readonly ObservableKeyedValueCollection values = new ObservableKeyedValueCollection();
        /// <summary>
        /// Keys per user story; the distinct union of all lists is the adapter's temporary read
        /// set.
        /// </summary>
        private readonly Dictionary<string, IList<string>> temporaryReads = new Dictionary<string, IList<string>>();
        /// <summary>
        /// Stories between StartInit and EndInit; for them SetupReadTemporarilyValues only collects
        /// keys and does not pass them to the adapter.
        /// </summary>
        private readonly HashSet<string> storiesInInit = new HashSet<string>();
        /// <summary>
        /// Kept so that Connect can register the keys again after a reconnect and AdapterOnChanged
        /// can refresh them.
        /// </summary>
        private IList<string> readAlwaysKeys = new List<string>();

        public Meter(IMeterAdapter adapter)
        {
            this.adapter = adapter;
            this.adapter.OnChanged += this.AdapterOnChanged;
            // Both the communication error limit and a missing meter mark the meter disconnected
            // and raise ConnectionError.
            this.adapter.OnCommErrorLimit += (sender, e) => this.RaiseConnectionError();
            this.adapter.OnMeterNotFound += (sender, e) => this.RaiseConnectionError();
            this.status.PropertyChanged += (sender, e) => this.OnPropertyChanged(e.PropertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<OnDriverEventArgs> OnChanged;

        public event EventHandler ConnectionError;

        public ObservableKeyedValueCollection Values
        {
            get { return this.values; }
        }

        public IMeterStatus Status
        {
            get { return this.status; }
        }

        public MeterMode Mode
        {
            get { return this.status.Mode; }
        }

        public bool IsConnected
        {
            get { return this.status.IsConnected; }
        }

        public bool IsLocked
        {
            get { return this.status.IsLocked; }
        }

        public bool IsEVC
        {
            get
            {
                var typeKey = this.adapter.GetCacheDeviceTypeKey();
                // Needs a sensor string with at least one character other than '0': "000" gives
                // false, "010" gives true, and null or empty gives false.
                return typeKey != null && !string.IsNullOrEmpty(typeKey.EvcSensors) && typeKey.EvcSensors.Trim('0') != string.Empty;
            }
        }

        public bool IsUnitSystemMetric
        {
            get
            {
                var unitSystem = this.adapter.GetCacheValue(RegKey.REG_UNITSYSTEM);
                // Metric when REG_UNITSYSTEM is 0, or when the register or its value is missing;
                // any other number means US units.
                return unitSystem == null || unitSystem.ActualValue == null || Convert.ToInt32(unitSystem.ActualValue) == 0;
            }
        }

        public MeterConnectionResult Connect()
        {
            var result = this.adapter.Connect();
            // MeterConnectionResult.None means success; any other result leaves IsConnected false.
            this.status.IsConnected = result == MeterConnectionResult.None;
            if (this.status.IsConnected)
            {
                // Registers the read-always keys with the adapter again, and reads the status from
                // the cache, which changes nothing if REG_SYS_STATUS is not cached yet.
                this.SetupReadAlwaysValues(this.readAlwaysKeys);
                this.UpdateStatus();
            }

            return result;
        }

        public MeterConnectionResult ReAuthenticate(User user, string password)
        {
            var result = this.adapter.ReAuthenticate(user, password);
            if (result == MeterConnectionResult.None)
            {
                // The user must be set before CreateAllValues, because AllowedAccess reads
                // ConnectingUser to decide the read and write rights of every value.
                this.adapter.ConnectingUser = user;
                this.CreateAllValues(true);
                this.ReadAllActualValuesFromCache();
            }

            return result;
        }

        public bool TryReconnect()
        {
            // Goes through Connect, so the status and the read-always set are restored as well.
            return this.Connect() == MeterConnectionResult.None;
        }

        public bool Disconnect()
        {
            bool result = this.adapter.Disconnect();
            // Set to false whatever the adapter returns.
            this.status.IsConnected = false;
            return result;
        }

        public void Dispose()
        {
            this.adapter.Dispose();
            this.status.IsConnected = false;
        }

        public IList<Users> GetAvailableUsers(bool includeServiceAccounts)
        {
            return this.adapter.GetAvailableUsers(includeServiceAccounts);
        }

        public void CreateAllValues(bool recreate)
        {
            // An existing set is kept unless recreate is true, so a second call without it does
            // nothing.
            if (this.values.Count > 0 && !recreate)
            {
                return;
            }

            foreach (var value in this.values.ToList())
            {
                // Old sets are disposed before they are dropped from the collection.
                value.Dispose();
            }

            this.values.Clear();
            var allowed = AllowedAccess(this.adapter.ConnectingUser);
            bool metric = this.IsUnitSystemMetric;
            foreach (var reg in this.adapter.GetCachedRegisterInfoSetCollection(RegisterGroup.AllRegisters))
            {
                // A TypeString16 register becomes a string whose Length is twice RegisterSize; for
                // example, 8 registers allow 16 characters.
                bool isString = reg.SpecialDatatypeFl500 == "TypeString16";
                // Only plain numbers without value conversion get Min and Max and keep the
                // register's data type; converted values are typed object and have no limits.
                bool plainNumber = !isString && reg.ValueConversion == ValueConversionType.None;
                // Read rights need any overlap between the register's access bits and the user's
                // allowed bits, and write rights an overlap that includes a write bit. For
                // example, a register with only ReadUser is not readable by a guest, who has only
                // ReadGuest and WriteGuest.
                var value = new ValueInfoSet(this.status)
                {
                    Key = reg.Identifier,
                    Type = isString ? typeof(string) : reg.ValueConversion == ValueConversionType.None ? reg.DataType : typeof(object),
                    Min = plainNumber && reg.ValLo != null ? Convert.ToDouble(reg.ValLo) : (double?)null,
                    Max = plainNumber && reg.ValHi != null ? Convert.ToDouble(reg.ValHi) : (double?)null,
                    Default = this.adapter.TranslateFromCacheToGuiValue(reg.ValueConversion, reg.ValDef),
                    Unit = this.adapter.TranslateFromCacheToGuiUnit(reg.UnitConversion, reg.CurrentUnit ?? reg.DisplayUnit),
                    Format = metric ? reg.GuiOutputFormatSi : reg.GuiOutputFormatUs,
                    IsParam = reg.IsParameter,
                    ParameterSection = reg.ParameterSection,
                    Length = isString ? reg.RegisterSize * 2 : 0,
                    Range = GetRange(reg),
                    IsReadAuthorized = (reg.Access & allowed) != 0,
                    IsWriteAuthorized = (reg.Access & allowed & WriteFlags) != 0,
                    IsWriteConfigModeRequired = reg.Access.HasFlag(RegisterAccessFlags.WriteConfigRequired),
                    IsWriteOpenLockRequired = reg.Access.HasFlag(RegisterAccessFlags.WriteOpenLockRequired),
                    FifoData = reg.ValueFifo
                };
                // KeyedCollection throws on a second register with the same identifier.
                this.values.Add(value);
            }
        }

        public void ReadAllActualValuesFromCache()
        {
            this.ReadActualValuesFromCache(this.values.Select(v => v.Key).ToList());
        }

        public void ReadActualValuesFromCache(IList<string> regKeys)
        {
            // Keys that are not in the cache, have no value set or are not initialized leave the
            // held value as it is.
            foreach (var key in regKeys)
            {
                var reg = this.adapter.GetCacheValue(key);
                if (reg != null && this.values.Contains(key) && reg.Initialized)
                {
                    var value = this.adapter.TranslateFromCacheToGuiValue(reg.ValueConversion, reg.ActualValue);
                    var held = this.values[key].Value;
                    // The set keeps a held value with the same text, e.g. the string an editor
                    // saved; it is cleared first so that the set holds the register's type.
                    if (held != null && value != null && held.GetType() != value.GetType())
                    {
                        this.values[key].Value = null;
                    }

                    this.values[key].Value = value;
                }
            }

            // Runs even for an empty key list, so each refresh also updates mode, lock and logbook
            // state.
            this.UpdateStatus();
        }

        public bool WriteValues(IList<string> regKeys)
        {
            // Each value is translated back to cache units; keys not in the cache or with no value
            // set are left out without notice.
            var list = new List<object[]>();
            foreach (var key in regKeys)
            {
                var reg = this.adapter.GetCacheValue(key);
                if (reg != null && this.values.Contains(key))
                {
                    list.Add(new[] { key, this.adapter.TranslateFromGuiToCacheValue(reg.ValueConversion, this.values[key].Value) });
                }
            }

            return this.WriteValues(list);
        }

        public bool WriteValues(IList<object[]> regValueList)
        {
            // The first element of each item must be the key string, because it is cast back to
            // string below.
            bool result = this.adapter.WriteValueList(regValueList);
            var keys = regValueList.Select(item => (string)item[0]).ToList();
            // Success also needs every written register to be in the cache with
            // TransitionError.None after the write.
            result &= keys.Select(this.adapter.GetCacheValue).All(reg => reg != null && reg.TransitionError == TransitionError.None);
            // The values are read again even after a failed write, so the sets show what the cache
            // now holds.
            this.ReadActualValuesFromCache(keys);
            return result;
        }

        public object GetActualValueFromDevice(string regKey)
        {
            // Reads one register from the device; null from the adapter gives null here and leaves
            // the sets unchanged.
            var reg = this.adapter.GetSingleMeterValue(regKey);
            if (reg == null)
            {
                return null;
            }

            this.ReadActualValuesFromCache(new List<string> { regKey });
            return this.adapter.TranslateFromCacheToGuiValue(reg.ValueConversion, reg.ActualValue);
        }

        public IValueInfoSet GetDeviceSerial()
        {
            // The indexer throws KeyNotFoundException until CreateAllValues has created this key;
            // the same holds for GetPressureSensorType.
            return this.values[RegKey.REG_DEVICE_SERIAL];
        }

        public IValueInfoSet GetPressureSensorType()
        {
            return this.values[RegKey.REG_PRESSURE_SENSORTYPE];
        }

        public ExecutionStatus ExecuteMeterCommand(DeviceCommand command, params object[] parameters)
        {
            var result = this.adapter.ExecuteCommand(command, parameters);
            // REG_SYS_STATUS is downloaded again after each command, so Mode and IsLocked show the
            // command's effect before this returns; the command's own status is what is returned.
            this.ReadRegistersFromDeviceToCache(new List<string> { RegKey.REG_SYS_STATUS });
            return result;
        }

        public ExecutionStatus ReadRegistersFromDeviceToCache(IList<string> regKeys)
        {
            var result = this.adapter.DownloadRegisters(regKeys);
            // The values are copied from the cache even when the download fails, so they keep
            // whatever the cache held before.
            this.ReadActualValuesFromCache(regKeys);
            return result;
        }

        public ExecutionStatus ReadRegistersFromDeviceToCache(RegisterGroup registerGroup)
        {
            var result = this.adapter.DownloadRegisters(registerGroup);
            this.ReadActualValuesFromCache(this.adapter.GetCachedRegisterInfoSetCollection(registerGroup).Select(reg => reg.Identifier).ToList());
            return result;
        }

        public void SetupReadAlwaysValues(IList<string> regKeys)
        {
            // Null becomes an empty list. REG_SYS_STATUS is always added, and Union drops keys
            // that appear twice.
            this.readAlwaysKeys = regKeys ?? new List<string>();
            this.adapter.SetStandardReadRegisterCollection(this.readAlwaysKeys.Union(new[] { RegKey.REG_SYS_STATUS }).ToList());
        }

        public void ClearReadAlwaysValues()
        {
            this.readAlwaysKeys = new List<string>();
            this.adapter.ClearStandardReadRegisterCollection();
            // After clearing, only REG_SYS_STATUS is registered, so the status is still kept
            // current.
            this.adapter.SetStandardReadRegisterCollection(new List<string> { RegKey.REG_SYS_STATUS });
        }

        public void SetupReadOnceValues(IList<string> regKeys)
        {
            // A single download; the keys are not registered for later reads.
            this.ReadRegistersFromDeviceToCache(regKeys);
        }

        public void StartInitReadTemporarilyValues(string userStory)
        {
            this.storiesInInit.Add(userStory);
        }

        public void SetupReadTemporarilyValues(string userStory, IList<string> regKeys)
        {
            // The views of one user story register their keys one after the other.
            this.temporaryReads[userStory] = this.temporaryReads.ContainsKey(userStory) ? this.temporaryReads[userStory].Union(regKeys).ToList() : regKeys;
            // Outside initialization, each call passes the union of all stories' keys to the
            // adapter at once.
            if (!this.storiesInInit.Contains(userStory))
            {
                this.ApplyTemporaryReads();
            }
        }

        public void EndInitReadTemporarilyValues(string userStory)
        {
            this.storiesInInit.Remove(userStory);
            // Passes the keys to the adapter even if the story was never started.
            this.ApplyTemporaryReads();
        }

        public void ClearReadTemporarilyValues(string userStory)
        {
            // A null or unknown story changes nothing and does not touch the adapter.
            if (userStory != null && this.temporaryReads.Remove(userStory))
            {
                this.ApplyTemporaryReads();
            }
        }

        public FifoData CreateRegisterFifo(string regKey, TimeSpan timeWindow)
        {
            return this.adapter.CreateRegisterFifo(regKey, timeWindow);
        }

        public RegisterInfoSet GetCacheValue(string regKey)
        {
            return this.adapter.GetCacheValue(regKey);
        }

        public IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(RegisterGroup registerGroup)
        {
            return this.adapter.GetCachedRegisterInfoSetCollection(registerGroup);
        }

        public IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(IList<string> regKeys)
        {
            return this.adapter.GetCachedRegisterInfoSetCollection(regKeys);
        }

        public DeviceTypeKey GetCacheDeviceTypeKey()
        {
            return this.adapter.GetCacheDeviceTypeKey();
        }

        public string GetCacheFormattedFirmwareVersion()
        {
            // The version is major * 10000 + minor * 100 + revision, e.g. 12113 is 1.21.13.
            var reg = this.adapter.GetCacheValue(RegKey.REG_FIRMWARE_VERSION);
            // A missing register or value reads as 0 and gives "0.00.00".
            int version = reg == null || reg.ActualValue == null ? 0 : Convert.ToInt32(reg.ActualValue);
            return string.Format("{0}.{1:D02}.{2:D02}", version / 10000, version / 100 % 100, version % 100);
        }

        public DateTime GetCacheMeterDateTime()
        {
            return this.adapter.GetCacheDateTime();
        }

        public ActionStatus GetMeterActionStatus()
        {
            return this.adapter.GetActionStatus();
        }

        public ArchiveInfo GetMeterArchiveInfo(ArchiveType archiveType)
        {
            return this.adapter.GetMeterArchiveInfo(archiveType);
        }

        public Archive GetMeterTranslatedArchive(ArchiveType archiveType)
        {
            return this.adapter.GetMeterTranslatedArchive(archiveType);
        }

        public void CancelArchiveDownload()
        {
            this.adapter.CancelArchiveDownload();
        }

        public PathSignal GetSignalData(int pathNumber, bool baDirection)
        {
            // Two signals per path: odd numbers in direction A to B, even ones B to A.
            return this.adapter.GetMeterPathSignal((pathNumber * 2) - (baDirection ? 0 : 1));
        }

        public void ChangeConfigMode()
        {
            // Any mode other than Configuration, including Calibration, switches to Configuration.
            this.ChangeModeTo(this.Mode == MeterMode.Configuration ? MeterMode.Normal : MeterMode.Configuration);
        }

        public void ChangeModeTo(MeterMode mode)
        {
            switch (mode)
            {
                case MeterMode.Configuration:
                    this.ExecuteMeterCommand(DeviceCommand.ChangeToMaintenanceMode);
                    break;
                case MeterMode.Calibration:
                    this.ExecuteMeterCommand(DeviceCommand.SetCalibrationMode);
                    break;
                // Normal, and any other value, sends the operation mode command.
                default:
                    this.ExecuteMeterCommand(DeviceCommand.ChangeToOperationMode);
                    break;
            }
        }

        public bool SetConfigMode(bool on)
        {
            var mode = on ? MeterMode.Configuration : MeterMode.Normal;
            this.ChangeModeTo(mode);
            // True only if the status read again after the command shows the requested mode; with
            // the calibration bit set, Mode reads Calibration, so a request for Configuration
            // returns false.
            return this.Mode == mode;
        }

        public bool SetCalibrationMode(bool on)
        {
            this.ExecuteMeterCommand(on ? DeviceCommand.SetCalibrationMode : DeviceCommand.ResetCalibrationMode);
            // True when the refreshed mode being Calibration matches the requested state.
            return (this.Mode == MeterMode.Calibration) == on;
        }

        public void StartLcdTest()
        {
            this.ExecuteMeterCommand(DeviceCommand.StartLcdTest);
        }

        public void ResetSummaryStatus()
        {
            this.ExecuteMeterCommand(DeviceCommand.ResetSummaryStatus);
        }

        public void ChangeBattery1Command()
        {
            this.ExecuteMeterCommand(DeviceCommand.ChangeBattery1);
        }

        public void ChangeBattery2Command()
        {
            this.ExecuteMeterCommand(DeviceCommand.ChangeBattery2);
        }

        /// <summary>
        /// All write bits together; masking the allowed access with these bits tells whether a
        /// register may be written.
        /// </summary>
        private const RegisterAccessFlags WriteFlags = RegisterAccessFlags.WriteGuest | RegisterAccessFlags.WriteUser | RegisterAccessFlags.WriteOwner
            | RegisterAccessFlags.WriteAdmin | RegisterAccessFlags.WriteService | RegisterAccessFlags.WriteFactory;

        /// <summary>
        /// Read and write rights of a user level; each level has the rights of the levels below
        /// it: guest (Display), user (Operator, Maintenance, ServiceTechnician), owner (AnyOwner,
        /// NORVATECMaintenance, Calibration), factory (NXT_TMS) and service (SERVICE).
        /// </summary>
        private static RegisterAccessFlags AllowedAccess(User user)
        {
            // A null user counts as ID 0 and gets guest rights only. The checks below rely on the
            // numeric order of the Users values.
            var flags = RegisterAccessFlags.ReadGuest | RegisterAccessFlags.WriteGuest;
            int id = user == null ? 0 : user.ID;
            if (id >= (int)Users.Operator)
                flags |= RegisterAccessFlags.ReadUser | RegisterAccessFlags.WriteUser;
            // The owner level also grants the admin read and write bits.
            if (id >= (int)Users.AnyOwner)
                flags |= RegisterAccessFlags.ReadOwner | RegisterAccessFlags.WriteOwner | RegisterAccessFlags.ReadAdmin | RegisterAccessFlags.WriteAdmin;
            // Factory rights go only to NXT_TMS itself, while the next check gives service rights
            // to NXT_TMS and every higher ID, so higher IDs get service rights but not factory
            // rights.
            if (id == (int)Users.NXT_TMS)
                flags |= RegisterAccessFlags.ReadFactory | RegisterAccessFlags.WriteFactory;
            if (id >= (int)Users.NXT_TMS)
                flags |= RegisterAccessFlags.ReadService | RegisterAccessFlags.WriteService;
            return flags;
        }

        private static IEnumerable<RangeItem> GetRange(RegisterInfoSet reg)
        {
            // Stays empty when the register has no editor list.
            var range = new List<RangeItem>();
            if (reg.IsEditorListAvailable > 0 && reg.EditorNumbers != null)
            {
                // Entries run up to the first null or empty number. For example, numbers "0", "1",
                // "" for REG_X give the ids REG_X_0 and REG_X_1, each with its English text, or
                // the number as text if there is none.
                for (int i = 0; i < reg.EditorNumbers.Length && !string.IsNullOrEmpty(reg.EditorNumbers[i]); i++)
                {
                    string text = reg.EditorStringsEn != null && i < reg.EditorStringsEn.Length ? reg.EditorStringsEn[i] : reg.EditorNumbers[i];
                    // Convert.ChangeType throws if an entry cannot be parsed as the register's
                    // data type.
                    range.Add(new RangeItem(Convert.ChangeType(reg.EditorNumbers[i], reg.DataType), reg.Identifier + "_" + reg.EditorNumbers[i], text));
                }
            }

            return range;
        }

        private void ApplyTemporaryReads()
        {
            // The temporary set is replaced as a whole by the distinct keys of all stories.
            this.adapter.ClearTemporaryReadRegisterCollection();
            this.adapter.SetTemporaryReadRegisterCollection(this.temporaryReads.Values.SelectMany(keys => keys).Distinct().ToList());
        }

        private void AdapterOnChanged(object sender, OnDriverEventArgs e)
        {
            // Refreshes every polled key, read-always, temporary and status, so subscribers of
            // OnChanged see updated value sets when they are notified.
            var readKeys = this.readAlwaysKeys.Union(this.temporaryReads.Values.SelectMany(keys => keys)).Union(new[] { RegKey.REG_SYS_STATUS });
            this.ReadActualValuesFromCache(readKeys.ToList());
            this.OnChanged?.Invoke(this, e);
        }

        private void UpdateStatus()
        {
            var reg = this.adapter.GetCacheValue(RegKey.REG_SYS_STATUS);
            // A missing, uninitialized or null status register leaves mode, lock and logbook state
            // as they are.
            if (reg == null || !reg.Initialized || reg.ActualValue == null)
            {
                return;
            }

            ulong sysStatus = Convert.ToUInt64(reg.ActualValue);
            // The calibration bit takes precedence over the configuration bit; with neither set
            // the mode is Normal.
            this.status.Mode = (sysStatus & (1UL << CalibrationModeBit)) != 0 ? MeterMode.Calibration
                : (sysStatus & (1UL << ConfigurationModeBit)) != 0 ? MeterMode.Configuration : MeterMode.Normal;
            bool locked = (sysStatus & (1UL << LockedBit)) != 0;
            // IsLocked is assigned only when it differs from the decoded bit.
            if (this.status.IsLocked != locked)
            {
                this.status.IsLocked = locked;
            }

            this.status.IsRecordLogFilled = (sysStatus & (1UL << LogbookFullBit)) != 0;
        }

        private void RaiseConnectionError()
        {
            // Set before the event is raised, so handlers already see the meter as disconnected.
            this.status.IsConnected = false;
            this.ConnectionError?.Invoke(this, EventArgs.Empty);
        }

        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
