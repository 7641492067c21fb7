using System;
using System.Collections.Generic;
using System.ComponentModel;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;

namespace Norvatec.FlowGate500.UserInterface.ViewModel.Contracts
{
    // IDataErrorInfo allows automatic registration for validation on user inputs
    public class ValueInfo : IDataErrorInfo, INotifyPropertyChanged
    {
        private readonly IValueInfoSet originalValueInfoSet;
        private FifoData fifoData;
        private bool isReadOnly;
        private bool isWritable;
        private double? max;
        private double? min;
        private string unit;
        private object value;


        #region Constructors

        // the following list has to contain all registeres which contains counter/flow value registeres
        List<string> counterRegisterList = new List<string>()
        {
            RegKey.REG_COUNTER_VM,
            RegKey.REG_COUNTER_VMS,
            RegKey.REG_COUNTER_VB,
            RegKey.REG_COUNTER_VBS,
            RegKey.REG_COUNTER_VBT,
            RegKey.REG_COUNTER_VREVERSE,
            RegKey.REG_COUNTER_VREVERSE_MAX
        };


        /// <summary>
        /// With a null set, IsValueInfoAvailable stays false and nothing is subscribed.
        /// </summary>
        public ValueInfo(IValueInfoSet valueInfoSet)
        {
            if (valueInfoSet != null)
            {
                IsValueInfoAvailable = true;
                originalValueInfoSet = valueInfoSet;
                // The set's event holds a reference to this instance until the handler is removed.
                originalValueInfoSet.PropertyChanged += ValueInfoSet_PropertyChanged;
            }
        }
        #endregion //Constructors



        #region PropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion PropertyChanged implementation



        #region Properties

        public object Default { get; set; }
        public bool IsValidValue { get; private set; }

        public FifoData FifoData
        {
            get { return fifoData; }
            set
            {
                fifoData = value;
                RaisePropertyChanged("FifoData");
            }
        }

        public string Format { get; set; }
        public bool IsReadAuthorized { get; set; }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
            }
        }

        public bool IsValueInfoAvailable { get; set; }

        public bool IsWritable
        {
            get { return isWritable; }
            set
            {
                isWritable = value;
                RaisePropertyChanged("IsWritable");

                // if the IsWritable property changed, IsReadOnly has to change too
                IsReadOnly = !value;
            }
        }

        public bool IsWriteAuthorized { get; set; }
        public bool IsWriteConfigModeRequired { get; set; }
        public bool IsWriteOpenLockRequired { get; set; }
        public string Key { get; set; }
        public int Length { get; set; }

        public double? Max
        {
            get { return max; }
            set
            {
                // Lifted nullable comparison treats null against null as equal, so nothing is
                // raised.
                if (max != value)
                {
                    max = value;
                    RaisePropertyChanged("Max");
                }
            }
        }

        public double? Min
        {
            get { return min; }
            set
            {
                if (min != value)
                {
                    min = value;
                    RaisePropertyChanged("Min");
                }
            }
        }

        public IEnumerable<RangeItem> Range { get; set; }
        public IEnumerable<UserRole> ReadAccessRoles { get; set; }

        public Type Type { get; set; }

        public string Unit
        {
            get { return unit; }

            set
            {
                if (unit != value)
                {
                    unit = value;
                    RaisePropertyChanged("Unit");
                }
            }
        }

        public object Value
        {
            get { return value; }

            set
            {
                // Values count as the same when they are the same reference or have the same text,
                // so a boxed 5 and the string "5" raise no change notification.
                var same = value == this.value || (value != null && this.value != null && value.ToString() == this.value.ToString());

                if (!same)
                {
                    this.value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        public IEnumerable<UserRole> WriteAccessRoles { get; set; }

        #endregion Properties




        #region IDataErrorInfo implementation

        /// <remarks>This method is called as often as the WPF input field is updated</remarks>
        public string this[string columnName]
        {
            // Only "Value" is checked, using CurrentCulture, so "12,5" is a valid number under a
            // culture with a comma decimal separator.
            get
            {
                string result = null;

                // Evaluate columnName "Value" only if Value is not null (will be treated by the miss typed exception)
                // Ignore all other uncovered columnNames as their errors will be treated at other places
                if (columnName == "Value" && Value != null)
                {
                    try
                    {
                        // check if the key is in the counterRegisterList because counter/flow values can only contain numbers but could have either int or decimal type
                        if(counterRegisterList.Contains(Key))
                        {
                            // convert the float value to a valid counter raw value (for validation check)
                            Convert.ChangeType(Value, typeof(double), System.Globalization.CultureInfo.CurrentCulture);
                        }
                        else
                        {
                            // Check the datatype
                            Convert.ChangeType(Value, Type, System.Globalization.CultureInfo.CurrentCulture);
                        }
                    }
                    catch (Exception)
                    {
                        result = "VALIDATION_ERROR_INVALID_FORMAT";

                        // Leave IValueInfo property validations
                        return result;
                    }

                    // Local variables
                    double doubleMaxValue, doubleMinValue;

                    // Counter keys pass the format check as doubles, but this branch still uses
                    // Type, so a counter with a string Type gets the length check.
                    if (Type == typeof(string))
                    {
                        // User input has to have only the defined maximum length
                        if (value != null && ((string)value).Length > Length)
                        {
                            // This counts characters. With Length left at 0, any non-empty string
                            // is too long.
                            result = "VALIDATION_ERROR_VALUE_TOO_LONG";
                        }
                    }
                    else if (Type == typeof(DateTime))
                    {
                        // Cannot check the minimum and maximum range for DateTime: No user authorization for setting the system time exists.
                    }
                    else
                    {
                        // Exceptions are to be expected if incorrectly parametrised,
                        // e.g. if a comma separator is supposed to be parsed with en-EN culture
                        try
                        {
                            // User input has to be less than or equal to the maximum value
                            if (Max != null &&
                                double.TryParse(value.ToString(),
                                                System.Globalization.NumberStyles.Float,
                                                System.Globalization.CultureInfo.CurrentCulture,
                                                out doubleMaxValue))
                            {
                                // the 3 is rounding to 3 decimal digits and maybe should be removed if double comparison works perfectly
                                if (Math.Round(doubleMaxValue, 3) > Math.Round(Max.Value, 3))
                                {
                                    // Both sides are rounded to 3 decimals first, so 10.0004
                                    // against a Max of 10.0 gives 10.000 on both sides and passes.
                                    result = "VALIDATION_ERROR_VALUE_TOO_HIGH";
                                }
                            }
                        }
                        catch (Exception)
                        {
                            result = "VALIDATION_ERROR_UNKOWN";
                        }

                        // A too-small result replaces any earlier result from the Max check.
                        if (Min != null)
                        {
                            try
                            {
                                // User input has to be greater than or equal to the minimum value
                                if (double.TryParse(value.ToString(),
                                                    System.Globalization.NumberStyles.Float,
                                                    System.Globalization.CultureInfo.CurrentCulture,
                                                    out doubleMinValue))
                                {
                                    // the 3 is rounding to 3 decimal digits and maybe should be removed if double comparison works perfectly
                                    if (Math.Round(doubleMinValue, 3) < Math.Round(Min.Value, 3))
                                    {
                                        result = "VALIDATION_ERROR_VALUE_TOO_SMALL";
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                result = "VALIDATION_ERROR_UNKOWN";
                            }
                        }
                    }
                }

                // A null result, meaning another column, a null Value or all checks passed, counts
                // as valid.
                IsValidValue = string.IsNullOrEmpty(result);
                return result;
            }
        }

        public string Error { get; private set; }

        #endregion IDataErrorInfo implementation


        public void DisablePeriodUpdates()
        {
            originalValueInfoSet.PropertyChanged -= ValueInfoSet_PropertyChanged;
        }

        public void EnablePeriodUpdates()
        {
            // Removing first ensures the handler is attached once, even after repeated calls.
            // Removing a handler that is not attached does nothing.
            originalValueInfoSet.PropertyChanged -= ValueInfoSet_PropertyChanged;
            originalValueInfoSet.PropertyChanged += ValueInfoSet_PropertyChanged;
        }

        #region Methods

        public bool HasChanged()
        {
            // This is false whenever the local value is null. Otherwise it compares references and
            // then text, so 5 against "5" is not a change.
            return value != null && originalValueInfoSet.Value != value
                                 && (originalValueInfoSet.Value == null || value == null ||
                                        (originalValueInfoSet.Value.ToString() != value.ToString()));
        }


        public void RevertValue()
        {
            // This uses the setter, so a notification is raised only if the text differs from the
            // current value.
            Value = originalValueInfoSet.Value;
        }


        public void Save()
        {
            if (originalValueInfoSet != null)
            {
                // If the set echoes a Value change back, the setter sees the same object and
                // raises nothing.
                originalValueInfoSet.Value = Value;
            }
        }


        #endregion Methods



        #region Protected methods

        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion //Protected methods

        #region Event handlers

        /// <summary>
        /// Handles the Value PropertyChanged event of the ValueInfoSet control.
        /// </summary>
        private void ValueInfoSet_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // get the 'current' valueInfoSet
            var valueInfoSet = (IValueInfoSet)sender;
            // Property names not listed here, including Unit, are ignored.
            switch (e.PropertyName)
            {
                case "Value":
                    // This goes through the setter, so a device value with the same text as the
                    // current one raises nothing.
                    Value = valueInfoSet.Value;
                    break;
                case "Min":
                    Min = valueInfoSet.Min;
                    break;
                case "Max":
                    Max = valueInfoSet.Max;
                    break;
                case "IsWritable":
                    IsWritable = valueInfoSet.IsWritable;
                    IsReadOnly = valueInfoSet.IsReadOnly;
                    break;
                case "FifoData":
                    FifoData = valueInfoSet.FifoData;
                    break;
            }
        }

        #endregion //Event handlers
    }
}
