using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Norvatec.FlowGate500.Domain.Math;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Driver.Service;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;

namespace Norvatec.FlowGate500.Domain.MeterAccess
{
    /// <summary>
    /// Drives the meter through a cycle of actions: connect, synchronize registers, prepare the
    /// continuous read table, then read continuously, with commands inserted as ExecuteCommand
    /// steps. The RevolvingActionProcessor calls back into the *Action methods, and each method
    /// returns the next action to run.
    /// </summary>
    public class MeterAdapter : IActionProcessorAdapter, Norvatec.FlowGate500.Domain.MeterAccess.Contracts.IMeterAdapter, IDisposable
    {
        private readonly RevolvingActionProcessor actionProcessor;
        private int continuousReadIndex;
        private IList<object[]> continuousReadList;
        private readonly ICommunicationDriver commDriver;
        private readonly IReadonlyDeviceDriverRepository driverRepository;
        private IDeviceDriver deviceDriver;
        private DeviceCommand execCommand;
        private object[] execParameters;
        private ExecutionStatus execStatus = new ExecutionStatus();

        public MeterAdapter() 
        {
            this.actionProcessor = new RevolvingActionProcessor(this);
        }

        /// <summary>
        /// Gets a value indicating whether the internal device driver is stopped.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the device driver is stopped; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeviceDriverStopped
        {
            get { return this.deviceDriver.StoppAllProcesses; }
        }

        /// <summary>
        /// Gets the status bitmask of the current connection attempt to the meter.
        /// </summary>
        /// <value>The connection result.</value>
        public Contracts.MeterConnectionResult MeterConnectionResult { get; set; }

        /// <summary>
        /// Setting an action resets the device driver's step counters first, so GetActionStatus
        /// never reports progress left over from the previous action.
        /// </summary>
        private MeterAction Action
        {
            get { return this.actionProcessor.Action; }
              set
              {
                  this.deviceDriver.CurrentStep = 0;
                  this.deviceDriver.TotalSteps = 0;
                  this.actionProcessor.Action = value; }
        }

        public MeterAction CloseConnectionAction()
        {
            if (!this.commDriver.IsOpen)
            {
                return MeterAction.Idle;
            }

            this.deviceDriver.SetDeviceValue(this.commDriver, RegKey.CMD_USER_LOGOUT, "1");
            this.commDriver.ShutDown(null);

            if (this.commDriver.IsOpen)
            {
                this.commDriver.CloseConnection();
            }
            return MeterAction.Idle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeterAdapter"/> class.
        /// </summary>
        public MeterAdapter(IDeviceDriver deviceDriver, IReadonlyDeviceDriverRepository deviceDriverRepo, ICommunicationDriver commDriver, User connectingUser, string userPassword)
            :this()
        {
            this.deviceDriver = deviceDriver;
            this.driverRepository = deviceDriverRepo;
            
            this.commDriver = commDriver;
            this.ConnectingUser = connectingUser;
            this.UserPassword = userPassword;

            this.deviceDriver.OnWork += this.MeterAdapter_OnWork;
            this.commDriver.OnError += this.CommDriver_OnError;
        }

        public MeterAction ConnectAction()
        {
            object[] settings = this.commDriver.Settings ?? MeterManager.GetConnectionSettings(ConnectionType.ModbusSerial);

            if (this.TryConnectToDevice(settings, ConnectingUser, this.UserPassword))
            {
                return MeterAction.SynchronizeRegisters;
            }

            return MeterAction.Idle;
        }

        /// <summary>
        /// Reads the next packed register block of the continuous read table from the meter device.
        /// </summary>
        /// <returns>The next action.</returns>
        public MeterAction ContinuousReadAction()
        {
            if (this.continuousReadList != null)
            {
                if (this.continuousReadList.Count > 0)
                {
                    // The pause is shorter for small tables (under 5 blocks, 50 ms) than for
                    // larger ones (100 ms). The pause always happens before each block is read.
                    Thread.Sleep(this.continuousReadList.Count < 5 ? 50 : 100);

                    // Reads one packed block per call and wraps the index back to 0 after the last
                    // block. For example, with 3 blocks the reads go 0, 1, 2, 0 and so on.
                    object[] packedValues = this.continuousReadList[this.continuousReadIndex++];
                    if (this.continuousReadIndex >= this.continuousReadList.Count)
                    {
                        this.continuousReadIndex = 0;
                    }

                    this.deviceDriver.GetDevicePackedValues(this.commDriver, packedValues);
                }
            }
            else
            {
                // No table has been built yet, so this only yields briefly and the loop keeps
                // returning ContinuouslyRead until PrepareReadAction fills the list.
                Thread.Sleep(1);
            }

            return MeterAction.ContinuouslyRead;
        }

        /// <summary>
        /// Downloads the packed parameter list from the meter device.
        /// </summary>
        /// <returns>The next action.</returns>
        public MeterAction DownloadParametersAction()
        {
            IList<object[]> parameterList = this.deviceDriver.GetPackedParameterListToDownload();

            // A return value of 0 from DownloadRegisterCollection means success. Any other value,
            // or a null list, sends the cycle back to Idle.
            if (parameterList != null && this.deviceDriver.DownloadRegisterCollection(this.commDriver, parameterList) == 0)
            {
                return MeterAction.PrepareContinuousRead;
            }

            return MeterAction.Idle;
        }

        /// <summary>
        /// Executes the pending device command.
        /// </summary>
        /// <returns>The next action.</returns>
        public MeterAction ExecuteAction()
        {
            this.execStatus = this.deviceDriver.Execute(this.commDriver, this.execCommand, this.execParameters);
            return MeterAction.ContinuouslyRead;
        }

        /// <summary>
        /// Builds the table of registers to read continuously.
        /// </summary>
        /// <returns>The next action.</returns>
        public MeterAction PrepareReadAction()
        {
            // Rebuilding the table resets the index to 0, so an index from an older, longer table
            // can never point past the end of the new one.
            this.continuousReadList = this.deviceDriver.GetContinuousAndStandardReadTable();
            this.continuousReadIndex = 0;
            return MeterAction.ContinuouslyRead;
        }

        /// <summary>
        /// Downloads the registers which must be read on synchronization.
        /// </summary>
        /// <returns>The next action.</returns>
        public MeterAction SynchronizeRegisterAction()
        {
            IList<object[]> syncList = this.deviceDriver.GetPackedReadOnSyncListToDownload();

            if (syncList != null && this.deviceDriver.DownloadRegisterCollection(this.commDriver, syncList) == 0)
            {
                return MeterAction.PrepareContinuousRead;
            }

            return MeterAction.Idle;
        }

        /// <summary>
        /// Opens the connection, checks the device and logs the user in.
        /// </summary>
        /// <param name="settings">Settings for the communication driver.</param>
        /// <param name="connectingUser">The connecting user.</param>
        /// <param name="userPassword">The user password.</param>
        /// <returns><c>true</c> if the connection is open; otherwise, <c>false</c>.</returns>
        private bool TryConnectToDevice(object[] settings, User connectingUser, string userPassword)
        {
            // Result flags are ORed together during this attempt and are only reset to None when
            // the connection ends up open.
            this.MeterConnectionResult = Contracts.MeterConnectionResult.Idle;

            // If the connection is already open, no device check or login is repeated.
            if (this.commDriver.IsOpen)
            {
                return true;
            }

            // The value "10000" means the register map already loaded is used. Any other version
            // read from the device requires loading a matching RegisterMap_V<version>.xml file.
            string interfaceVersion = "10000";
            this.commDriver.Settings = settings;

            if (this.commDriver.OpenConnection())
            {
                bool success = true;
                RegisterInfoSet regResult = this.deviceDriver.GetDeviceValue(this.commDriver, RegKey.REG_DEVICE_ID);

                if (regResult == null || regResult.TransitionError != TransitionError.None)
                {
                    this.MeterConnectionResult |= Contracts.MeterConnectionResult.DeviceNotFound;
                    success = false;
                }
                else
                {
                    int deviceId = Convert.ToInt32(regResult.ActualValue);
                    // Only a device reporting ID 257 is accepted. Any other ID is flagged
                    // WrongDevice.
                    if (deviceId != 257)
                    {
                        this.MeterConnectionResult |= Contracts.MeterConnectionResult.WrongDevice;
                        success = false;
                    }
                }

                // Each check runs only if all earlier checks passed, so at most one failure flag
                // is set after a successful open.
                if (success)
                {
                    regResult = this.deviceDriver.GetDeviceValue(this.commDriver, "REG_INTERFACE_VERSION");
                    if (regResult == null || regResult.TransitionError != TransitionError.None)
                    {
                        this.MeterConnectionResult |= Contracts.MeterConnectionResult.InterfaceVersionError;
                        success = false;
                    }
                    else
                    {
                        interfaceVersion = Convert.ToString(regResult.ActualValue);
                    }
                }

                if (success)
                {
                    regResult = this.deviceDriver.GetDeviceValue(this.commDriver, RegKey.REG_SYS_STATUS);
                    if (regResult == null || regResult.TransitionError != TransitionError.None)
                    {
                        this.MeterConnectionResult |= Contracts.MeterConnectionResult.SystemStatusError;
                        success = false;
                    }
                }

                if (success)
                {
                    regResult = this.deviceDriver.SetDeviceValue(this.commDriver, RegKey.REG_SET_USER_ID, connectingUser.ID.ToString());
                    if (regResult == null || regResult.TransitionError != TransitionError.None)
                    {
                        this.MeterConnectionResult |= Contracts.MeterConnectionResult.WrongUser;
                        success = false;
                    }
                }

                if (success)
                {
                    // An empty or null password is sent as "0". It is validated against the
                    // password register type before it is written.
                    string password = "0";
                    if (!string.IsNullOrEmpty(userPassword))
                    {
                        password = userPassword;
                    }

                    if (this.ValidateValue(RegKey.REG_SET_USER_PWD, password))
                    {
                        regResult = this.deviceDriver.SetDeviceValue(this.commDriver, RegKey.REG_SET_USER_PWD, password);
                        if (regResult == null || regResult.TransitionError != TransitionError.None)
                        {
                            this.MeterConnectionResult |= Contracts.MeterConnectionResult.ChangePasswordError;
                            success = false;
                        }
                    }
                    else
                    {
                        this.MeterConnectionResult |= Contracts.MeterConnectionResult.ChangePasswordError;
                        success = false;
                    }
                }

                // On any failure the connection is closed and OnMeterNotFound is raised, whichever
                // check failed.
                if (!success)
                {
                    if (this.commDriver.IsOpen)
                    {
                        this.commDriver.CloseConnection();
                    }

                    if (this.OnMeterNotFound != null)
                    {
                        this.OnMeterNotFound(this, new EventArgs());
                    }

                    return false;
                }

                // A failure to load the register map closes the connection but does not raise
                // OnMeterNotFound.
                if (interfaceVersion != "10000" && !this.deviceDriver.LoadDrvFile("RegisterMap_V" + interfaceVersion + ".xml"))
                {
                    this.MeterConnectionResult |= Contracts.MeterConnectionResult.RegisterMapNotFound;
                    if (this.commDriver.IsOpen)
                    {
                        this.commDriver.CloseConnection();
                    }

                    return false;
                }
            }
            else
            {
                this.MeterConnectionResult |= Contracts.MeterConnectionResult.ConnectionFailed;
            }

            if (this.commDriver.IsOpen)
            {
                this.MeterConnectionResult = Contracts.MeterConnectionResult.None;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Occurs when the underlying device driver gets some work done.
        /// </summary>
        public event EventHandler<OnDriverEventArgs> OnChanged;

        /// <summary>
        /// Raised when the error limit of the communication driver is reached.
        /// </summary>
        public event EventHandler<OnDriverEventArgs> OnCommErrorLimit;

        /// <summary>
        /// Raised when the underlying device driver has problems with meter detection.
        /// </summary>
        public event EventHandler OnMeterNotFound;

        /// <summary>
        /// Gets the current connecting user.
        /// </summary>
        /// <value>The connecting user.</value>
        public User ConnectingUser { get; set; }

        /// <summary>
        /// Gets or sets the user password.
        /// </summary>
        /// <value>The user password.</value>
        public string UserPassword { get; set; }

        /// <summary>
        /// Checks that none of the cached registers of the passed collection has a transition error.
        /// </summary>
        /// <param name="registerIdentCollection">The register identifier collection.</param>
        /// <returns></returns>
        public bool CheckRegisterCollectionOfTransitionError(IList<string> registerIdentCollection)
        {
            // Registers with no cache entry are ignored. An empty collection, or one with only
            // unknown identifiers, gives true.
            bool result = registerIdentCollection.Select(regIdent => this.deviceDriver.GetCacheValue(regIdent)).Where(regInfoSet => regInfoSet != null).All(regInfoSet => regInfoSet.TransitionError == TransitionError.None);
            return result;
        }

        /// <summary>
        /// Gets the transition errors of register collection.
        /// </summary>
        /// <param name="registerIdentCollection">The register ident collection.</param>
        /// <returns>The list of registers with transition errors.</returns>
        public List<string> GetTransitionErrorsOfRegisterCollection(IList<string> registerIdentCollection)
        {
            // Unknown identifiers are skipped rather than reported as errors.
            return registerIdentCollection.Select(regIdent => this.deviceDriver.GetCacheValue(regIdent)).Where(regInfoSet => regInfoSet != null && regInfoSet.TransitionError != TransitionError.None).Select(x => x.Identifier).ToList();
        }

        /// <summary>
        /// Clears all available initial reads.
        /// </summary>
        public void ClearStandardReadRegisterCollection(bool createNewContinuousRead = false)
        {
            // The createNewContinuousRead parameter is not used here; the read table is always
            // rebuilt.
            this.deviceDriver.ClearAllStandardReadFlags();
            this.Action = MeterAction.PrepareContinuousRead;
        }

        /// <summary>
        /// Clears all available temporary reads.
        /// </summary>
        public void ClearTemporaryReadRegisterCollection(bool createNewContinuousRead = false)
        {
            this.deviceDriver.ClearAllTemporaryReadFlags();

            // The temporary flags are always cleared, but the read table is rebuilt only on
            // request.
            if (createNewContinuousRead)
            {
                this.Action = MeterAction.PrepareContinuousRead;
            }
        }

        /// <summary>
        /// Manages the connection to the meter device.
        /// </summary>
        public Contracts.MeterConnectionResult Connect()
        {
            // Clears the stop flag so that driver processes can run again after an earlier
            // Disconnect.
            this.deviceDriver.StoppAllProcesses = false;
            this.Action = MeterAction.Connect;
            return this.MeterConnectionResult;
        }

        /// <summary>
        /// Manages the connection to the meter device.
        /// </summary>
        /// <param name="settings">Settings for the internal communication driver.</param>
        /// <returns>Connection state</returns>
        public Contracts.MeterConnectionResult Connect(object[] settings)
        {
            this.deviceDriver.StoppAllProcesses = false;
            // The stop flag is cleared even when the settings are missing.
            if (settings == null)
            {
                return Contracts.MeterConnectionResult.MissingSettings;
            }

            // These settings are overwritten in TryConnectToDevice by the commDriver.Settings
            // passed to it, which are the same object.
            this.commDriver.Settings = settings;

            return this.Connect();
        }

        /// <summary>
        /// Creates a new register fifo.
        /// </summary>
        /// <param name="ident">The ident.</param>
        /// <param name="maxTimeWindow">The max time window.</param>
        /// <returns>The new fifo</returns>
        public FifoData CreateRegisterFifo(string ident, TimeSpan maxTimeWindow)
        {
            // Returns null if the identifier has no cache entry, because GetRegisterFifo returns
            // null for unknown registers.
            this.deviceDriver.CreateRegisterFifo(ident, maxTimeWindow);
            return this.GetRegisterFifo(ident);
        }

        /// <summary>
        /// Creates a new register fifo.
        /// </summary>
        /// <param name="ident">The ident.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <returns>The new fifo</returns>
        public FifoData CreateRegisterFifo(string ident, int maxRecords)
        {
            this.deviceDriver.CreateRegisterFifo(ident, maxRecords);
            return this.GetRegisterFifo(ident);
        }

        /// <summary>
        /// Manages the disconnection from the meter device.
        /// </summary>
        public bool Disconnect()
        {
            this.deviceDriver.StoppAllProcesses = true;
            this.Action = MeterAction.CloseConnection;
            this.MeterConnectionResult = Contracts.MeterConnectionResult.Idle;

            // The result depends on how the action processor handles the assignment. The return is
            // true only if the processor has already run CloseConnectionAction, which returns
            // Idle, by the time the setter returns.
            return this.Action == MeterAction.Idle;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disconnect runs before the processor and driver are disposed, so the logout can
            // still use both of them.
            this.Disconnect();
            this.actionProcessor.Dispose();
            this.deviceDriver.OnWork -= this.MeterAdapter_OnWork;
            this.deviceDriver.Dispose();
        }

        /// <summary>
        /// Disposes a register fifo.
        /// </summary>
        /// <param name="ident">The ident.</param>
        public void DisposeRegisterFifo(string ident)
        {
            this.deviceDriver.DisposeRegisterFifo(ident);
        }

        /// <summary>
        /// Sends a command to download the passed register list from the meter device.
        /// </summary>
        /// <param name="registerSelection"> </param>
        /// <returns></returns>
        public ExecutionStatus DownloadRegisters(IList<string> registerSelection)
        {
            this.execCommand = DeviceCommand.AppDownloadSelectedRegisterCollection;
            this.execParameters = new object[] { registerSelection };

            this.Action = MeterAction.ExecuteCommand;
           
            // Reading Action back does not affect the result. The returned execStatus is whatever
            // ExecuteAction last stored, which may come from an earlier command if this one has
            // not run yet.
            var result = this.Action;
            return this.execStatus;
        }

        /// <summary>
        /// Sends a command to download the passed register collection from the meter device.
        /// </summary>
        /// <param name="registerCollection"></param>
        /// <returns></returns>
        public ExecutionStatus DownloadRegisters(RegisterGroup registerCollection)
        {
            this.execCommand = DeviceCommand.AppDownloadFixRegisterCollection;
            this.execParameters = new object[] { registerCollection };

            this.Action = MeterAction.ExecuteCommand;
            var result = this.Action;
            return this.execStatus;
        }

        /// <summary>
        /// Execute a global command from the DeviceCommand enumeration.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="paralist">A list of command related parameters.</param>
        /// <returns>
        /// PENDING: the command is executed by the action processor at time of the next possible execution slot.
        /// COMPLETED: the command has been executed. If the command execution has been failed, the execution status will provide the reason.
        /// </returns>
        public ExecutionStatus ExecuteCommand(DeviceCommand command, params object[] paralist)
        {
            this.execCommand = command;
            this.execParameters = paralist;

            this.Action = MeterAction.ExecuteCommand;
            
            var result = this.Action;

            return this.execStatus;
        }

        /// <summary>
        /// Gets the information about the current action proceed.
        /// </summary>
        /// <returns></returns>
        public ActionStatus GetActionStatus()
        {
            ActionStatus result = new ActionStatus
            {
                CurrentAction = this.Action.ToString(),
                CurrentStep = this.deviceDriver.CurrentStep,
                TotalSteps = this.deviceDriver.TotalSteps
            };

            return result;
        }

        /// <summary>
        /// Gets the names of the available users.
        /// </summary>
        /// <param name="includeServiceAccounts"> </param>
        /// <returns>Collection of user names.</returns>
        public IList<Users> GetAvailableUsers(bool includeServiceAccounts)
        {
            // regUser must be cached, otherwise ActualValue throws. Bits 0 to 3 enable METROLOGIE,
            // OEM, WIRELESS and USB. FERRARIS, USER and ADMIN are always listed. For example, a
            // value of 5 (bits 0 and 2) adds METROLOGIE and WIRELESS.
            var regUser = GetCacheValue(RegKey.REG_ENABLE_USER);
            var result = new List<Users>
                             {
                                 Users.FERRARIS, 
                                 Users.USER
                             };
            if (BitHelper.IsBitSet(regUser.ActualValue, 0))
            {
                result.Add(Users.METROLOGIE);
            }

            if (BitHelper.IsBitSet(regUser.ActualValue, 1))
            {
                result.Add(Users.OEM);
            }

            result.Add(Users.ADMIN);

            if (BitHelper.IsBitSet(regUser.ActualValue, 2))
            {
                result.Add(Users.WIRELESS);
            }

            if (BitHelper.IsBitSet(regUser.ActualValue, 3))
            {
                result.Add(Users.USB);
            }

            // Service accounts are appended last, so they come after the device-enabled users.
            if (includeServiceAccounts)
            {
                result.Add(Users.NXT_TMS);
                result.Add(Users.SERVICE);
            }

            return result;
        }

        /// <summary>
        /// Gets the meter date and time from cache.
        /// </summary>
        /// <returns></returns>
        public DateTime GetCacheDateTime()
        {
            var regDate = this.GetCacheValue(RegKey.REG_RTC_DATE);
            var regTime = this.GetCacheValue(RegKey.REG_RTC_TIME);
            
            object[] value = new object[] { regDate.ActualValue, regTime.ActualValue };

            // The date is given as ddMMyyyy and the time as HHmmss. Both must be cached; a bad
            // value throws FormatException in the conversion.
            return (DateTime)this.TranslateFromCacheToGuiValue(ValueConversionType.Fl500DataTime, value);
        }

        /// <summary>
        /// Gets the device type key.
        /// </summary>
        /// <returns></returns>
        public DeviceTypeKey GetCacheDeviceTypeKey()
        {
            return this.deviceDriver.GetCacheDeviceTypeKey();
        }

        /// <summary>
        /// Gets the path signal.
        /// </summary>
        /// <returns>The path signaldata.</returns>
        public PathSignal GetCachePathSignal()
        {
            return new PathSignal(this.deviceDriver);
        }

        /// <summary>
        /// Gets the cache value.
        /// </summary>
        /// <param name="name">The identifier of the register.</param>
        /// <returns>The cache value of the register.</returns>
        public RegisterInfoSet GetCacheValue(string name)
        {
            return this.deviceDriver.GetCacheValue(name);
        }

        /// <summary>
        /// Gets the cached register info collection.
        /// </summary>
        /// <param name="regGroup">The register group.</param>
        /// <returns></returns>
        public IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(RegisterGroup regGroup)
        {
            return this.deviceDriver.GetCachedRegisterInfoSetCollection(regGroup);
        }

        /// <summary>
        /// Gets the cached register info collection.
        /// </summary>
        /// <param name="regInfoSetCollection">The register info collection.</param>
        /// <returns></returns>
        public IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(IList<string> regInfoSetCollection)
        {
            return this.deviceDriver.GetCachedRegisterInfoSetCollection(regInfoSetCollection);
        }

        /// <summary>
        /// Retrieves the requested archive from the Flowgate.
        /// </summary>
        /// <param name="archiveType">Type of the archive.</param>
        /// <returns>The resulting archive after retrieval.</returns>
        public Archive GetMeterArchive(ArchiveType archiveType)
        {
            this.execCommand = DeviceCommand.AppDownloadArchiv;
            // The archive type is passed together with the literal 10 as the command parameters,
            // the same pair used by the other archive commands.
            this.execParameters = new object[] { archiveType, 10 };

            this.Action = MeterAction.ExecuteCommand;
            // The cast assumes ExecuteAction has already run DownloadArchive and stored an object
            // array whose first element is the archive. Here ReturnedData is not null-checked,
            // unlike GetMeterArchiveInfo.
            return (Archive)this.execStatus.ReturnedData[0];
        }

        /// <summary>
        /// Retrieves the requested archive info from the Flowgate.
        /// </summary>
        /// <param name="archiveType">Type of the archive.</param>
        /// <returns>The resulting archive info object after retrieval.</returns>
        public ArchiveInfo GetMeterArchiveInfo(ArchiveType archiveType)
        {
            this.execCommand = DeviceCommand.AppGetArchivInfo;
            this.execParameters = new object[] { archiveType, 10 };

            this.Action = MeterAction.ExecuteCommand;
            // Returns null when the command produced no data, for example when it has not run yet.
            if (this.execStatus.ReturnedData != null)
            {
                return (ArchiveInfo)this.execStatus.ReturnedData[0];
            }

            return null;
        }

        /// <summary>
        /// Retrieves path signals from the Flowgate.
        /// </summary>
        /// <param name="signalNumber">The signal number.</param>
        /// <returns>The path signal received from the device.</returns>
        public PathSignal GetMeterPathSignal(int signalNumber)
        {
            this.execCommand = DeviceCommand.AppReadUltraSonicSignal;
            // The signal number is sent as a string.
            this.execParameters = new object[] { Convert.ToString(signalNumber) };

            this.Action = MeterAction.ExecuteCommand;
            return (PathSignal)this.execStatus.ReturnedData[0];
        }

        /// <summary>
        /// Retrieves the requested archive from the Flowgate and translates all raw values to its measure units.
        /// </summary>
        /// <param name="archive">The archive.</param>
        /// <returns>
        /// The resulting archive after retrieval.
        /// </returns>
        public Archive GetMeterTranslatedArchive(ArchiveType archive)
        {
            this.execCommand = DeviceCommand.AppDownloadTranslatedArchiv;
            this.execParameters = new object[] { archive, 10 };

            this.Action = MeterAction.ExecuteCommand;

            if (this.execStatus.ReturnedData != null)
            {
                return (Archive)this.execStatus.ReturnedData[0];
            }

            return null;
        }

        /// <summary>
        /// Gets the register data fifo.
        /// </summary>
        /// <param name="ident">The register identifier.</param>
        /// <returns></returns>
        public FifoData GetRegisterFifo(string ident)
        {
            RegisterInfoSet regInfoSet = this.deviceDriver.GetCacheValue(ident);

            if (regInfoSet == null)
            {
                return null;
            }

            return regInfoSet.ValueFifo;
        }

        /// <summary>
        /// Gets the cache value of a register. If the register value is not up to date the meter device is polled for the new value.
        /// </summary>
        /// <param name="name">The registers identifier.</param>
        /// <returns>The metered item.</returns>
        public RegisterInfoSet GetSingleMeterValue(string name)
        {
            this.execCommand = DeviceCommand.AppReadSingleRegister;
            this.execParameters = new object[] { name };

            this.Action = MeterAction.ExecuteCommand;

            // Returns the cached entry, which is only up to date if the download command has
            // finished.
            var result = this.deviceDriver.GetCacheValue(name);

            return result;
        }

        /// <summary>
        /// Gets the identifiers of the standard read registers.
        /// </summary>
        /// <returns>Collection of identifiers of the standard read registers.</returns>
        public IList<string> GetStandardReadRegisterIdentCollection()
        {
            // Returns null rather than an empty list when there are no standard read registers. A
            // null collection from the driver would throw in the foreach.
            IList<string> result = null;
            var regInfoSetCollection = this.deviceDriver.GetCachedRegisterInfoSetCollection(RegisterGroup.StandardReadTable);

            foreach (RegisterInfoSet regInfoSet in regInfoSetCollection)
            {
                if (result == null)
                {
                    result = new List<string>();
                }

                result.Add(regInfoSet.Identifier);
            }

            return result;
        }

        /// <summary>
        /// Gets the identifiers of the temporary read registers
        /// </summary>
        /// <returns>Collection of the identifiers of the temporary register.</returns>
        public IList<string> GetTemporaryReadRegisterIdentCollection()
        {
            // Returns null both for a null collection and for an empty one.
            IList<string> result = null;
            var regInfoSetCollection = this.deviceDriver.GetCachedRegisterInfoSetCollection(RegisterGroup.TemporaryReadTable);

            if (regInfoSetCollection == null)
            {
                return null;
            }

            foreach (RegisterInfoSet regInfoSet in regInfoSetCollection)
            {
                if (result == null)
                {
                    result = new List<string>();
                }

                result.Add(regInfoSet.Identifier);
            }

            return result;
        }

        /// <summary>
        /// Handles the OnWork event of the underlying device driver.
        /// </summary>
        /// <param name="sender">The source of the event message</param>
        /// <param name="e">The event arguments.</param>
        public void MeterAdapter_OnWork(object sender, OnDriverEventArgs e)
        {
            if (this.OnChanged != null)
            {
                this.OnChanged(this, e);
            }
        }

        /// <summary>
        /// Logins new user into device.
        /// </summary>
        /// <param name="connectingUser">The new user.</param>
        /// <param name="userPassword">The user password.</param>
        public Contracts.MeterConnectionResult ReAuthenticate(User connectingUser, string userPassword)
        {
            // The password is checked before anything is written, so an invalid password never
            // changes the user ID on the device.
            if (string.IsNullOrEmpty(userPassword) || !this.ValidateValue(RegKey.REG_SET_USER_PWD, userPassword))
            {
                return Contracts.MeterConnectionResult.ChangePasswordError;
            }

            // The user ID is written before the password, the same order used in
            // TryConnectToDevice. A failure at the ID step is reported as WrongUser.
            var regResult = this.SetSingleMeterValue(RegKey.REG_SET_USER_ID, connectingUser.ID.ToString());
            if (regResult != null && regResult.TransitionError == TransitionError.None) 
            {
                regResult = this.SetSingleMeterValue(RegKey.REG_SET_USER_PWD, userPassword);
                if (regResult != null && regResult.TransitionError == TransitionError.None)
                {
                    return Contracts.MeterConnectionResult.None;    
                }
                return Contracts.MeterConnectionResult.ChangePasswordError;
            }

            return Contracts.MeterConnectionResult.WrongUser;
        }

        /// <summary>
        /// Writes the cache value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="changedTime">The changed time which must be used if the value was read from the device.</param>
        public RegisterInfoSet SetCacheValue(string name, object value, DateTime changedTime)
        {
            return this.deviceDriver.SetCacheValue(name, value, changedTime);
        }

        /// <summary>
        /// Sets a single meter value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public RegisterInfoSet SetSingleMeterValue(string name, object value)
        {
            this.execCommand = DeviceCommand.AppWriteSingleRegister;
            this.execParameters = new object[] { name, value };

            this.Action = MeterAction.ExecuteCommand;

            // Returns the cached entry after the upload request. The caller checks TransitionError
            // to detect failure.
            var result = this.deviceDriver.GetCacheValue(name);
            
            return result;
        }

        /// <summary>
        /// Sets the identifiers of the standard read registers.
        /// </summary>
        /// <param name="registerIdentCollection">The register ident collection.</param>
        public void SetStandardReadRegisterCollection(IList<string> registerIdentCollection)
        {
            // A null collection clears every standard read flag rather than leaving them
            // unchanged. In both cases the read table is rebuilt.
            if (registerIdentCollection != null)
            {
                this.deviceDriver.AddStandardReadRegisterCollection(registerIdentCollection);
            }
            else
            {
                this.deviceDriver.ClearAllStandardReadFlags();
            }

            this.Action = MeterAction.PrepareContinuousRead;
        }

        /// <summary>
        /// Sets the identifiers of the temporary register.
        /// </summary>
        /// <param name="registerIdentCollection">The register ident collection.</param>
        public void SetTemporaryReadRegisterCollection(IList<string> registerIdentCollection)
        {
            if (registerIdentCollection != null)
            {
                this.deviceDriver.AddTemporaryReadRegisterCollection(registerIdentCollection);
            }
            else
            {
                this.deviceDriver.ClearAllTemporaryReadFlags();
            }

            this.Action = MeterAction.PrepareContinuousRead;
        }

        /// <summary>
        /// Troughs the bit resource file oriented string.
        /// </summary>
        /// <param name="unitConversionType">The value transition type.</param>
        /// <param name="guiUnit">The bit resource file oriented string</param>
        /// <returns></returns>
        public string TranslateFromCacheToGuiUnit(UnitConversionType unitConversionType, string guiUnit)
        {
            // Counter types take their unit from the driver and ignore the unit passed in. Every
            // unit is localized.
            if (unitConversionType != UnitConversionType.None)
            {
                switch (unitConversionType)
                {
                    case UnitConversionType.Fl500CounterVm:
                    case UnitConversionType.Fl500CounterVb:
                        guiUnit = this.deviceDriver.GetCounterUnit();
                        break;
                }
            }

            return this.deviceDriver.LocalizeUnit(guiUnit);
        }

        /// <summary>
        /// Converts the specified value beween GUI and device.
        /// </summary>
        /// <param name="valueConversionType">The value transition type.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public object TranslateFromCacheToGuiValue(ValueConversionType valueConversionType, object value)
        {
            object result = value;
            DateTime tmpDate;
            
            if (valueConversionType != ValueConversionType.None)
            {
                switch (valueConversionType)
                {
                    case ValueConversionType.Fl500Time:

                        try
                        {
                            // The value is zero-padded to 6 digits, so 93005 becomes "093005",
                            // which is 09:30:05. Values that cannot be parsed become
                            // DateTime.MinValue.
                            tmpDate = DateTime.ParseExact(string.Format(@"{0:D06}", value), "HHmmss", null);
                        }
                        catch
                        {
                            tmpDate = DateTime.MinValue;
                        }

                        result = tmpDate;

                        break;

                    case ValueConversionType.Fl500TimeHHMM:

                        try
                        {
                            // The value is padded to 4 digits, so 930 becomes "0930", which is
                            // 09:30.
                            tmpDate = DateTime.ParseExact(string.Format(@"{0:D04}", value), "HHmm", null);
                        }
                        catch
                        {
                            tmpDate = DateTime.MinValue;
                        }

                        result = tmpDate;
                        break;

                    case ValueConversionType.Fl500Date:
                        // Accepts only 7 or 8 characters, because a day below 10 loses its leading
                        // zero. For example, 1012024 is padded to "01012024", which is 1 January
                        // 2024.
                        if (value != null && !string.IsNullOrEmpty(value.ToString()) && value.ToString().Length >= "ddMMyyyy".Length - 1 && value.ToString().Length <= "ddMMyyyy".Length)
                        {
                            try
                            {
                                tmpDate = DateTime.ParseExact(string.Format(@"{0:D08}", value), "ddMMyyyy", null);
                            }
                            catch
                            {
                                tmpDate = DateTime.MinValue;
                            }
                        }
                        else
                        {
                            tmpDate = DateTime.MinValue;
                        }

                        result = tmpDate;

                        break;

                    case ValueConversionType.Fl500DataTime:
                        // The value must be an object array of date and time. Unlike the
                        // single-part cases, a bad part throws here instead of returning MinValue.
                        var dtArr = (object[]) value;

                        var tmpDateOfDay = DateTime.ParseExact(string.Format(@"{0:D08}", dtArr[0]), "ddMMyyyy", null);
                        var tmpTimeOfDay = DateTime.ParseExact(string.Format(@"{0:D06}", dtArr[1]), "HHmmss", null);
                        result = new DateTime(tmpDateOfDay.Year, tmpDateOfDay.Month, tmpDateOfDay.Day, tmpTimeOfDay.Hour, tmpTimeOfDay.Minute, tmpTimeOfDay.Second);

                        break;

                    case ValueConversionType.Fl500Timestamp:
                        // The value is seconds since 1970-01-01. For example, 86400 gives
                        // 1970-01-02. A value of 0 means no timestamp and returns null.
                        if (Convert.ToInt32(value) != 0)
                        {
                            var dtRef = new DateTime(1970, 01, 01, 0, 0, 0);
                            dtRef = dtRef.AddSeconds(Convert.ToInt32(value));
                            result = dtRef;
                        }
                        else
                        {
                            result = null;
                        }

                        break;
                    case ValueConversionType.Fl500CounterVm:
                    case ValueConversionType.Fl500CounterVb:
                        result = this.FormatCounterValue(valueConversionType, value);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the specified value beween GUI and device.
        /// </summary>
        /// <param name="valueConversionType">The value transition type.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public object TranslateFromGuiToCacheValue(ValueConversionType valueConversionType, object value)
        {
            object result = value;

            if (valueConversionType != ValueConversionType.None)
            {
                switch (valueConversionType)
                {
                    case ValueConversionType.Fl500Time:
                        try
                        {
                            var tmpDateTime = DateTime.Parse(Convert.ToString(value));

                            // Packs the time as HHmmss. For example, 09:30:05 becomes 93005, the
                            // reverse of the FL500Time read path. Unparsable input is passed on
                            // unchanged.
                            var ux = (uint) ((tmpDateTime.Hour * 10000) + (tmpDateTime.Minute * 100) + (tmpDateTime.Second));
                            result = ux;
                        }
                        catch
                        {
                            result = value;
                        }

                        break;

                    case ValueConversionType.Fl500TimeHHMM:
                        try
                        {
                            var tmpDateTime = DateTime.Parse(Convert.ToString(value));

                            // Packs the time as HHmm. For example, 09:30 becomes 930.
                            var ux = (uint) ((tmpDateTime.Hour * 100) + (tmpDateTime.Minute));
                            result = ux;
                        }
                        catch
                        {
                            result = value;
                        }

                        break;

                    case ValueConversionType.Fl500Date:
                        try
                        {
                            var tmpDateTime = DateTime.Parse(Convert.ToString(value));

                            // Packs the date as ddMMyyyy. For example, 1 January 2024 becomes
                            // 1012024, which fits the 7-character case on the read side.
                            var ux = (uint) ((tmpDateTime.Day * 1000000) + (tmpDateTime.Month * 10000) + tmpDateTime.Year);
                            result = ux;
                        }
                        catch
                        {
                            result = value;
                        }

                        break;

                    case ValueConversionType.Fl500CounterVm:
                    case ValueConversionType.Fl500CounterVb:
                        result = this.ReformatCounterValue(valueConversionType, value);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Validates the value.
        /// </summary>
        /// <param name="regIdent">The register identifier.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public bool ValidateValue(string regIdent, object value)
        {
            var valid = true;
            object validValue = null;
            RegisterInfoSet regInfoSet = this.GetCacheValue(regIdent);

            try
            {
                // A register that is not cached, or has no data type, leaves validValue null, so
                // the result is false.
                if (regInfoSet != null && regInfoSet.DataType != null)
                {
                    var tmp = value.ToString();
                    var typeCode = Type.GetTypeCode(regInfoSet.DataType);

                    // For special FL500 types, only TypeString16 is accepted. Any other special
                    // type leaves validValue null and is rejected.
                    if (regInfoSet.SpecialDatatypeFl500 != string.Empty)
                    {
                        if (regInfoSet.SpecialDatatypeFl500 == "TypeString16")
                        {
                            validValue = Convert.ToString(value);
                        }
                    }
                    else
                    {
                        switch (typeCode)
                        {
                            case TypeCode.Char:
                                validValue = Convert.ToChar(value);
                                break;
                            case TypeCode.Byte:
                                validValue = Convert.ToByte(value);
                                break;
                            case TypeCode.UInt16:
                                {
                                    ushort tmpUInt16;
                                    // The TryParse check comes before the Convert call so that
                                    // out-of-range text is rejected without an exception. For
                                    // example, "70000" fails for UInt16.
                                    if (ushort.TryParse(tmp, out tmpUInt16))
                                    {
                                        validValue = Convert.ToUInt16(value);
                                    }
                                }

                                break;
                            case TypeCode.UInt32:
                                {
                                    uint tmpUInt32;
                                    if (uint.TryParse(tmp, out tmpUInt32))
                                    {
                                        validValue = Convert.ToUInt32(value);
                                    }
                                }

                                break;
                            case TypeCode.Int16:
                                {
                                    short tmpInt32;
                                    if (short.TryParse(tmp, out tmpInt32))
                                    {
                                        validValue = Convert.ToInt16(value);
                                    }
                                }

                                break;
                            case TypeCode.Int32:
                                {
                                    int tmpInt32;
                                    if (int.TryParse(tmp, out tmpInt32))
                                    {
                                        validValue = Convert.ToInt32(value);
                                    }
                                }

                                break;
                            case TypeCode.Int64:
                                {
                                    long tmpInt64;
                                    if (long.TryParse(tmp, out tmpInt64))
                                    {
                                        validValue = Convert.ToInt64(value);
                                    }
                                }

                                break;
                            case TypeCode.Single:
                                {
                                    float tmpSingle;
                                    if (float.TryParse(tmp, out tmpSingle))
                                    {
                                        validValue = Convert.ToSingle(value);
                                    }
                                }

                                break;
                            case TypeCode.Double:
                                {
                                    double tmpDouble;
                                    if (double.TryParse(tmp, out tmpDouble))
                                    {
                                        validValue = Convert.ToDouble(value);
                                    }
                                }

                                break;
                            default:
                                valid = false;
                                break;
                        }
                    }
                }
            }
            catch
            {
                valid = false;
            }

            if (validValue == null)
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Sends a command to download the passed register collection to the meter device.
        /// </summary>
        /// <param name="registerNewValueList">The register new value list.</param>
        /// <returns></returns>
        public bool WriteValueList(IList<object[]> registerNewValueList)
        {
            this.execCommand = DeviceCommand.AppWriteValueList;
            this.execParameters = new object[] { registerNewValueList };

            this.Action = MeterAction.ExecuteCommand;
            
            // Reports success only if the upload command has finished and the processor has moved
            // on to ContinuouslyRead, the action ExecuteAction returns.
            return this.Action == MeterAction.ContinuouslyRead;
        }

        public void CancelArchiveDownload()
        {
            this.deviceDriver.StopArchiveDownload();
        }

        /// <summary>
        /// Handles the OnError event of the CommDriver control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Norvatec.FlowGate500.Driver.Contracts.OnDriverEventArgs"/> instance containing the event data.</param>
        private void CommDriver_OnError(object sender, OnDriverEventArgs e)
        {
            if (this.OnCommErrorLimit != null)
            {
                this.OnCommErrorLimit(this, e);
            }
        }

        /// <summary>
        /// Formats the counter values depending on digit count and transition direction.
        /// </summary>
        /// <param name="valueConversionType">The value transition type.</param>
        /// <param name="value">The value.</param>
        /// <returns>Returns the formatted value.</returns>
        private object FormatCounterValue(ValueConversionType valueConversionType, object value)
        {
            return this.deviceDriver.FormatCounterValue(valueConversionType, value);
        }

        /// <summary>
        /// Reformats the counter values depending on digit count and transition direction.
        /// </summary>
        /// <param name="valueConversionType">The value transition type.</param>
        /// <param name="value">The value.</param>
        /// <returns>Returns the reformatted value.</returns>
        private object ReformatCounterValue(ValueConversionType valueConversionType, object value)
        {
            return this.deviceDriver.ReformatCounterValue(valueConversionType, value);
        }
    }
}
