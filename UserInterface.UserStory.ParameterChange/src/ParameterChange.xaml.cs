/*
 * Hosts the parameter-modification screen, which shows either a tiles preview or one child editor
 * (an IView) inside PanelSetupDetail. DisplayChildView puts an editor in the panel and pushes
 * navigation entry 1, and DisplayTilesPreview takes it out again. The change-state properties read
 * straight from the current child view. Close, WriteToDevice and CloseTilesPreview show overlay
 * dialogs whose returned button index picks the next step: return to the preview, write to the
 * device, restart the application or navigate home.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.Trace;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Reports;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.UserStory.ViewModel;
using Norvatec.FlowGate500.UI.ParameterModification.ViewModels;
using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;
using System.Windows.Forms;
using System.Diagnostics;
using MigraDocCore.DocumentObjectModel;
using ViewBase = Norvatec.FlowGate500.UserInterface.UserStory.Base.ViewBase;


namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for ParameterChange.xaml
    /// </summary>
    public partial class ParameterChange : ViewBase, IView
    {
        #region Constructors

        /// <summary>
        /// Wires the toolbar buttons to the command properties; UserStoryLoaded later makes this
        /// instance the DataContext.
        /// </summary>
        public ParameterChange(MeterViewModel meterViewModel)
            : base(meterViewModel, "PARAMETER MODIFICATION")
        {
            InitializeComponent();
            this.MeterViewModel = meterViewModel;
            this.ContinuousReadKeys = new List<String>();
            viewModel = new ParameterChangeViewModel();
            this.SetupCommandToolbar.ToolbarAFunction1 = this.ChangeConfigModeCommand;

            this.SetupCommandToolbar.FinishFunction1 = this.WriteToDeviceCommand;
            this.SetupCommandToolbar.FinishFunction3 = this.CloseCommand;
            this.SetupCommandToolbar.ToolbarAFunction1ButtonHeader = ParameterChangeText.ToolBarButtonChangeConfigMode;
            this.SetupCommandToolbar.FinishFunction1ButtonHeader = ParameterChangeText.ToolBarButtonWriteToDevice;
            this.SetupCommandToolbar.FinishFunction3ButtonHeader = ParameterChangeText.ToolBarButtonClose;
            this.UserStoryName = "ParameterChange";
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Each read returns a new converter instance, so bindings do not share converter state.
        /// </summary>
        public static DecToHexConverter CrcConverter
        {
            get
            {
                return new DecToHexConverter();
            }
        }

        public static FirmwareVersionConverter FirmwareVersionConverter
        {
            get
            {
                return new FirmwareVersionConverter();
            }
        }

        public static StringToDateConverter StringToDateConverter
        {
            get
            {
                return new StringToDateConverter();
            }
        }

        /// <summary>
        /// Each read builds a new RelayCommand; both execution and availability come from the meter
        /// view model.
        /// </summary>
        public RelayCommand ChangeConfigModeCommand
        {
            get
            {
                return new RelayCommand(param => this.MeterViewModel.ExecuteChangeConfigMode(), this.MeterViewModel.CanExecuteChangeConfigMode);
            }
        }

        public RelayCommand CloseCommand
        {
            get
            {
                return new RelayCommand(param => this.Close(), CanExecuteClose);
            }
        }

        /// <summary>
        /// This property and the three after it read from childView, so they need an editor to be
        /// displayed first.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                return this.childView.ContainsUnwrittenChanges;
            }
        }

        public override bool ContainsWritableValues
        {
            get
            {
                return this.childView.ContainsWritableValues;
            }
        }

        public bool HasValidationErrors
        {
            get
            {
                return this.childView.HasValidationErrors;
            }
        }

        public bool RequiresRestart
        {
            get
            {
                return this.childView.RequiresRestart;
            }
        }

        public RelayCommand WriteToDeviceCommand
        {
            get
            {
                return new RelayCommand(param => this.WriteToDevice(), CanExecuteWriteToDevice);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Puts the child editor away, asking the user first when unwritten writable changes exist.
        /// </summary>
        public void Close()
        {
            // Lets the editor finish first, e.g. the communication test offers to end test mode.
            this.childView.Stop();

            // The check that includes validation errors must come first, because the next branch's
            // condition is also true in that case. With errors, writing is not offered: button 0
            // closes anyway and any other result cancels.
            if (ContainsUnwrittenChanges && ContainsWritableValues && HasValidationErrors)
            {
                this.OverlayDialog.Visibility = System.Windows.Visibility.Visible;
                int result = this.OverlayDialog.ShowMessageScreen(ParameterChangeText.DialogMessageUnwrittenChangesWithValidationErrors, MessageType.YesNoOption, ParameterChangeText.DialogButtonCloseAnyway, ParameterChangeText.DialogButtonCancel, "", "", null);
                if (result == 0)
                {
                    this.OverlayDialog.Visibility = System.Windows.Visibility.Hidden;
                    DisplayTilesPreview();
                }
                else
                {
                    return;
                }
            }
            else if (ContainsUnwrittenChanges && ContainsWritableValues)
            {
                this.OverlayDialog.Visibility = System.Windows.Visibility.Visible;
                // Button 0 closes without writing, 1 writes and closes, 2 cancels.
                int result = this.OverlayDialog.ShowMessageScreen(ParameterChangeText.DialogMessageUnwrittenChanges, MessageType.YesNoOption, ParameterChangeText.DialogButtonCloseAnyway, ParameterChangeText.DialogButtonWriteAndClose, ParameterChangeText.DialogButtonCancel, "", null);
                if (result == 0)
                {
                    this.OverlayDialog.Visibility = System.Windows.Visibility.Hidden;
                    DisplayTilesPreview();
                }
                else if (result == 1)
                {
                    // SaveAndClose writes and then calls Close again, so the dialog comes back if
                    // the child still reports unwritten changes after the write.
                    SaveAndClose();
                }
                else if (result == 2)
                {
                    return;
                }
            }
            else
            {
                DisplayTilesPreview();
            }
        }

        /// <summary>
        /// Leaves the screen for home. If config mode is still on, button 0 leaves it on, button 1
        /// turns it off first, and any other result stays here.
        /// </summary>
        public void CloseTilesPreview()
        {
            if (viewModel.ConfigModeEnabled)
            {
                this.OverlayDialog.Visibility = System.Windows.Visibility.Visible;
                int result = this.OverlayDialog.ShowMessageScreen(ParameterChangeText.DialogMessageConfigModeStillEnabled, MessageType.YesNoOption, ParameterChangeText.DialogButtonCloseAnyway, ParameterChangeText.DialogButtonDeactivateConfigModeAndClose, ParameterChangeText.DialogButtonCancel, "", null);
                if (result == 0)
                {
                    this.OverlayDialog.Visibility = System.Windows.Visibility.Hidden;
                }
                else if (result == 1)
                {
                    viewModel.DeactivateConfigMode();
                }
                else
                {
                    return;
                }
            }

            InvokeNavigateToHome(this, null);
        }

        public override void CommitChanges()
        {
            this.childView.CommitChanges();
        }

        /// <summary>
        /// Shows the toolbar, hides the preview, adds the editor to the panel and pushes its title
        /// as navigation entry 1.
        /// </summary>
        public void DisplayChildView(IView editControl, String childViewTitle)
        {
            this.SetupCommandToolbar.Visibility = System.Windows.Visibility.Visible;
            this.TilesPreview.Visibility = System.Windows.Visibility.Hidden;

            this.childView = editControl;

            // DisplayTilesPreview removes the panel child at index 0, so it expects this editor to
            // be the only child.
            PanelSetupDetail.Children.Add(this.childView as UIElement);
            OnNavigationStackAdd(new ViewNavigationEventArgs() { Index = 1, Title = childViewTitle });
        }

        /// <summary>
        /// Builds the report as a MigraDoc document and shows it in the report preview screen.
        /// </summary>
        public void GenerateDataBook()
        {
            ParameterChangeReport report = new ParameterChangeReport();
            Document doc = report.CreateDocument();

            this.ParameterChangeReportScreen.SetDocument(doc, DocumentPreviewWindow.Doctype.DataBook, "DatabookReport", 0);

            this.ParameterChangeReportScreen.Visibility = System.Windows.Visibility.Visible;
        }

        private bool CanExecuteClose(object obj)
        {
            // Close is available only while an editor is shown instead of the tiles preview.
            return this.TilesPreview.Visibility != System.Windows.Visibility.Visible ? true : false;
        }

        private bool CanExecuteWriteToDevice(object obj)
        {
            // The null check comes first, so the delegating properties are not read while no
            // editor exists.
            return childView != null && ContainsWritableValues && ContainsUnwrittenChanges && !HasValidationErrors;
        }

        private void DisplayTilesPreview()
        {
            this.SetupCommandToolbar.Visibility = System.Windows.Visibility.Hidden;
            this.TilesPreview.Visibility = System.Windows.Visibility.Visible;
            PanelSetupDetail.Children.RemoveAt(0);
            OnNavigationStackRemove(new ViewNavigationEventArgs() { Index = 1 });
        }

        /// <summary>
        /// Disposes the settings service, starts a new instance of the application, then asks the
        /// current main window to close.
        /// </summary>
        private void RestartApplication()
        {
            AppSettingsService.Dispose();
            System.Windows.Forms.Application.Restart();
            Process.GetCurrentProcess().CloseMainWindow();
        }

        private void SaveAndClose()
        {
            WriteToDevice();
            Close();
        }

        /// <summary>
        /// Setting DataContext to this lets the XAML bind to the commands and converter properties
        /// declared here.
        /// </summary>
        private void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = this;
            this.OverlayDialog.Visibility = Visibility.Hidden;
        }

        private void WriteToDevice()
        {
            // Changes are committed before the restart check, so choosing Cancel keeps them
            // written but leaves the application running.
            childView.CommitChanges();

            if (RequiresRestart)
            {
                this.OverlayDialog.Visibility = System.Windows.Visibility.Visible;
                // Button 0 restarts the application; any other result continues without a restart.
                int result = this.OverlayDialog.ShowMessageScreen(ParameterChangeText.DialogMessageRequiresRestart, MessageType.YesNoOption, ParameterChangeText.DialogButtonRestart, null, ParameterChangeText.DialogButtonCancel, "", null);
                if (result == 0)
                {
                    RestartApplication();
                }
            }
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Null until DisplayChildView assigns the displayed editor.
        /// </summary>
        private IView childView;
        /// <summary>
        /// Created in the constructor and used only for the config-mode check and its deactivation.
        /// </summary>
        private ParameterChangeViewModel viewModel;

        #endregion Fields
    }
}
