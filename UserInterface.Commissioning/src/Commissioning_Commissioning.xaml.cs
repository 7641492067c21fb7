using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UI.Commissioning.ViewModel;
using Norvatec.FlowGate500.UserInterface.Commissioning.Resources;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Reports;
using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;
using ViewBase = Norvatec.FlowGate500.UserInterface.UserStory.Base.ViewBase;

namespace Norvatec.FlowGate500.UserInterface.Commissioning
{
    /// <summary>
    ///     Interaction logic for Commissioning.xaml
    /// </summary>
    public partial class Commissioning : ViewBase, IView
    {
        #region Attributes

        /// <summary>
        ///     The user story name.
        /// </summary>
        private readonly string userStoryName = "Commissioning";

        /// <summary>
        ///     The data book command.
        /// </summary>
        public RelayCommand DataBookCommand;

        /// <summary>
        /// The last index
        /// </summary>
        private int lastIndex = -1;

        /// <summary>
        /// The visited tab indices
        /// </summary>
        private static List<int> visitedTabIndices = new List<int>();
        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="Commissioning" /> class.
        /// </summary>
        public Commissioning()
        {
            InitializeComponent();

            // Standard Parameters for UserStory
            Title = CommissioningText.CommissioningTitle;

            // Every listed role may open this screen; any other role is refused by the base class.
            AccessGrantedForRoles = new List<UserRole>()
            {
                UserRole.Customer,
                UserRole.Norvatec,
                UserRole.Service,
                UserRole.Operator
            };

            // RelayCommands to navigate between UserStories
            CloseCommand = new RelayCommand(param => Close(), CanExecuteClose);
            WriteToDeviceCommand = new RelayCommand(param => WriteToDevice(), CanExecuteWriteToDevice);

            // Navigation buttons
            PreviousCommand = new RelayCommand(param => PreviousExecuted(), CanExecutePrevious);
            NextCommand = new RelayCommand(param => NextExecuted(), CanExecuteNext);
            // The data book is always executable, but its button only gets a header on the last
            // tab.
            DataBookCommand = new RelayCommand(param => DataBookExecuted(), CanExecuteDataBook);

            //Set commands
            SetupCommandToolbar.FinishFunction1ButtonHeader = CommissioningText.ButtonPrevious;
            // Toolbar slots are 1 = Previous, 2 = data book, 3 = Next (swapped for Write to device
            // on the last tab) and 5 = Close.
            SetupCommandToolbar.FinishFunction1 = PreviousCommand;

            SetupCommandToolbar.FinishFunction3ButtonHeader = CommissioningText.ButtonNext;
            SetupCommandToolbar.FinishFunction3 = NextCommand;

            // The command is set now, but slot 2 has no header until the last tab is selected.
            SetupCommandToolbar.FinishFunction2 = DataBookCommand;

            SetupCommandToolbar.FinishFunction5ButtonHeader = CommissioningText.ButtonClose;
            SetupCommandToolbar.FinishFunction5 = CloseCommand;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the close command.
        /// </summary>
        /// <value>
        ///     The close command.
        /// </value>
        public RelayCommand CloseCommand { get; set; }


        /// <summary>
        /// Gets a value indicating whether [contains unwritten changes].
        /// </summary>
        /// <value>
        /// <c>true</c> if [contains unwritten changes]; otherwise, <c>false</c>.
        /// </value>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                // Unlike HasValidationErrors, this scans the children of every tab, so an edit
                // made on an earlier tab still counts.
                foreach (ChildViewBase c in UIHelper.FindChildren<ChildViewBase>(Tabs))
                {
                    if (c.ContainsUnwrittenChanges)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [contains writable values].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [contains writable values]; otherwise, <c>false</c>.
        /// </value>
        public override bool ContainsWritableValues
        {
            get
            {
                return UIHelper.FindChildren<ChildViewBase>(Tabs).Any(x => x.ContainsWritableValues);
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [alarm settings is enabled].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [alarm settings is enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsAlarmSettingsEnabled
        {
            get
            {
                return this.CheckTabIsAccessible("AlarmSettingsTab");
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [is communication enabled].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [is communication enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsCommunicationEnabled
        {
            get
            {
                return this.CheckTabIsAccessible("CommunicationTab");
            }
        }


        /// <summary>
        ///     Gets a value indicating whether [is identification device information enabled].
        /// </summary>
        public bool IsIdentificationDeviceInfoEnabled
        {
            get
            {
                return this.CheckTabIsAccessible("IdentificationDeviceInfoTab");
            }
        }


        /// <summary>
        ///     Gets a value indicating whether [is reset counters enabled].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [is reset counters enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsResetCountersEnabled
        {
            get
            {
                return this.CheckTabIsAccessible("ResetCountersTab");
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [is system settings user management enabled].
        /// </summary>
        public bool IsSystemSettingsUserManagementEnabled
        {
            get
            {
                return this.CheckTabIsAccessible("SystemSettingsUserManagementTab");
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [is volume conversion enabled].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [is volume conversion enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsVolumeConversionEnabled
        {
            get
            {
                return this.CheckTabIsAccessible("VolumeConversionTab");
            }
        }

        /// <summary>
        ///     Gets or sets the write to device command.
        /// </summary>
        public RelayCommand WriteToDeviceCommand { get; set; }



        /// <summary>
        ///     Gets or sets the next command.
        /// </summary>
        /// <value>
        ///     The next command.
        /// </value>
        protected RelayCommand NextCommand { get; set; }

        /// <summary>
        ///     Gets or sets the previous command.
        /// </summary>
        /// <value>
        ///     The previous command.
        /// </value>
        protected RelayCommand PreviousCommand { get; set; }
        #endregion

        #region Methods


        /// <summary>
        ///     This passes the changes to device. The ViewModel class does something with it.
        /// </summary>
        public override void CommitChanges()
        {
            ViewModel.CommitChanges();

            // The ViewModel is committed first, then only the children of the selected tab.
            // Children of other tabs are committed when their tab is left.
            foreach (ChildViewBase c in UIHelper.FindChildren<ChildViewBase>((TabItem)Tabs.SelectedItem))
            {
                c.CommitChanges();
            }
        }

        /// <summary>
        ///     Starts the data binding for all child views of the tabs.
        /// </summary>
        public override void StartDataBinding(string userStoryName)
        {
            base.StartDataBinding(userStoryName);
            foreach (ChildViewBase c in
                UIHelper.FindChildren<ChildViewBase>(Tabs))
            {
                c.StartDataBinding(userStoryName);
            }
        }

        /// <summary>
        ///     Checks the can execute of close Button.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        private bool CanExecuteClose(object obj)
        {
            return true;
        }

        /// <summary>
        ///     Checks the can execute of next Button.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        private bool CanExecuteNext(object obj)
        {
            // Next is disabled while the current tab has validation errors.
            return !HasValidationErrors && this.GetNextAvailableTabIndex(Tabs.SelectedIndex) >= 0;
        }

        /// <summary>
        ///     Checks the can execute of previous Button.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        private bool CanExecutePrevious(object obj)
        {
            // Previous is disabled on the first tab and while the current tab has validation
            // errors.
            return !HasValidationErrors && Tabs.SelectedIndex > 0;
        }

        /// <summary>
        ///     Checks the can execute of writeToDevice Button.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        private bool CanExecuteWriteToDevice(object obj)
        {
            // Writing needs a writable child, an unwritten change on any tab, and no validation
            // errors on the current tab.
            return this.ContainsWritableValues && this.ContainsUnwrittenChanges && !this.HasValidationErrors;
        }

        /// <summary>
        ///     Checks the can execute of data book.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        private bool CanExecuteDataBook(object obj)
        {
            return true;
        }

        /// <summary>
        ///     Gets a value indicating whether [has validation errors].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [has validation errors]; otherwise, <c>false</c>.
        /// </value>
        public override bool HasValidationErrors
        {
            get
            {
                // Only the selected tab is checked, so errors on other tabs do not block
                // navigation, writing or closing.
                return
                    UIHelper.FindChildren<ChildViewBase>((TabItem)Tabs.SelectedItem).Any(x => x.HasValidationErrors);
            }
        }

        /// <summary>
        /// Checks the tab is accessible.
        /// </summary>
        /// <param name="tabName">Name of the tab.</param>
        /// <returns></returns>
        private bool CheckTabIsAccessible(string tabName)
        {
            int tabIdx = GetTabIndex(tabName);

            // An unknown tab name gives index -1 from GetTabIndex.
            if (visitedTabIndices.Contains(tabIdx))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Closes this instance.
        /// </summary>
        private void Close()
        {
            // With validation errors, only "close anyway" (result 0) and cancel are offered;
            // writing is not possible. Child bindings are stopped only when the screen is left.
            if (this.ContainsUnwrittenChanges && this.ContainsWritableValues && this.HasValidationErrors)
            {
                this.OverlayDialog.Visibility = Visibility.Visible;
                int dialogResult = this.OverlayDialog.ShowMessageScreen(ParameterChangeText.DialogMessageUnwrittenChangesWithValidationErrors, MessageType.Warning, ParameterChangeText.DialogButtonCloseAnyway, ParameterChangeText.DialogButtonCancel);
                if (dialogResult == 0)
                {
                    this.OverlayDialog.Visibility = Visibility.Collapsed;

                    this.StopChildDataBinding();
                    this.InvokeNavigateToHome(this, null);
                }

                return;
            }
            else if (this.ContainsUnwrittenChanges && this.ContainsWritableValues)
            {
                this.OverlayDialog.Visibility = Visibility.Visible;
                // Result 0 closes without writing. Result 1 commits and then navigates home.
                int dialogResult = this.OverlayDialog.ShowMessageScreen(ParameterChangeText.DialogMessageUnwrittenChanges, MessageType.Warning, ParameterChangeText.DialogButtonCloseAnyway, ParameterChangeText.DialogButtonWriteAndClose, ParameterChangeText.DialogButtonCancel);
                if (dialogResult == 0)
                {
                    this.OverlayDialog.Visibility = Visibility.Collapsed;

                    this.StopChildDataBinding();
                    this.InvokeNavigateToHome(this, null);
                }
                else if (dialogResult == 1)
                {
                    this.CommitChanges();
                    this.StopChildDataBinding();
                    this.InvokeNavigateToHome(this, null);
                }
                
                return;
            }

            // Reached only when there is nothing writable left unwritten, so no prompt is shown.
            this.StopChildDataBinding();
            this.InvokeNavigateToHome(this, null);
        }

        /// <summary>
        ///     Stops the data binding of all child views of the tabs.
        /// </summary>
        private void StopChildDataBinding()
        {
            // Stop Data Binding
            foreach (ChildViewBase c in UIHelper.FindChildren<ChildViewBase>(Tabs))
            {
                c.Stop();
            }
        }

        /// <summary>
        /// Gets the index of the tab.
        /// </summary>
        /// <param name="tabName">Name of the tab.</param>
        /// <returns></returns>
        private int GetTabIndex(string tabName)
        {
            for (int i = 0; i < this.Tabs.Items.Count; ++i)
            {
                if (((TabItem)this.Tabs.Items[i]).Name == tabName)
                {
                    return i;
                }
            }

            // -1 when no tab carries this x:Name, for example after a tab is renamed in the XAML.
            return -1;
        }

        /// <summary>
        /// Gets the index of the next available tab.
        /// </summary>
        /// <param name="index">The index.</param>
        private int GetNextAvailableTabIndex(int index)
        {
            for (int i = index + 1; i < this.Tabs.Items.Count; ++i)
            {
                // Tabs that are Collapsed or Hidden are skipped by Next navigation. -1 is returned
                // when no later tab is visible.
                if (((TabItem)this.Tabs.Items[i]).Visibility == Visibility.Visible)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets the index of the previous available tab.
        /// </summary>
        /// <param name="index">The index.</param>
        private int GetPreviousAvailableTabIndex(int index)
        {
            for (int i = index - 1; i >= 0; i--)
            {
                // Hidden tabs are skipped going backwards as well. -1 is returned when no earlier
                // tab is visible.
                if (((TabItem)this.Tabs.Items[i]).Visibility == Visibility.Visible)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        ///     Nexts the executed.
        /// </summary>
        private void NextExecuted()
        {
            // The current tab is committed before its bindings are stopped, so the values typed in
            // are still read from the controls.
            this.CommitChanges();

            // Stop Data Binding
            foreach (ChildViewBase c in UIHelper.FindChildren<ChildViewBase>((TabItem)Tabs.SelectedItem))
            {
                c.Stop();
            }

            this.Tabs.SelectedIndex = this.GetNextAvailableTabIndex(Tabs.SelectedIndex) < Tabs.Items.Count
                                          ? this.GetNextAvailableTabIndex(Tabs.SelectedIndex)
                                          : Tabs.SelectedIndex;
        }

        /// <summary>
        ///     Previouses the executed.
        /// </summary>
        private void PreviousExecuted()
        {
            // Same order as Next: commit first, then stop the bindings of the tab being left.
            this.CommitChanges();

            // Stop Data Binding
            foreach (ChildViewBase c in UIHelper.FindChildren<ChildViewBase>((TabItem)Tabs.SelectedItem))
            {
                c.Stop();
            }

            // On the first tab the index stays at 0.
            this.Tabs.SelectedIndex = Tabs.SelectedIndex > 0 ? this.GetPreviousAvailableTabIndex(Tabs.SelectedIndex) : 0;
        }


        /// <summary>
        /// Handles the OnSelectionChanged event of the Tabs control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void Tabs_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so combo boxes and lists inside the
            // child views also raise it here. Only a change whose removed item is a TabItem is
            // treated as leaving a tab. The first selection at load has no removed item, so
            // nothing is committed then.
            if (e.RemovedItems != null && e.RemovedItems.Count > 0 && e.RemovedItems[0] is TabItem)
            {
                var hasError = UIHelper.FindChildren<ChildViewBase>((TabItem)e.RemovedItems[0]).Any(x => x.HasValidationErrors);

                if (!hasError)
                {
                    foreach (ChildViewBase c in UIHelper.FindChildren<ChildViewBase>((TabItem)e.RemovedItems[0]))
                    {
                        // Leaving a valid tab commits its children. CommitChanges itself only
                        // reaches the selected tab, so this is how the other tabs get saved.
                        c.CommitChanges();
                    }

                    this.lastIndex = Tabs.SelectedIndex;
                }
                else
                {
                    // The tab being left is invalid, so the selection goes back to lastIndex, or to
                    // the tab being left while lastIndex is still -1. This raises SelectionChanged
                    // again. lastIndex starts at -1 and is only set after a valid leave.
                    this.Tabs.SelectedIndex = this.lastIndex >= 0 ? this.lastIndex : this.Tabs.Items.IndexOf(e.RemovedItems[0]);
                }
            }


            // visitedTabIndices is static, so a tab visited once stays accessible for every later
            // Commissioning instance in the same process.
            if (!visitedTabIndices.Contains(Tabs.SelectedIndex))
            {
                visitedTabIndices.Add(Tabs.SelectedIndex);
            }

            // Only the last tab (Diagnosis) shows the data book button and turns Next into Write
            // to device. The header test means this only happens while slot 2 is empty or already
            // shows the data book text.
            if (Tabs.SelectedIndex == Tabs.Items.Count - 1
                && (string.IsNullOrEmpty(SetupCommandToolbar.FinishFunction2ButtonHeader)
                    || CommissioningText.ButtonDataBook.Equals(SetupCommandToolbar.FinishFunction2ButtonHeader)))
            {
                SetupCommandToolbar.FinishFunction2ButtonHeader = CommissioningText.ButtonDataBook;
                SetupCommandToolbar.FinishFunction3ButtonHeader = CommissioningText.ButtonWriteToDevice;
                SetupCommandToolbar.FinishFunction3 = WriteToDeviceCommand;
            }
            else
            {
                // Any other tab clears the data book header and gives slot 3 back to NextCommand.
                SetupCommandToolbar.FinishFunction2ButtonHeader = string.Empty;
                SetupCommandToolbar.FinishFunction3ButtonHeader = CommissioningText.ButtonNext;
                SetupCommandToolbar.FinishFunction3 = NextCommand;
            }

            // The Is...Enabled getters read visitedTabIndices, so bindings only see a newly
            // visited tab after these notifications.
            this.OnPropertyChanged("IsSystemSettingsUserManagementEnabled");
            this.OnPropertyChanged("IsIdentificationDeviceInfoEnabled");
            this.OnPropertyChanged("IsAlarmSettingsEnabled");
            this.OnPropertyChanged("IsCommunicationEnabled");
            this.OnPropertyChanged("IsVolumeConversionEnabled");
            this.OnPropertyChanged("IsResetCountersEnabled");
        }

        /// <summary>
        ///     Called when [loaded].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            // Order matters: the ViewModel binds first, then every child view, and only then is
            // binding finalized. After that the device is switched to config mode.
            ViewModel.StartDataBinding(userStoryName);
            StartDataBinding(userStoryName);
            ViewModel.FinalizeDataBinding();
            
            ViewModel.ChangeToConfigMode();
        }

        /// <summary>
        ///     Called when [unloaded].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void UserStoryUnloaded(object sender, RoutedEventArgs e)
        {
            // Stop Data Binding
            foreach (ChildViewBase c in UIHelper.FindChildren<ChildViewBase>((TabItem)Tabs.SelectedItem))
            {
                // Only the selected tab's children are stopped here. The other tabs were stopped
                // when they were left.
                c.Stop();
            }

            ViewModel.ClearDataBinding();
            // This reverses Loaded: bindings are cleared before the device goes back to normal
            // mode.
            ViewModel.ChangeToNormalMode();
        }

        /// <summary>
        ///     Writes to device.
        /// </summary>
        private void WriteToDevice()
        {
            // Writing to the device is the same commit as a tab change: the ViewModel plus the
            // selected tab's children.
            this.CommitChanges();
        }

        /// <summary>
        /// Executes the data book.
        /// </summary>
        private void DataBookExecuted()
        {
            ParameterChangeReport report = new ParameterChangeReport();
            var doc = report.CreateDocument();
            // The device serial must convert to an int here; otherwise Convert.ToInt32 throws and
            // no preview is shown.
            this.DataBookPreview.SetDocument(doc, DocumentPreviewWindow.Doctype.DataBook, "DataBookPreview", Convert.ToInt32(this.ViewModel.Meter.GetDeviceSerial().Value));
            this.DataBookPreview.Visibility = Visibility.Visible;
        }

        #endregion
    }
}
