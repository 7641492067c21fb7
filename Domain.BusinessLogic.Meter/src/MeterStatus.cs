/*
 * Holds a meter's connection, lock, record-log, mode and operation state, and reports each change
 * through PropertyChanged with the property's name. Most setters compare before storing, so
 * assigning the current value raises nothing. IsConnected and IsLocked raise on every assignment.
 * IsConnected also sets ConnectionState, so one assignment can raise two events. ValueInfoSet
 * listens for the "Mode" and "IsLocked" names to recompute its writability.
 */
namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter
{
    using System.ComponentModel;

    using Contracts;
    using Contracts.Properties;

    /// <summary>
    /// The meter status.
    /// </summary>
    public class MeterStatus : IMeterStatus, INotifyPropertyChanged
    {
        #region Fields

        private MeterConnectionState connectionState;

        private bool isConnected;

        private bool isLocked;

        private bool isRecordLogFilled;

        private MeterMode mode;

        private MeterOperationState operationState;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Properties

        public MeterConnectionState ConnectionState
        {
            get
            {
                return this.connectionState;
            }

            set
            {
                // Equal values raise nothing. Setting this property directly leaves isConnected as
                // it was, so the two can differ until IsConnected is assigned again.
                if (this.connectionState != value)
                {
                    this.connectionState = value;
                    this.OnPropertyChanged("ConnectionState");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return this.isConnected;
            }

            set
            {
                // The field is stored first so ConnectionState is derived from the new value. For
                // example, true gives CONNECTED and raises "ConnectionState" only if that changed;
                // "IsConnected" is then raised every time.
                this.isConnected = value;
                this.ConnectionState = this.isConnected ? MeterConnectionState.CONNECTED : MeterConnectionState.DISCONNECTED;
                this.OnPropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is locked.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return this.isLocked;
            }

            set
            {
                // There is no equality check, so assigning the same value still raises "IsLocked",
                // and each subscribed ValueInfoSet then raises IsWritable and IsReadOnly again.
                this.isLocked = value;
                this.OnPropertyChanged("IsLocked");
            }
        }

        public bool IsRecordLogFilled
        {
            get
            {
                return this.isRecordLogFilled;
            }

            set
            {
                // Equal values are ignored, so no event is raised.
                if (this.isRecordLogFilled != value)
                {
                    this.isRecordLogFilled = value;
                    this.OnPropertyChanged("IsRecordLogFilled");
                }
            }
        }

        public MeterMode Mode
        {
            get
            {
                return this.mode;
            }

            set
            {
                if (this.mode != value)
                {
                    this.mode = value;
                    this.OnPropertyChanged("Mode");
                }
            }
        }

        public MeterOperationState OperationState
        {
            get
            {
                return this.operationState;
            }

            set
            {
                if (this.operationState != value)
                {
                    this.operationState = value;
                    this.OnPropertyChanged("OperationState");
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///   <para>
        /// Notify subscribers of property changes.
        /// </para>
        /// </summary>
        /// <param name="propertyName">
        ///   <para>
        /// The name of the property that changed.
        /// </para>
        /// </param>
        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that a subscriber removed on another thread
            // between the null check and the call cannot leave a null delegate to invoke.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                // Subscribers run synchronously on the caller's thread, with this instance as the
                // sender.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
