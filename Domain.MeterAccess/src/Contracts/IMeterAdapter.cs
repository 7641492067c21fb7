/*
 * Contract that the rest of the program uses to reach one meter. It covers a connect and
 * disconnect cycle with a connecting user and a MeterConnectionResult, register collections that
 * are set and cleared by lists of identifiers, and reads that return RegisterInfoSet values,
 * either cached or single. It also covers archives, path signals, a list write with a separate
 * per-value check, and conversions of units and values between cache form and GUI form.
 * Implementations are IDisposable, so their owner has to dispose them.
 */
using System;
using System.Collections.Generic;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;

namespace Norvatec.FlowGate500.Domain.MeterAccess.Contracts
{
    /// <summary>
    /// Access to one meter through its device and communication drivers.
    /// </summary>
    public interface IMeterAdapter : IDisposable
    {
        event EventHandler<OnDriverEventArgs> OnChanged;

        event EventHandler<OnDriverEventArgs> OnCommErrorLimit;

        event EventHandler OnMeterNotFound;

        /// <summary>
        /// Settable as well as returned by Connect and ReAuthenticate. It is a flags value, so
        /// several outcomes can be combined in it.
        /// </summary>
        MeterConnectionResult MeterConnectionResult { get; set; }

        User ConnectingUser { get; set; }

        MeterConnectionResult Connect();

        bool Disconnect();

        MeterConnectionResult ReAuthenticate(User connectingUser, string userPassword);

        void ClearStandardReadRegisterCollection(bool createNewContinuousRead = false);

        void ClearTemporaryReadRegisterCollection(bool createNewContinuousRead = false);

        void SetStandardReadRegisterCollection(IList<string> registerIdentCollection);

        void SetTemporaryReadRegisterCollection(IList<string> registerIdentCollection);

        FifoData CreateRegisterFifo(string ident, TimeSpan maxTimeWindow);

        ExecutionStatus DownloadRegisters(IList<string> registerSelection);

        ExecutionStatus DownloadRegisters(RegisterGroup registerCollection);

        /// <summary>
        /// Command arguments travel untyped in the params array, so their number and types depend
        /// on the command.
        /// </summary>
        ExecutionStatus ExecuteCommand(DeviceCommand command, params object[] paralist);

        ActionStatus GetActionStatus();

        /// <summary>
        /// Returns user levels from the Users enum, not User objects, and the flag controls whether
        /// service accounts are included.
        /// </summary>
        IList<Users> GetAvailableUsers(bool includeServiceAccounts);

        DateTime GetCacheDateTime();

        DeviceTypeKey GetCacheDeviceTypeKey();

        RegisterInfoSet GetCacheValue(string name);

        IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(RegisterGroup regGroup);

        IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(IList<string> regInfoSetCollection);

        ArchiveInfo GetMeterArchiveInfo(ArchiveType archiveType);

        Archive GetMeterTranslatedArchive(ArchiveType archive);

        PathSignal GetMeterPathSignal(int signalNumber);

        void CancelArchiveDownload();

        RegisterInfoSet GetSingleMeterValue(string name);

        /// <summary>
        /// Each entry is an object array for one register; the result is a single bool for the
        /// whole list.
        /// </summary>
        bool WriteValueList(IList<object[]> registerNewValueList);

        bool ValidateValue(string regIdent, object value);

        string TranslateFromCacheToGuiUnit(UnitConversionType unitConversionType, string guiUnit);

        object TranslateFromCacheToGuiValue(ValueConversionType valueConversionType, object value);

        /// <summary>
        /// The conversion type picks the rule, and the direction, cache to GUI or GUI to cache, is
        /// fixed by which method is called.
        /// </summary>
        object TranslateFromGuiToCacheValue(ValueConversionType valueConversionType, object value);
    }
}
