/*
 * Wraps one meter object for data binding and passes most calls straight through to it. The
 * constructor hands the meter to the Meter setter, which builds the value collection, fills it
 * from the cache and subscribes to the meter's events. The meter's own events are re-raised as
 * this view model's events, with this view model as the sender, so views never subscribe to the
 * meter directly. Reads come from the meter's cache, DownloadRegisters refreshes that cache from
 * the device, and writes go out through WriteValues. The view model owns the meter and disposes it
 * in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ViewModel
{

    /// <summary>
    /// Meter ViewModel
    /// </summary>
    [Obsolete("MeterViewModel is deprecated. Please implement specific ViewModels and use the meter object directly")]
    public class MeterViewModel : ViewModelBase.ViewModelBase
    {

        #region Data Member

        /// <summary>
        /// Backing field for IsMaintenanceModeActive. It is set from the meter's mode after
        /// ExecuteChangeConfigMode and is not read back from the device anywhere else.
        /// </summary>
        private bool isMaintenanceModeActive;

        /// <summary>
        /// Contains meter application model
        /// </summary>
        private IMeter meter;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of the meter view model class
        /// </summary>
        /// <param name="meter">Meter Object</param>
        public MeterViewModel(IMeter meter)
        {
            // With a null meter nothing is assigned or subscribed and Meter stays null. Only IsEVC
            // and Dispose check for null; the other members use the meter directly.
            if (meter != null)
            {
                // Going through the setter instead of the field runs value creation, the cache
                // read and the event wiring before the subscriptions below.
                Meter = (meter);
                // This is a second PropertyChanged subscription beside the one made in the setter.
                // Each meter property change therefore raises both MeterPropertyChanged and this
                // view model's own prefixed PropertyChanged.
                Meter.PropertyChanged += MeterOnPropertyChanged;
                // Values is read only after the setter's CreateAllValues call, so the subscription
                // below is made on the collection as it stands after creation.
                ObservableKeyedValueCollection collection = Meter.Values;

                if (collection != null)
                {
                    collection.ItemPropertyChanged += ValuesOnItemPropertyChanged;
                }
            }
        }        

        #endregion

        #region Public Event

        /// <summary>
        /// Meter connection error event
        /// </summary>
        public event EventHandler MeterConnectionError;

        /// <summary>
        /// Forwards the meter's property changes as MeterPropertyChanged, with this view model as
        /// the sender in place of the meter.
        /// </summary>
        private void MeterOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnMeterPropertyChanged(sender, propertyChangedEventArgs);
        }

        /// <summary>
        /// Meter mode changed event
        /// </summary>
        public event EventHandler MeterModeChanged;

        /// <summary>
        /// Meter changed event
        /// </summary>
        public event EventHandler<OnDriverEventArgs> MeterOnChanged;

        /// <summary>
        /// Meter property changed event
        /// </summary>
        public event PropertyChangedEventHandler MeterPropertyChanged;
        /// <summary>
        /// Meter value property changed event
        /// </summary>
        public event PropertyChangedEventHandler MeterValuePropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the continuous read keys
        /// </summary>
        public IList<string> ContinuousReadKeys { get; set; }

        /// <summary>
        /// Always false, so the base class sees no pending edits. CommitChanges matches this by
        /// doing nothing, and values are written only through explicit WriteValues calls.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            get { return false; }
        }

        public override bool ContainsWritableValues
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether maintenance mode is active
        /// </summary>
        public bool IsMaintenanceModeActive
        {
            get
            {
                return this.isMaintenanceModeActive;
            }

            // Raises PropertyChanged and MeterModeChanged on every set, even when the value does
            // not change.
            set
            {

                this.isMaintenanceModeActive = value;
                this.OnPropertyChanged("IsMaintenanceModeActive");
                OnMeterModeChanged();
            }
        }

        public bool MeterIsConnected
        {
            // A PropertyChanged named "IsConnected" from the meter reaches views as
            // "MeterIsConnected" through Meter_PropertyChanged, which matches this property's
            // name.
            get { return Meter.IsConnected; }
        }

        public ObservableKeyedValueCollection MeterValues
        {
            get { return meter.Values; }
        }

        public IMeter Meter
        {
            get
            {
                return meter;
            }

            // The private setter runs its wiring only when both the meter and its Values are
            // non-null. It does not detach handlers from a previous meter.
            private set
            {
                meter = value;
                if (meter != null && meter.Values != null)
                {
                    //create dictionary with all existing reg infos
                    meter.CreateAllValues(true);
                    meter.Values.ItemPropertyChanged += OnValuesItemPropertyChanged;
                    // Copies cached register values into the collection that was just created, so
                    // bound views show data before any device read.
                    meter.ReadAllActualValuesFromCache();
                    meter.OnChanged += (meter_OnChanged);
                    meter.ConnectionError += Meter_ConnectionError;
                    meter.PropertyChanged += Meter_PropertyChanged;
                }
            }
        }

        #endregion

        #region Public Methods

        public bool CanExecuteChangeConfigMode(object obj)
        {
            // The null check short-circuits, so the indexer is never reached on a null collection.
            // In that case the command reports false.
            bool result = Meter.Values != null &&
                          Meter.Values[RegKey.CMD_SET_CONFIGMODE].IsWriteAuthorized;
            return result;
        }

        public void ClearReadAlwaysValues()
        {
            meter.ClearReadAlwaysValues();
        }

        public void ClearReadTemporarilyValues(string userStory)
        {
            meter.ClearReadTemporarilyValues(userStory);
        }

        public override void CommitChanges()
        {
        }

        public FifoData CreateRegisterFifo(string id, TimeSpan timeWindow)
        {
            return meter.CreateRegisterFifo(id, timeWindow);
        }

        public bool Disconnect()
        {
            return meter.Disconnect();
        }

        /// <summary>
        /// Disposes the wrapped meter, so the meter must not be used elsewhere after this view
        /// model is disposed.
        /// </summary>
        public override void Dispose()
        {
            if (Meter != null)
                Meter.Dispose();
        }

        /// <summary>
        /// Fills the meter's cache from the device. The GetCache methods and ReloadValues read from
        /// that cache afterwards.
        /// </summary>
        public ExecutionStatus DownloadRegisters(IList<string> registerInfoSetSelection)
        {
            return meter.ReadRegistersFromDeviceToCache(registerInfoSetSelection);
        }

        public ExecutionStatus DownloadRegisters(RegisterGroup registerGroup)
        {
            return meter.ReadRegistersFromDeviceToCache(registerGroup);
        }

        public void EndInitReadTemporarilyValues(string userStory)
        {
            meter.EndInitReadTemporarilyValues(userStory);
        }

        /// <summary>
        /// The mode is read back from the meter after the change instead of being toggled locally.
        /// This keeps IsMaintenanceModeActive in line with what the meter reports, and setting it
        /// raises MeterModeChanged.
        /// </summary>
        public void ExecuteChangeConfigMode()
        {
            Meter.ChangeConfigMode();
            IsMaintenanceModeActive = Meter.Mode == MeterMode.Configuration;
        }

        public ExecutionStatus ExecuteMeterCommand(DeviceCommand devCommand, object para = null)
        {
            return meter.ExecuteMeterCommand(devCommand, para);
        }

        public bool IsEVC
        {
            get { return meter != null && meter.IsEVC; }
        }

        public object GetActualValueFromDevice(string regKey)
        {
            return meter.GetActualValueFromDevice(regKey);
        }

        public DeviceTypeKey GetCacheDeviceTypeKey()
        {
            return meter.GetCacheDeviceTypeKey();
        }

        public string GetCacheFormattedFirmwareVersion()
        {
            return meter.GetCacheFormattedFirmwareVersion();
        }

        public DateTime GetCacheMeterDateTime()
        {
            return meter.GetCacheMeterDateTime();
        }

        public RegisterInfoSet GetCacheValue(string regIdent)
        {
            return meter.GetCacheValue(regIdent);
        }

        public IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(RegisterGroup registerGroup)
        {
            return meter.GetCachedRegisterInfoSetCollection(registerGroup);
        }

        public IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(IList<string> regInfoSetCollection)
        {
            return meter.GetCachedRegisterInfoSetCollection(regInfoSetCollection);
        }

        public ActionStatus GetMeterActionStatus()
        {
            return meter.GetMeterActionStatus();
        }

        public ArchiveInfo GetMeterArchiveInfo(ArchiveType archiveType)
        {
            return meter.GetMeterArchiveInfo(archiveType);
        }

        public Archive GetMeterTranslatedArchive(ArchiveType archiveType)
        {
            return meter.GetMeterTranslatedArchive(archiveType);
        }

        public void CancelArchiveDownload()
        {
            meter.CancelArchiveDownload();
        }

        public PathSignal GetSignalData(int pathNumber, bool baDirection)
        {
            return meter.GetSignalData(pathNumber, baDirection);
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation. The other On methods use the same
        /// pattern.
        /// </summary>
        public virtual void OnMeterModeChanged()
        {
            EventHandler handler = MeterModeChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only reads from the cache into the value collection. Call DownloadRegisters first if the
        /// device values are needed.
        /// </summary>
        public void ReloadValues(IList<string> regKeys)
        {
            Meter.ReadActualValuesFromCache(regKeys);
        }

        public void SetDeviceDatetimeUtc(DateTime datetime)
        {
            // Converts to seconds since the Unix epoch. The input is not converted to UTC here, so
            // the caller must already pass a UTC time.
            var diff = datetime - new DateTime(1970, 1, 1); //TimeSpan //difference in seconds because input parameters in seconds
            // The cast drops fractional seconds. For example, a difference of 90.7 seconds becomes
            // the timestamp 90.
            var timestamp = (uint)diff.TotalSeconds;
            // The value is staged in the collection first, and WriteDateAndTimeValues then sends
            // only this one register to the device.
            Meter.Values[RegKey.REG_RTC_TIMESTAMP].Value = timestamp;
            WriteDateAndTimeValues();
        }

        public void SetDeviceTimezone(int timezone)
        {
            // Stages the timezone value, and WriteTimezone then writes just this register.
            Meter.Values[RegKey.REG_RTC_TIMEZONE].Value = timezone;
            WriteTimezone();
        }

        public void SetupReadAlwaysValues(IList<string> registerIdCollection)
        {
            meter.SetupReadAlwaysValues(registerIdCollection);
        }

        public void SetupReadOnceValues(IList<string> registerIdCollection)
        {
            meter.SetupReadOnceValues(registerIdCollection);
        }

        [Obsolete("SetupReadTemporarilyValues is deprecated. Use DataProvider instead")]
        public void SetupReadTemporarilyValues(string userStory, IList<string> registerIdCollection)
        {
            // Start, setup and end must run in this order for the same user story. The end call is
            // also available on its own as EndInitReadTemporarilyValues.
            meter.StartInitReadTemporarilyValues(userStory);
            meter.SetupReadTemporarilyValues(userStory, registerIdCollection);
            meter.EndInitReadTemporarilyValues(userStory);
        }

        public override void StartDataBinding(string userStoryName)
        {
        }

        public bool TryReconnect()
        {
            return meter.TryReconnect();
        }

        public bool WriteValues(IList<string> regKeys)
        {
            return Meter.WriteValues(regKeys);
        }

        public bool WriteValues(IList<object[]> lRegCollection)
        {
            return meter.WriteValues(lRegCollection);
        }

        #endregion

        #region Protected Method

        protected virtual void OnMeterConnectionError()
        {
            EventHandler handler = MeterConnectionError;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnMeterOnChanged(OnDriverEventArgs e)
        {
            EventHandler<OnDriverEventArgs> handler = MeterOnChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Raises the event with this view model as the sender. The original sender is not passed
        /// on.
        /// </summary>
        protected virtual void OnMeterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = MeterPropertyChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Raised for changes on individual items of the meter's value collection, through
        /// ValuesOnItemPropertyChanged.
        /// </summary>
        protected virtual void OnMeterValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = MeterValuePropertyChanged;
            if (handler != null) handler(this, e);
        }

        #endregion

        #region Event Handling

        private void Meter_ConnectionError(object sender, EventArgs e)
        {
            OnMeterConnectionError();
        }

        /// <summary>
        /// Prefixes the meter's property name with "Meter" so that bindings to this view model's
        /// Meter… properties refresh. For example, "IsConnected" is re-raised as
        /// "MeterIsConnected".
        /// </summary>
        private void Meter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Meter" + e.PropertyName);
        }

        void OnValuesItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void ValuesOnItemPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnMeterValuePropertyChanged(sender, propertyChangedEventArgs);
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// Writes only the timestamp register. The value must already be set in the collection,
        /// which SetDeviceDatetimeUtc does first.
        /// </summary>
        private void WriteDateAndTimeValues()
        {
            Meter.WriteValues(new List<string> { RegKey.REG_RTC_TIMESTAMP });
        }

        private void WriteTimezone()
        {
            Meter.WriteValues(new List<string> { RegKey.REG_RTC_TIMEZONE });
        }
        
        #endregion

        /// <summary>
        /// Subscribed in the Meter setter. Passes the driver event arguments on unchanged through
        /// OnMeterOnChanged.
        /// </summary>
        void meter_OnChanged(object sender, OnDriverEventArgs e)
        {
            OnMeterOnChanged(e);
        }
    }
}
