/*
 * Defines what a connected meter offers the user interface: connection handling, a keyed set of
 * values and a status object, both with change notifications, downloads from the device into the
 * register cache and copies from the cache into the values, writes, mode commands and archive
 * access. Registers are read in three ways: read-always keys kept with the adapter, read-once keys
 * downloaded at once, and read-temporarily keys grouped under a user story name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Norvatec.FlowGate500.Domain.MeterAccess.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;

namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts
{
    /// <summary>
    /// The connected meter as the user interface sees it: its values, status, commands and
    /// archives.
    /// </summary>
    public interface IMeter : INotifyPropertyChanged, IDisposable
    {
        event EventHandler<OnDriverEventArgs> OnChanged;

        /// <summary>
        /// Meter raises this after the adapter reports too many communication errors or no meter
        /// found, and it sets IsConnected to false first.
        /// </summary>
        event EventHandler ConnectionError;

        ObservableKeyedValueCollection Values { get; }

        IMeterStatus Status { get; }

        MeterMode Mode { get; }

        bool IsConnected { get; }

        bool IsLocked { get; }

        bool IsEVC { get; }

        bool IsUnitSystemMetric { get; }

        MeterConnectionResult Connect();

        MeterConnectionResult ReAuthenticate(User user, string password);

        bool TryReconnect();

        bool Disconnect();

        IList<Users> GetAvailableUsers(bool includeServiceAccounts);

        void CreateAllValues(bool recreate);

        void ReadAllActualValuesFromCache();

        void ReadActualValuesFromCache(IList<string> regKeys);

        bool WriteValues(IList<string> regKeys);

        bool WriteValues(IList<object[]> regValueList);

        object GetActualValueFromDevice(string regKey);

        IValueInfoSet GetDeviceSerial();

        IValueInfoSet GetPressureSensorType();

        ExecutionStatus ExecuteMeterCommand(DeviceCommand command, params object[] parameters);

        ExecutionStatus ReadRegistersFromDeviceToCache(IList<string> regKeys);

        ExecutionStatus ReadRegistersFromDeviceToCache(RegisterGroup registerGroup);

        /// <summary>
        /// Meter always adds REG_SYS_STATUS to these keys, so the status stays current.
        /// </summary>
        void SetupReadAlwaysValues(IList<string> regKeys);

        void ClearReadAlwaysValues();

        void SetupReadOnceValues(IList<string> regKeys);

        /// <summary>
        /// In Meter, keys set for a story between this call and EndInitReadTemporarilyValues are
        /// collected and passed to the adapter only at the end.
        /// </summary>
        void StartInitReadTemporarilyValues(string userStory);

        void SetupReadTemporarilyValues(string userStory, IList<string> regKeys);

        void EndInitReadTemporarilyValues(string userStory);

        void ClearReadTemporarilyValues(string userStory);

        FifoData CreateRegisterFifo(string regKey, TimeSpan timeWindow);

        RegisterInfoSet GetCacheValue(string regKey);

        IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(RegisterGroup registerGroup);

        IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(IList<string> regKeys);

        DeviceTypeKey GetCacheDeviceTypeKey();

        string GetCacheFormattedFirmwareVersion();

        DateTime GetCacheMeterDateTime();

        ActionStatus GetMeterActionStatus();

        ArchiveInfo GetMeterArchiveInfo(ArchiveType archiveType);

        Archive GetMeterTranslatedArchive(ArchiveType archiveType);

        void CancelArchiveDownload();

        PathSignal GetSignalData(int pathNumber, bool baDirection);

        void ChangeConfigMode();

        void ChangeModeTo(MeterMode mode);

        bool SetConfigMode(bool on);

        bool SetCalibrationMode(bool on);

        void StartLcdTest();

        void ResetSummaryStatus();

        void ChangeBattery1Command();

        void ChangeBattery2Command();
    }
}
