/*
 * Describes a device driver that keeps a cache of register values keyed by register ident and
 * moves values between that cache and a device. Each call that reaches the device takes an
 * ICommunicationDriver argument, while the cache, flag, range and formatting calls take none.
 * Register idents are marked for standard or temporary reading, and the resulting read and
 * parameter tables are handed out as lists of object arrays for download. FIFOs can be created per
 * register ident to hold a value history.
 */
using System;
using System.Collections.Generic;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public interface IDeviceDriver
        : IDriver, IDisposable
    {
        long CurrentStep { get; set; }

        long TotalSteps { get; set; }

        void AddStandardReadRegisterCollection(IList<string> registerIdentCollection);

        void AddTemporaryReadRegisterCollection(IList<string> registerIdentCollection);

        bool BuildCache(string firmware);

        void ClearAllStandardReadFlags();

        void ClearAllTemporaryReadFlags();

        /// <summary>
        /// The two overloads bound a register's FIFO history either by a time window or by a number
        /// of records.
        /// </summary>
        FifoData CreateRegisterFifo(string ident, TimeSpan maxTimeWindow);

        FifoData CreateRegisterFifo(string ident, int maxRecords);

        void DisposeRegisterFifo(string ident);

        int DownloadRegisterCollection(ICommunicationDriver commDriver, IList<object[]> parareglist);

        ExecutionStatus Execute(ICommunicationDriver commDriver, DeviceCommand command, params object[] paralist);

        string FormatCounterValue(ValueConversionType valueConversionType, object value);

        object ReformatCounterValue(ValueConversionType valueConversionType, object value);

        DeviceTypeKey GetCacheDeviceTypeKey();

        /// <summary>
        /// PathSignal calls this once per signal register. It treats a null result as an absent
        /// register and a non-zero TransitionError as a failed read.
        /// </summary>
        RegisterInfoSet GetCacheValue(string regIdent);

        IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(RegisterGroup regGroup);

        IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(IList<string> regInfoSetCollection);

        List<object[]> GetContinuousAndStandardReadTable();

        string GetCounterUnit();

        List<RegisterInfoSet> GetDevicePackedValues(ICommunicationDriver commDriver, object paralist);

        RegisterInfoSet GetDeviceValue(ICommunicationDriver commDriver, string regIdent);

        List<object[]> GetPackedParameterListToDownload();

        IList<object[]> GetPackedReadOnSyncListToDownload();

        FifoData GetRegisterFifo(string ident);

        bool IsValueInRange(string regIdent, object value);

        bool LoadDrvFile(string fullDrvName);

        string LocalizeUnit(string guiUnit);

        void ResetCache();

        RegisterInfoSet SetCacheValue(string regIdent, object value, DateTime changedTime);

        RegisterInfoSet SetDeviceValue(ICommunicationDriver commDriver, string regIdent, object value);

        void SetStandardReadFlag(string regIdent);

        void SetTemporaryReadFlag(string registerIdent);

        /// <summary>
        /// Stopp Flag für alle Prozesse
        /// </summary>
        bool StoppAllProcesses { get; set; }

        void StopArchiveDownload();
    }
}
