/*
 * Runs a device test mode: either an impulse test or a digital-output test driven by four DO check
 * boxes. Three registers are read through the DataProvider: impulse frequency, test activation and
 * test DO. Changing a test setting calls CommitChanges, which rebuilds the DO bit field, sets the
 * activation code and writes all three registers. Setters commit only after StartDataBinding sets
 * initialized. The check boxes commit only while IsTestModeEnabled is true. EnableTestMode,
 * DisableTestMode and ToogleTestMode set that flag and commit at once.
 */
namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    public class CommunicationTestViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Activation codes: DO_TEST when test mode is on with impulse test off, IMPULSE_TEST when
        /// impulse test is on.
        /// </summary>
        private const int DO_TEST = 0x02;
        private const int IMPULSE_TEST = 0x01;
        private readonly DataProvider dataProvider;
        private readonly IMeter meter;
        private readonly IList<string> readContinuousKeys = new List<string>();
        private readonly IList<string> readOnceKeys = new List<string>
        {
            RegKey.REG_TEST_IMPULS,
            RegKey.REG_TEST_ACTIVATION,
            RegKey.REG_TEST_DO
        };

        private bool enableTestDigitalOutput;
        private bool enableTestImpluse;
        private ValueInfo impulseTestFrequency;
        /// <summary>
        /// Stays false until StartDataBinding, so the setters called from the constructor do not
        /// write to the meter.
        /// </summary>
        private bool initialized;
        private bool isCheckedDO0;
        private bool isCheckedDO1;
        private bool isCheckedDO2;
        private bool isCheckedDO3;
        private ValueInfo testActivation;
        private List<ValueInfo> writeValues = new List<ValueInfo>();

        public CommunicationTestViewModel()
        {
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
            this.meter = this.dataProvider.GetMeter();
            this.FillDataObjects();
            // Set on the field, not the property, so no PropertyChanged and no commit happen; the
            // digital-output test is on by default.
            this.enableTestDigitalOutput = true;
        }

        public bool CanExecuteToggleTestMode
        {
            get
            {
                // Toggling is allowed whenever the DO test is enabled. Otherwise the impulse test
                // must be enabled and the frequency value must render as a non-empty string.
                return this.EnableTestDigitalOutput
                       || (this.EnableTestImpluse
                           && !string.IsNullOrEmpty(this.ImpulseTestFrequency.Value.ToString()));
            }
        }

        public override bool ContainsUnwrittenChanges
        {
            get { return writeValues.Any(valueInfo => valueInfo.HasChanged()); }
        }

        public override bool ContainsWritableValues
        {
            get { return writeValues.Any(valueInfo => valueInfo.IsWritable); }
        }

        public bool EnableTestDigitalOutput
        {
            get
            {
                return this.enableTestDigitalOutput;
            }

            set
            {
                this.enableTestDigitalOutput = value;
                this.OnPropertyChanged("EnableTestDigitalOutput");

                // PropertyChanged is raised first; the meter is only written once data binding has
                // started.
                if (this.initialized)
                {
                    this.CommitChanges();
                }
            }
        }

        public bool EnableTestImpluse
        {
            get { return this.enableTestImpluse; }

            set
            {
                this.enableTestImpluse = value;

                if (this.initialized)
                {
                    this.CommitChanges();
                }
            }
        }

        public ValueInfo ImpulseTestFrequency
        {
            get { return this.impulseTestFrequency; }

            set
            {
                this.impulseTestFrequency = value;

                if (this.initialized)
                {
                    this.CommitChanges();
                }
            }
        }

        public bool IsCheckedDO0
        {
            get
            {
                return this.isCheckedDO0;
            }

            set
            {
                this.isCheckedDO0 = value;
                // Outside test mode the new state is only stored and is picked up by the next
                // commit; the commit runs before PropertyChanged.
                if (this.IsTestModeEnabled)
                {
                    this.CommitChanges();
                }

                this.OnPropertyChanged("IsCheckedDO0");
            }
        }

        public bool IsCheckedDO1
        {
            get
            {
                return this.isCheckedDO1;
            }

            set
            {
                this.isCheckedDO1 = value;
                if (this.IsTestModeEnabled)
                {
                    this.CommitChanges();
                }

                this.OnPropertyChanged("IsCheckedDO1");
            }
        }

        public bool IsCheckedDO2
        {
            get
            {
                return this.isCheckedDO2;
            }

            set
            {
                this.isCheckedDO2 = value;
                if (this.IsTestModeEnabled)
                {
                    this.CommitChanges();
                }

                this.OnPropertyChanged("IsCheckedDO2");
            }
        }

        public bool IsCheckedDO3
        {
            get
            {
                return this.isCheckedDO3;
            }

            set
            {
                this.isCheckedDO3 = value;
                if (this.IsTestModeEnabled)
                {
                    this.CommitChanges();
                }

                this.OnPropertyChanged("IsCheckedDO3");
            }
        }

        public bool IsTestModeEnabled { get; set; }

        public ValueInfo TestActivation
        {
            get
            {
                return this.testActivation;
            }

            set
            {
                this.testActivation = value;

                if (this.initialized)
                {
                    this.CommitChanges();
                }
            }
        }

        public ValueInfo TestDO { get; set; }

        public override void CommitChanges()
        {
            // TestDO is always recomputed from the check boxes, so edits made directly to TestDO
            // are overwritten here.
            this.TestDO.Value = this.BuildTestModeBitField();
            if (this.IsTestModeEnabled)
            {
                // When EnableTestImpluse is true the code is 1, even if EnableTestDigitalOutput is
                // also true; otherwise it is 2.
                this.TestActivation.Value = this.EnableTestImpluse ? IMPULSE_TEST : DO_TEST;
            }
            else
            {
                this.TestActivation.Value = 0;
            }

            this.ImpulseTestFrequency.Save();
            this.TestActivation.Save();
            this.TestDO.Save();
            // All three keys are written on every commit, whether or not their values report a
            // change.
            this.meter.WriteValues(
                new List<string> { RegKey.REG_TEST_IMPULS, RegKey.REG_TEST_ACTIVATION, RegKey.REG_TEST_DO });
        }

        public void DisableTestMode()
        {
            this.IsTestModeEnabled = false;
            this.CommitChanges();
        }

        public void EnableTestMode()
        {
            this.IsTestModeEnabled = true;
            this.CommitChanges();
        }

        public override void StartDataBinding(string userStoryName)
        {
            this.dataProvider.StartDataBinding(userStoryName);
            // Only enables committing; the values fetched in the constructor are kept rather than
            // fetched again.
            this.initialized = true;
        }

        public void ToogleTestMode()
        {
            if (this.IsTestModeEnabled)
            {
                this.DisableTestMode();
            }
            else
            {
                this.EnableTestMode();
            }
        }

        /// <summary>
        /// Bits: DO0 sets 1, DO1 sets 2, DO2 sets 4 and DO3 sets 8. With DO1 and DO3 checked the
        /// result is 2 | 8 = 10.
        /// </summary>
        private ushort BuildTestModeBitField()
        {
            ushort result = 0;

            result = this.IsCheckedDO0 ? (ushort)(1 | result) : result;
            result = this.IsCheckedDO1 ? (ushort)(2 | result) : result;
            result = this.IsCheckedDO2 ? (ushort)(4 | result) : result;
            result = this.IsCheckedDO3 ? (ushort)(8 | result) : result;

            return result;
        }

        /// <summary>
        /// ImpulseTestFrequency and TestActivation go through their setters here, but initialized
        /// is still false, so nothing is committed.
        /// </summary>
        private void FillDataObjects()
        {
            this.ImpulseTestFrequency = this.dataProvider.GetMeterValue(RegKey.REG_TEST_IMPULS);
            this.TestActivation = this.dataProvider.GetMeterValue(RegKey.REG_TEST_ACTIVATION);
            this.TestDO = this.dataProvider.GetMeterValue(RegKey.REG_TEST_DO);

            this.writeValues.Add(this.ImpulseTestFrequency);
            this.writeValues.Add(this.TestActivation);
            this.writeValues.Add(this.TestDO);
        }
    }
}
