namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Domain.Security;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// ViewModel of <see cref="SystemSettingsUserManagementView"/>
    /// </summary>
    public class SystemSettingsUserManagementViewModel : ViewModelBase
    {
        #region Fields

        private readonly DataProvider dataProvider;
        /// <summary>
        /// Shows that the active state of user was changed.
        /// </summary>
        private bool ActiveStateChanged;

        /// <summary>
        /// ValueInfo that represents the PasswordOwner1 of the device.
        /// </summary>
        private ValueInfo PasswordOwner1;

        /// <summary>
        /// ValueInfo that represents the PasswordOwner2 of the device.
        /// </summary>
        private ValueInfo PasswordOwner2;

        /// <summary>
        /// ValueInfo that represents the PasswordOwner3 of the device.
        /// </summary>
        private ValueInfo PasswordOwner3;

        /// <summary>
        /// ValueInfo that represents the PasswordUser1 of the device.
        /// </summary>
        private ValueInfo PasswordUser1;

        /// <summary>
        /// ValueInfo that represents the PasswordUser2 of the device.
        /// </summary>
        private ValueInfo PasswordUser2;

        /// <summary>
        /// ValueInfo that represents the PasswordUser3 of the device.
        /// </summary>
        private ValueInfo PasswordUser3;

        /// <summary>
        /// The device.
        /// </summary>
        private IMeter meter;

        /// <summary>
        /// The users.
        /// </summary>
        private IList<MeterUser> users;
        /// <summary>
        /// Defines the object that contains the keys of the values which should be read continuously.
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// Defines the object that contains the keys of the values which should be read just one time.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>
                                                          {
                                                              RegKey.REG_PASSWORD_USER_1,
                                                              RegKey.REG_PASSWORD_USER_2,
                                                              RegKey.REG_PASSWORD_USER_3,
                                                              RegKey.REG_PASSWORD_OWNER_1,
                                                              RegKey.REG_PASSWORD_OWNER_2,
                                                              RegKey.REG_PASSWORD_OWNER_3,
                                                              RegKey.REG_ENABLE_USER
                                                          };

        /// <summary>
        /// Defines the object that contains the values which should be written into the meter by next commit.
        /// </summary>
        private readonly IList<ValueInfo> writeValues = new List<ValueInfo>();

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the SystemSettingsUserManagementViewModel class.
        /// </summary>
        public SystemSettingsUserManagementViewModel()
        {
            // The provider is created before any meter access, because both the meter and every
            // value come from it.
            dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);
            this.FillDataObjects();
            this.meter = this.dataProvider.GetMeter();
            this.DismissWarningAdminPasswordCommand = new RelayCommand(this.DismissWarningAdminPasswordExecute);
        }

        private void DismissWarningAdminPasswordExecute(object obj)
        {
        }

        #endregion Constructors and Destructors

        #region Public Properties

        /// <summary>
        /// Gets DismissWarningAdminPasswordCommand.
        /// </summary>
        public ICommand DismissWarningAdminPasswordCommand { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether ViewModel contains uncommited changes.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            // Dirty if any register value changed or a user was activated or deactivated.
            get
            {
                // If something has changed return true.
                return this.writeValues.Any(valueInfo => valueInfo.HasChanged()) || this.ActiveStateChanged;
            }
        }

        /// <summary>
        /// Gets a value indicating whether ViewModel contains writeable values.
        /// </summary>
        public override bool ContainsWritableValues
        {
            get
            {
                // If anything writable was set, this screen can and should contain application bar buttons.
                return this.writeValues.Any(valueInfo => valueInfo.IsWritable);
            }
        }

        /// <summary>
        /// Gets or sets EnableUser.
        /// </summary>
        public ValueInfo EnableUser { get; set; }

        /// <summary>
        /// Gets or sets RequiredRegisterKeyChanges.
        /// </summary>
        public List<string> RequiredRegisterKeyChanges { get; set; }

        /// <summary>
        /// Gets or sets Users.
        /// </summary>
        public IList<MeterUser> Users
        {
            get
            {
                return this.users;
            }

            set
            {
                this.users = value;
                this.OnPropertyChanged("Users");
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns true if all required changes are done.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool AllRequiredChangesDone()
        {
            if (Users != null)
            {
                foreach (var meterUser in Users)
                {
                    // A user blocks completion only if its password key is listed in
                    // RequiredRegisterKeyChanges and its text still equals the value read at fill
                    // time. Users without a password, such as Display, are skipped. A null list
                    // means nothing is required.
                    if (meterUser != null 
                        && meterUser.Password != null
                        && RequiredRegisterKeyChanges != null
                        && RequiredRegisterKeyChanges.Contains(meterUser.Password.Key) 
                        && meterUser.Password.Value.ToString() == meterUser.InitialPasswordValue)
                    {
                        return false;
                    }
                }
            }

            // An empty or null user list counts as all changes done.
            return true;
        }

        /// <summary>
        /// Commits all unwritten changes into meter.
        /// </summary>
        public override void CommitChanges()
        {
            // prepare a list of keys to write
            var keysToWrite = this.writeValues.Where(x => x.IsValueInfoAvailable && (x.HasChanged() || x.Key == RegKey.REG_ENABLE_USER)).Select(x => x.Key).ToList();
            // Only users flagged IsPasswordChangeable are saved. Operator never sets the flag, so
            // its password is never saved here.
            foreach (var user in this.Users.Where(x => x.IsPasswordChangeable))
            {
                user.Password.Save();
            }

            // Save User enabled bit field seperate
            this.EnableUser.Value = this.BuildUserEnabledBitField();
            this.EnableUser.Save();
            // Cleared only after the bit field is saved, so ContainsUnwrittenChanges reports
            // activation edits until then.
            this.ActiveStateChanged = false;

            // write all changed keys at once into meter.
            this.meter.WriteValues(keysToWrite);
        }

        /// <summary>
        /// Starts data binding.
        /// </summary>
        /// <param name="userStoryName">
        /// The userStoryName.
        /// </param>
        public override void StartDataBinding(string userStoryName)
        {
            // init data provider with user story name
            this.dataProvider.StartDataBinding(userStoryName);

            // refill all meter values
            this.FillDataObjects();
        }

        #endregion Public Methods

        #region Methods

        /// <summary>
        /// This method builds the user enabled bit field in FlowGate500 format.
        /// </summary>
        /// <returns>
        /// The <see cref="ushort"/>.
        /// </returns>
        private ushort BuildUserEnabledBitField()
        {
            ushort returnUShort = 0;
            // Builds the enabled-user bit field: Maintenance sets bit 1, ServiceTechnician 2,
            // NORVATECMaintenance 4 and Calibration 8. For example, only Maintenance and Calibration
            // active gives 1 | 8 = 9. Display, Operator and AnyOwner have no bit here, so their
            // IsActive state never reaches this value.
            returnUShort = this.Users.Any(x => x.IsActive && x.InternalType == FlowGate500.Domain.Security.Users.Maintenance) ? (ushort)(1 | returnUShort) : returnUShort;
            returnUShort = this.Users.Any(x => x.IsActive && x.InternalType == FlowGate500.Domain.Security.Users.ServiceTechnician) ? (ushort)(2 | returnUShort) : returnUShort;
            returnUShort = this.Users.Any(x => x.IsActive && x.InternalType == FlowGate500.Domain.Security.Users.NORVATECMaintenance) ? (ushort)(4 | returnUShort) : returnUShort;
            returnUShort = this.Users.Any(x => x.IsActive && x.InternalType == FlowGate500.Domain.Security.Users.Calibration) ? (ushort)(8 | returnUShort) : returnUShort;

            return returnUShort;
        }

        /// <summary>
        /// This method fills our data!.
        /// </summary>
        private void FillDataObjects()
        {
            // if device is not null, fill the value objects
            if (this.meter != null)
            {
                this.PasswordUser1 = this.dataProvider.GetMeterValue(RegKey.REG_PASSWORD_USER_1);
                this.PasswordUser2 = this.dataProvider.GetMeterValue(RegKey.REG_PASSWORD_USER_2);
                this.PasswordUser3 = this.dataProvider.GetMeterValue(RegKey.REG_PASSWORD_USER_3);
                this.PasswordOwner1 = this.dataProvider.GetMeterValue(RegKey.REG_PASSWORD_OWNER_1);
                this.PasswordOwner2 = this.dataProvider.GetMeterValue(RegKey.REG_PASSWORD_OWNER_2);
                this.PasswordOwner3 = this.dataProvider.GetMeterValue(RegKey.REG_PASSWORD_OWNER_3);
                this.EnableUser = this.dataProvider.GetMeterValue(RegKey.REG_ENABLE_USER);

                // add valuesinto the commit list
                this.writeValues.Add(this.PasswordUser1);
                this.writeValues.Add(this.PasswordUser2);
                this.writeValues.Add(this.PasswordUser3);
                this.writeValues.Add(this.PasswordOwner1);
                this.writeValues.Add(this.PasswordOwner2);
                this.writeValues.Add(this.PasswordOwner3);
                this.writeValues.Add(this.EnableUser);

                // build userlist
                var availableUsers = this.meter.GetAvailableUsers(false);
                this.Users = new List<MeterUser>();
                // The order here fixes the order on screen. Each user is tied to one password
                // register: Operator to user 1, Maintenance to user 2, ServiceTechnician to user
                // 3, AnyOwner to owner 1, NORVATECMaintenance to owner 2 and Calibration to owner 3.
                this.Users.Add(new MeterUser { IsActive = availableUsers.Contains(FlowGate500.Domain.Security.Users.Display), Password = null, InternalType = FlowGate500.Domain.Security.Users.Display, IsDeactivatable = false, IsPasswordChangeable = false });
                // InitialPasswordValue keeps the text read now. AllRequiredChangesDone compares
                // against it to tell whether a password was actually changed.
                this.Users.Add(new MeterUser { IsActive = availableUsers.Contains(FlowGate500.Domain.Security.Users.Operator), Password = this.PasswordUser1, InternalType = FlowGate500.Domain.Security.Users.Operator, IsDeactivatable = false, InitialPasswordValue = this.PasswordUser1.Value.ToString() });
                this.Users.Add(new MeterUser { IsActive = availableUsers.Contains(FlowGate500.Domain.Security.Users.Maintenance), Password = this.PasswordUser2, InternalType = FlowGate500.Domain.Security.Users.Maintenance, IsDeactivatable = true, IsPasswordChangeable = true, InitialPasswordValue = this.PasswordUser2.Value.ToString() });
                this.Users.Add(new MeterUser { IsActive = availableUsers.Contains(FlowGate500.Domain.Security.Users.ServiceTechnician), Password = this.PasswordUser3, InternalType = FlowGate500.Domain.Security.Users.ServiceTechnician, IsDeactivatable = true, IsPasswordChangeable = true, InitialPasswordValue = this.PasswordUser3.Value.ToString() });
                this.Users.Add(new MeterUser { IsActive = availableUsers.Contains(FlowGate500.Domain.Security.Users.AnyOwner), Password = this.PasswordOwner1, InternalType = FlowGate500.Domain.Security.Users.AnyOwner, IsDeactivatable = false, IsPasswordChangeable = true, InitialPasswordValue = this.PasswordOwner1.Value.ToString() });
                this.Users.Add(new MeterUser { IsActive = availableUsers.Contains(FlowGate500.Domain.Security.Users.NORVATECMaintenance), Password = this.PasswordOwner2, InternalType = FlowGate500.Domain.Security.Users.NORVATECMaintenance, IsDeactivatable = true, IsPasswordChangeable = true, InitialPasswordValue = this.PasswordOwner2.Value.ToString() });
                this.Users.Add(new MeterUser { IsActive = availableUsers.Contains(FlowGate500.Domain.Security.Users.Calibration), Password = this.PasswordOwner3, InternalType = FlowGate500.Domain.Security.Users.Calibration, IsDeactivatable = true, IsPasswordChangeable = true, InitialPasswordValue = this.PasswordOwner3.Value.ToString() });

                // Subscribe to MeterUserChanges
                foreach (var item in this.Users)
                {
                    // Any IsActive change on a user marks the screen dirty. That flag is needed
                    // because activation is not tracked by any ValueInfo in writeValues.
                    item.PropertyChanged += this.User_PropertyChanged;
                }

                this.OnPropertyChanged("Users");
            }
        }
        /// <summary>
        /// Only IsActive matters here. Password edits are tracked through the ValueInfo change
        /// state instead.
        /// </summary>
        private void User_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsActive")
            {
                this.ActiveStateChanged = true;
            }
        }
        #endregion Methods
    }
}
