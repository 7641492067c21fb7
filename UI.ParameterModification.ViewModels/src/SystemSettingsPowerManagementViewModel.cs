using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Norvatec.FlowGate500.Domain.Math;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    /// <summary>
    /// ViewModel for Configuring Power Management
    /// </summary>
    public class SystemSettingsPowerManagementViewModel : UserInterface.ViewModelBase.ViewModelBase
    {
        /// <summary>
        /// Provider for meter data
        /// </summary>
        private readonly DataProvider dataProvider;

        /// <summary>
        /// Business object - meter
        /// </summary>
        private Domain.BusinessLogic.Meter.Contracts.IMeter meter;

        private ValueInfo powerMode;

        /// <summary>
        /// The view starts showing mains power until the power mode is read; the battery flag
        /// starts as its opposite.
        /// </summary>
        private bool isExternalPowerSupplyActive = true;

        private bool isBatteryPowerSupplyActive;

        private bool containsUnwrittenChanges;

        /// <summary>
        /// List of Strings for data access on meter
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>
                                                                {
                                                                    RegKey.REG_PWR_MODE, 
                                                                    RegKey.REG_PWR_STATUS
                                                                };

        /// <summary>
        /// List of Strings for data access on meter
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>
                                                          {
                                                              RegKey.REG_PWR_MODE, 
                                                              RegKey.REG_PWR_BAT_1_CAPACITY, 
                                                              RegKey.REG_PWR_BAT_2_CAPACITY, 
                                                              RegKey.REG_PWR_BAT_1_LEVEL, 
                                                              RegKey.REG_PWR_BAT_2_LEVEL, 
                                                              RegKey.REG_PWR_STATUS, 
                                                              RegKey.CMD_PWR_BAT_1_CHANGE, 
                                                              RegKey.CMD_PWR_BAT_2_CHANGE
                                                          };

        /// <summary>
        /// List of ValueInfo-instances for write access
        /// </summary>
        private readonly IList<ValueInfo> writeValues = new List<ValueInfo>();

        private int battery1State;

        private int battery2State;
        /// <summary>
        /// Starts at 1 and is only set from outside; nothing in this class derives it from the
        /// meter.
        /// </summary>
        private int externalPowerSupplyState = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemSettingsPowerManagementViewModel"/> class.
        /// </summary>
        public SystemSettingsPowerManagementViewModel()
        {
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);

            // The values are read before the meter is fetched, so the PowerMode and PowerStatus
            // handlers attached during filling must not fire before meter is set.
            this.FillDataObjects();

            this.meter = this.dataProvider.GetMeter();
        }

        /// <summary>
        /// Gets a value indicating whether this instance contains unwritten changes.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                // The result is stored in the field as a side effect, and each read computes it
                // again from writeValues.
                this.containsUnwrittenChanges = this.writeValues.Any(valueInfo => valueInfo.HasChanged());
                return this.containsUnwrittenChanges;
            }
        }

        /// <summary>
        /// Gets the flag indicating whether this view has at least one writable value.
        /// </summary>
        public override bool ContainsWritableValues
        {
            get
            {
                return this.writeValues.Any(valueInfo => valueInfo.IsWritable);
            }
        }

        public ValueInfo PowerMode
        {
            get
            {
                return this.powerMode;
            }

            set
            {
                this.powerMode = value;
                this.OnPropertyChanged("PowerMode");
            }
        }

        /// <summary>
        /// Gets or sets the Battery1Capacity
        /// </summary>
        public ValueInfo Battery1Capacity
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Battery2Capacity
        /// </summary>
        public ValueInfo Battery2Capacity
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Battery1Level
        /// </summary>
        public ValueInfo Battery1Level
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Battery2Level
        /// </summary>
        public ValueInfo Battery2Level
        {
            get;
            set;
        }

        public ValueInfo PowerStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Checks whether the change battery 1 command is executable or not
        /// </summary>
        public bool ChangeBattery1Command_CanExecute
        {
            get
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return true;
                }

                // The designer always gets true; at runtime writability comes from the battery
                // change command key, which was read once.
                return this.meter.Values != null
                       && this.meter.Values[RegKey.CMD_PWR_BAT_1_CHANGE].IsWritable;
            }
        }

        /// <summary>
        /// Checks whether the change battery 2 command is executable or not
        /// </summary>
        public bool ChangeBattery2Command_CanExecute
        {
            get
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return true;
                }

                return this.meter.Values != null
                       && this.meter.Values[RegKey.CMD_PWR_BAT_2_CHANGE].IsWritable;
            }
        }

        /// <summary>
        /// Gets or sets the ExternalPowerSupplyState
        /// </summary>
        public int ExternalPowerSupplyState
        {
            get
            {
                return this.externalPowerSupplyState;
            }

            set
            {
                this.externalPowerSupplyState = value;
                this.OnPropertyChanged("ExternalPowerSupplyState");
            }
        }

        /// <summary>
        /// Gets the ResetButton1Label
        /// </summary>
        public string ResetButton1Label
        {
            get
            {
                // When mains power is active, the first button is labelled for checking mains, not
                // for a source change.
                return this.IsExternalPowerSupplyActive ? "Check Mains" : "Change Source 1";
            }
        }

        public bool IsExternalPowerSupplyActive
        {
            get
            {
                return this.isExternalPowerSupplyActive;
            }

            set
            {
                // This keeps the battery flag the opposite of the mains flag; when setting one,
                // always go through this setter so both stay in step.
                this.isExternalPowerSupplyActive = value;
                this.IsBatteryPowerSupplyActive = !value;
                this.OnPropertyChanged("IsExternalPowerSupplyActive");
                this.OnPropertyChanged("ResetButton1Label");
            }
        }

        public bool IsBatteryPowerSupplyActive
        {
            get
            {
                return this.isBatteryPowerSupplyActive;
            }

            set
            {
                this.isBatteryPowerSupplyActive = value;
                this.OnPropertyChanged("IsBatteryPowerSupplyActive");
            }
        }

        /// <summary>
        /// Gets or sets the Battery1State
        /// </summary>
        public int Battery1State
        {
            get
            {
                return this.battery1State;
            }

            set
            {
                this.battery1State = value;
                this.OnPropertyChanged("Battery1State");
            }
        }

        /// <summary>
        /// Gets or sets the Battery2State
        /// </summary>
        public int Battery2State
        {
            get
            {
                return this.battery2State;
            }

            set
            {
                this.battery2State = value;
                this.OnPropertyChanged("Battery2State");
            }
        }

        /// <summary>
        /// Saves all values and writes the changed ones to the meter.
        /// </summary>
        public override void CommitChanges()
        {
            // The keys must be taken before the Save calls, because Save clears HasChanged.
            // PowerStatus is saved twice, and the second save changes nothing.
            var keysToBeWritten = (from x in this.writeValues where x.IsValueInfoAvailable && x.HasChanged() select x.Key).ToList();

            this.Battery1Level.Save();
            this.Battery2Level.Save();
            this.PowerStatus.Save();
            this.Battery1Capacity.Save();
            this.Battery2Capacity.Save();
            this.PowerMode.Save();
            this.PowerStatus.Save();

            this.meter.WriteValues(keysToBeWritten);
        }

        /// <summary>
        /// Starts the data binding.
        /// </summary>
        public override void StartDataBinding(string userStoryName)
        {
            this.dataProvider.StartDataBinding(userStoryName);
        }

        /// <summary>
        /// Executes the change battery 1 command
        /// </summary>
        public void ExecuteBattery1Change()
        {
            this.meter.ChangeBattery1Command();
        }

        /// <summary>
        /// Executes the change battery 2 command
        /// </summary>
        public void ExecuteBattery2Change()
        {
            this.meter.ChangeBattery2Command();
        }

        /// <summary>
        /// Fills the data objects.
        /// </summary>
        private void FillDataObjects()
        {
            // In the designer nothing is read, so all the ValueInfo properties stay null and
            // CommitChanges would throw.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            this.PowerStatus = this.dataProvider.GetMeterValue(RegKey.REG_PWR_STATUS);

            this.Battery1Level = this.dataProvider.GetMeterValue(RegKey.REG_PWR_BAT_1_LEVEL);
            this.Battery2Level = this.dataProvider.GetMeterValue(RegKey.REG_PWR_BAT_2_LEVEL);

            this.Battery1Capacity = this.dataProvider.GetMeterValue(RegKey.REG_PWR_BAT_1_CAPACITY);
            this.Battery2Capacity = this.dataProvider.GetMeterValue(RegKey.REG_PWR_BAT_2_CAPACITY);

            this.PowerMode = this.dataProvider.GetMeterValue(RegKey.REG_PWR_MODE);

            // A power mode change updates the mains flag and both battery states, because the
            // battery states depend on the readings taken on that path.
            this.PowerMode.PropertyChanged += (e, x) =>
            {
                this.IsExternalPowerSupplyActive = this.GetIsExternalPowerSupplyActive();
                this.Battery1State = this.GetBattery1State();
                this.Battery2State = this.GetBattery2State();
            };

            // PowerStatus is fetched a second time, and the handler is attached to the value
            // fetched here.
            this.PowerStatus = this.dataProvider.GetMeterValue(RegKey.REG_PWR_STATUS);

            this.PowerStatus.PropertyChanged += (e, x) =>
            {
                this.Battery1State = this.GetBattery1State();
                this.Battery2State = this.GetBattery2State();
            };

            // The states are computed once now, because the handlers only fire on later changes.
            this.Battery1State = this.GetBattery1State();
            this.Battery2State = this.GetBattery2State();

            this.IsExternalPowerSupplyActive = this.GetIsExternalPowerSupplyActive();

            this.writeValues.Add(this.Battery1Level);
            this.writeValues.Add(this.Battery2Level);

            this.writeValues.Add(this.PowerStatus);

            this.writeValues.Add(this.Battery1Capacity);
            this.writeValues.Add(this.Battery2Capacity);
            this.writeValues.Add(this.PowerMode);

            // PowerStatus ends up in the list twice. Any just counts it once, but if it changed
            // its key appears twice in the list that is written.
            this.writeValues.Add(this.PowerStatus);
        }

        /// <summary>
        /// Gets the battery 1 state
        /// </summary>
        /// <returns>The state of battery 1</returns>
        private int GetBattery1State()
        {
            if (this.PowerStatus != null && this.PowerStatus.Value != null
                && this.Battery1Level != null && this.Battery1Level.Value != null)
            {
                // When bit 0 of the status is clear, the state comes from the level; when it is
                // set, -1 is returned. A missing status or level gives 0.
                if (!BitHelper.IsBitSet(this.PowerStatus.Value, 0))
                {
                    return this.GetBatteryStatus((float)this.Battery1Level.Value);
                }

                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Gets the battery 2 state
        /// </summary>
        /// <returns>The state of battery 2</returns>
        private int GetBattery2State()
        {
            if (this.PowerStatus != null && this.PowerStatus.Value != null
                && this.Battery2Level != null && this.Battery2Level.Value != null)
            {
                // Same rule as for battery 1, but for bit 1 of the status.
                if (!BitHelper.IsBitSet(this.PowerStatus.Value, 1))
                {
                    return this.GetBatteryStatus((float)this.Battery2Level.Value);
                }

                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Gets the status of a battery based on the batteryLevelInPercent
        /// </summary>
        /// <param name="batteryLevelInPercent">The Battery Level of a battery in percent of the total capacity</param>
        /// <returns>Gets the battery status</returns>
        private int GetBatteryStatus(float batteryLevelInPercent)
        {
            // battery1 state calculation
            var battery1State = 0;

            // Levels within 0.01 of zero give 0. The other ranges have inclusive upper limits: 10
            // gives 1, 25 gives 1, 25.5 gives 2, 75 gives 3, 80 gives 4. A negative level falls
            // through every branch and also gives 0.
            if (Math.Abs(0 - batteryLevelInPercent) < 0.01f)
            {
                battery1State = 0; 
            }
            else if (batteryLevelInPercent >= 0 && batteryLevelInPercent <= 25)
            {
                battery1State = 1; // Low 
            }
            else if (batteryLevelInPercent > 25 && batteryLevelInPercent <= 50)
            {
                battery1State = 2; // Average
            }
            else if (batteryLevelInPercent > 50 && batteryLevelInPercent <= 75)
            {
                battery1State = 3; // Half
            }
            else if (batteryLevelInPercent > 75)
            {
                battery1State = 4; // High
            }

            return battery1State;
        }

        /// <summary>
        /// Gets the value that indicates whether the external power supply is active or not
        /// </summary>
        /// <returns><c>true</c> if the external power supply is active; otherwise, <c>false</c>.</returns>
        private bool GetIsExternalPowerSupplyActive()
        {
            if (this.PowerMode != null && this.PowerMode.Value != null)
            {
                // Power mode 0 means mains; any other value, or a null value, counts as not mains.
                if (Convert.ToUInt16(this.PowerMode.Value) == 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
