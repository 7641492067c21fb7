using System;
using System.Collections.Generic;
using System.ComponentModel;

using Norvatec.FlowGate500.Infrastructure.GlobalTypes;

using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Security;

namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter
{
    /// <summary>
    /// Value info set.
    /// </summary>
    public class ValueInfoSet : IValueInfoSet, INotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        #region Fields

        private readonly IMeterStatus meterStatus;

        private FifoData fifoData;

        private double? max;

        private double? min;

        private string unit;

        private object value;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ValueInfoSet(IMeterStatus meterStatus)
        {
            // The subscription lets the status reference this instance until Dispose removes the
            // handler.
            this.meterStatus = meterStatus;  
  
            this.meterStatus.PropertyChanged += this.MeterStatusOnPropertyChanged;
        }

        /// <summary>
        /// Finalizer for this instance.
        /// </summary>
        ~ValueInfoSet()
        {
            this.Dispose();
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Default.
        /// </summary>
        public object Default { get; set; }

        /// <summary>
        /// Gets or sets the Error.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Gets or sets the fifo data.
        /// </summary>
        public FifoData FifoData
        {
            get
            {
                return this.fifoData;
            }

            set
            {
                // Null assignments are ignored, so once set, this property keeps its last non-null
                // data.
                if (value != null)
                {
                    this.fifoData = value;
                    this.RaisePropertyChanged("FifoData");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Format.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets the IsParam.
        /// </summary>
        public bool IsParam { get; set; }

        /// <summary>
        /// Gets or sets the IsReadAuthorized.
        /// </summary>
        public bool IsReadAuthorized { get; set; }

        /// <summary>
        /// Gets a value indicating whether is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return !this.IsWritable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is writable.
        /// </summary>
        public bool IsWritable
        {
            get
            {
                return this.GetIsWritable();
            }
        }

        /// <summary>
        /// Gets or sets the IsWriteAuthorized.
        /// </summary>
        public bool IsWriteAuthorized { get; set; }

        /// <summary>
        /// Gets or sets the IsWriteConfigModeRequired.
        /// </summary>
        public bool IsWriteConfigModeRequired { get; set; }

        /// <summary>
        /// Gets or sets the IsWriteOpenLockRequired.
        /// </summary>
        public bool IsWriteOpenLockRequired { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Gets or sets the Max.
        /// </summary>
        public double? Max
        {
            get
            {
                return this.max;
            }

            set
            {
                this.max = value;
                this.RaisePropertyChanged("Max");
            }
        }

        /// <summary>
        /// Gets or sets the Min.
        /// </summary>
        public double? Min
        {
            get
            {
                return this.min;
            }

            set
            {
                this.min = value;
                this.RaisePropertyChanged("Min");
            }
        }

        /// <summary>
        /// Gets or sets the ParameterSection.
        /// </summary>
        public string ParameterSection { get; set; }

        /// <summary>
        /// Gets or sets the Range.
        /// </summary>
        public IEnumerable<RangeItem> Range { get; set; }

        /// <summary>
        /// Gets or sets the ReadAccessRoles.
        /// </summary>
        public IEnumerable<UserRole> ReadAccessRoles { get; set; }

        /// <summary>
        /// Gets or sets the Type.
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        public string Unit
        {
            get
            {
                return this.unit;
            }

            set
            {
                if (this.unit != value)
                {
                    this.unit = value;
                    this.RaisePropertyChanged("Unit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public object Value
        {
            get
            {
                return this.value;
            }

            set
            {
                // A value counts as unchanged if it is the same reference, or if both are non-null
                // with equal ToString text. For example, assigning int 5 over string "5" keeps the
                // stored string, so the held type is not replaced.
                var isUnchanged = value == this.value || (value != null && this.value != null && value.ToString() == this.value.ToString());
                if (!isUnchanged)
                {
                    this.value = value;
                    this.RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets or sets the WriteAccessRoles.
        /// </summary>
        public IEnumerable<UserRole> WriteAccessRoles { get; set; }

        #endregion

        #region Public Indexers

        /// <summary>
        /// Implementation of the indexer member, used to query whether the value passes the configured validations to be set.<br/>
        /// Checks the value against the Type, Max and Min constraints.
        /// </summary>
        /// <returns>
        /// Returns null if all validations pass; otherwise an error token.
        /// </returns>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                // Only the "Value" column is validated; every other name returns null, meaning no
                // error.
                if (columnName == "Value")
                {
                    // Check if the value is convertible to the specified type
                    try
                    {
                        // The converted result is discarded; this step only tests convertibility.
                        // A null Value with a value-type Type, or a null Type, throws here. On
                        // failure the format error is returned at once and the range checks are
                        // skipped.
                        Convert.ChangeType(this.Value, this.Type);
                    }
                    catch (Exception)
                    {
                        result = "VALIDATION_ERROR_INVALID_FORMAT";
                        return result;
                    }

                    // Check <Max>
                    if (this.Max != null)
                    {
                        try
                        {
                            // The value is compared through its text with double.Parse under the
                            // current culture. Text that converts to Type but does not parse as a
                            // double gives VALIDATION_ERROR_UNKOWN. Example: Max 100 and Value
                            // "150" gives VALIDATION_ERROR_VALUE_TOO_HIGH.
                            if (double.Parse(this.value.ToString()) > this.Max.Value)
                            {
                                result = "VALIDATION_ERROR_VALUE_TOO_HIGH";
                            }
                        }
                        catch (Exception)
                        {
                            result = "VALIDATION_ERROR_UNKOWN";
                        }
                    }

                    // Check <Min>
                    if (this.Min != null)
                    {
                        // This runs after the Max check, so any token it sets replaces the one set
                        // there.
                        try
                        {
                            if (double.Parse(this.value.ToString()) < this.Min)
                            {
                                result = "VALIDATION_ERROR_VALUE_TOO_SMALL";
                            }
                        }
                        catch (Exception)
                        {
                            result = "VALIDATION_ERROR_UNKOWN";
                        }
                    }
                }

                return result;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Releases references to variables that may occupy large amounts of memory.<br/>
        /// Should be invoked before a reference is removed to avoid memory leaks.
        /// </summary>
        public void Dispose()
        {
            // Assigning through the setters raises PropertyChanged for Value and Unit when they
            // change, so listeners see these cleared. The FifoData setter ignores null, so its
            // field is cleared directly. The meter status lets go of this instance.
            this.meterStatus.PropertyChanged -= this.MeterStatusOnPropertyChanged;
            this.fifoData = null;
            this.Value = null;
            this.Unit = null;
            this.Range = null;

            // Suppress finalization of this object (remove it from the finalization queue) and prevent finalization code for this object from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Tries to reset the current value to default.
        /// </summary>
        /// <returns>
        /// <c>True</c> if the current value is the default, else <c>False</c>.
        /// </returns>
        public bool TryReset()
        {
            // Only parameters are reset. The return compares with object ==, meaning by reference.
            // Because the setter keeps a Value whose text already matches Default, true means
            // Value holds the same object as Default.
            if (this.IsParam)
            {
                this.Value = this.Default;
            }

            return this.Value == this.Default;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raise PropertyChangedEvent.
        /// </summary>
        /// <param name="name">
        /// Name of the property.
        /// </param>
        protected void RaisePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region Methods

        private bool GetIsWritable()
        {
            // Write authorization is always required. Config mode adds Mode == Configuration or
            // Calibration (which lies within configuration), and the open lock adds !IsLocked. The
            // result is computed on every read and never cached.
            return (this.IsWriteAuthorized) 
                   && (!this.IsWriteConfigModeRequired || (this.IsWriteConfigModeRequired && (this.meterStatus.Mode == MeterMode.Configuration || this.meterStatus.Mode == MeterMode.Calibration)))
                   && (!this.IsWriteOpenLockRequired || (this.IsWriteOpenLockRequired && !this.meterStatus.IsLocked));
        }

        private void MeterStatusOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Mode and IsLocked are the only meter status inputs to GetIsWritable, so only these
            // re-notify bound views.
            if (args.PropertyName == "Mode" || args.PropertyName == "IsLocked")
            {
                this.RaisePropertyChanged("IsWritable");
                this.RaisePropertyChanged("IsReadOnly");
            }
        }

        #endregion
    }
}
