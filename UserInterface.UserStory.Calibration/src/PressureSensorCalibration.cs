/*
 * Code-behind for the pressure sensor calibration screen. It wires a command toolbar and XAML
 * command bindings to a PressureSensorCalibrationViewModel, and asks for confirmation in a message
 * screen before adjusting, resetting or removing rows. Recording is a toggle whose state is the
 * inherited IsBusy flag. While a recording runs, closing and single-value capture are disabled,
 * and the toolbar button shows the elapsed time pushed from the view model's MeasurementUpdated
 * event. Data binding starts when the view loads and is cleared when it unloads. The report action
 * collects a date and customer through a fill-in dialog, builds a MigraDoc document from the view
 * model and shows it in an embedded preview.
 */
namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using MigraDocCore.DocumentObjectModel;
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer;
    using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
    using Norvatec.FlowGate500.UserInterface.UserStory.Base;
    using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Reports;
    using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase.Annotations;

    /// <summary>
    /// Calibration of the pressure sensor.
    /// </summary>
    public sealed partial class PressureSensorCalibration : INotifyPropertyChanged
    {
        /// <summary>
        /// Tag passed to the report fill-in dialog in CreateReportExecuted.
        /// </summary>
        private const string KeyMsgTagCalibrationReportPreview = "MsgCalibrationReportPreview";

        /// <summary>
        /// Backing field for RecordCommandToggle; the same command instance is also installed as
        /// the second function of toolbar B.
        /// </summary>
        private ICommand recordCommandToggle;

        /// <summary>
        /// Name handed to the view model when binding starts on load; the constructor also assigns
        /// it to the inherited UserStoryName.
        /// </summary>
        private string userStoryName = "PressureSensorCalibration";

        /// <summary>
        /// Initializes a new instance of the <see cref="PressureSensorCalibration"/> class.
        /// </summary>
        public PressureSensorCalibration()
        {
            InitializeComponent();
            Title = CalibrationText.TitlePressureCalibration;
            UserStoryName = userStoryName;
            // Must run after InitializeComponent, because it writes to the CommandToolBar element
            // created from the XAML and looks up button styles with FindResource.
            InitializeCommandToolBar();
            // ViewModel is assigned while InitializeComponent connects the XAML, so this check
            // must stay after it. Only relative sensors (type 1, gauge) show the offset display;
            // otherwise its visibility is left as the XAML sets it.
            if (Convert.ToInt32(ViewModel.PressureSensorType.Value) == 1)
            {
                PressureSensorOffset.Visibility = Visibility.Visible;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override bool ContainsUnwrittenChanges
        {
            get
            {
                return true;
            }
        }

        public override bool ContainsWritableValues
        {
            get
            {
                return true;
            }
        }

        public ICommand RecordCommandToggle
        {
            get
            {
                return recordCommandToggle;
            }
            set
            {
                // Skips notification when the same command is assigned again, so bindings refresh
                // only on a real change.
                if (Equals(value, recordCommandToggle))
                {
                    return;
                }

                recordCommandToggle = value;
                OnPropertyChanged("RecordCommandToggle");
            }
        }

        public override void CommitChanges()
        {
        }

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override void StartDataBinding(string userStoryName)
        {
            // Begins and then finalizes binding, in that order, for the given name;
            // UserStoryLoaded calls this with userStoryName.
            ViewModel.StartDataBinding(userStoryName);
            ViewModel.FinalizeDataBinding();
        }

        private void AdjustCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enablement comes from the view model's Adjust command, with null as its parameter.
            e.CanExecute = ViewModel.Adjust.CanExecute(null);
        }

        private void AdjustExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Buttons are listed Cancel then OK, and only a result of 1 runs the adjustment; the
            // remove and reset handlers list OK first and act on 0.
            int result = MessageScreen.ShowMessageScreen(
                CalibrationText.MessagePressureSensorAdjust,
                MessageType.Question,
                CalibrationText.MsgBoxButtonCancel,
                CalibrationText.MsgBoxButtonOK,
                string.Empty,
                string.Empty,
                null);
            if (result == 1)
            {
                ViewModel.Adjust.Execute(null);
            }

            // Marked handled whether or not the user confirmed, so the routed command is not
            // passed further up the element tree.
            e.Handled = true;
        }

        private void CalibrationPointsGridOnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Raised while a cell edit is ending, before the edited value is committed to the
            // bound item; the view model is notified without the event arguments.
            ViewModel.OnCalibrationPointsEditEnding();
        }

        private bool CloseCanExecute(object obj)
        {
            // Closing is blocked while a recording runs, since IsBusy stays true from start until
            // stop.
            return !IsBusy;
        }

        private void CloseExecuted()
        {
            InvokeEscape(this, EventArgs.Empty);
        }

        private bool CreateReportCanExecute(object obj)
        {
            return true;
        }

        private void CreateReportExecuted()
        {
            // Entries alternate label and default value: the calibration date label with the
            // current local date and time, then the customer label with an empty default.
            List<string> fillInValues = new List<string>();
            fillInValues.Add(CalibrationText.FillInRepHeadCalibrationDate);
            fillInValues.Add(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            fillInValues.Add(CalibrationText.FillInCustomer);
            fillInValues.Add(string.Empty);

            int result = CalibrationReportFillIn.ShowDialogFillIn(
                CalibrationText.FillInReportHead,
                CalibrationText.MsgBoxButtonCancel,
                CalibrationText.MsgBoxButtonOK,
                string.Empty,
                KeyMsgTagCalibrationReportPreview,
                500,
                200,
                180,
                28,
                false,
                false,
                fillInValues);
            // Only a result of 1 (OK, listed second) builds the report; any other result leaves
            // the preview hidden.
            if (result == 1)
            {
                // The strings read back from the dialog after confirmation are handed to the
                // report together with the view model, rather than the defaults in fillInValues.
                PressureCalibrationReport report = new PressureCalibrationReport(ViewModel, CalibrationReportFillIn.GetInputStrings());
                Document document = report.CreateDocument();
                // Loads the MigraDoc document into the embedded preview, which is then made
                // visible.
                ReportScreen.SetDocument(document, DocumentPreviewWindow.Doctype.MigraDoc, "PressureCalibrationReport", 0);
                ReportScreen.Visibility = Visibility.Visible;
            }
        }

        private void InitializeCommandToolBar()
        {
            CommandToolBar.ToolbarEditVisibility = Visibility.Visible;
            CommandToolBar.ToolbarBHeader = CalibrationText.ToolBarHeaderCalibration;
            CommandToolBar.ToolbarBFunction1ButtonHeader = CalibrationText.ToolBarButtonRecordCurrentValue;
            // Single-value capture shares its IsBusy guard with Close, so both are disabled during
            // a continuous recording.
            CommandToolBar.ToolbarBFunction1 = new RelayCommand(param => RecordCurrentValueExecuted(), RecordCurrentValueCanExecute);
            CommandToolBar.ToolbarBFunction1ButtonStyle = (System.Windows.Style)FindResource("IconButtonRecordCurrentValue");

            // Assigned through RecordCommandToggle so PropertyChanged is raised; its CanExecute
            // always allows the toggle, so Stop stays reachable while busy.
            RecordCommandToggle = new RelayCommand(RecordToggleExecuted, RecordToggleCanExecute);
            CommandToolBar.ToolbarBFunction2ButtonHeader = CalibrationText.ToolBarButtonRecord;
            CommandToolBar.ToolbarBFunction2 = RecordCommandToggle;
            // The style is set directly on the button control, and the toggle later rewrites this
            // same button's Content.
            CommandToolBar.ButtonToolbarBFunction2.Style = (System.Windows.Style)FindResource("IconButtonStartRecording");

            CommandToolBar.FinishToolBarHeader = CalibrationText.ToolBarHeaderFinish;
            CommandToolBar.FinishFunction1ButtonHeader = CalibrationText.ToolBarButtonFinishReport;
            CommandToolBar.FinishFunction1 = new RelayCommand(param => CreateReportExecuted(), CreateReportCanExecute);
            CommandToolBar.FinishFunction1ButtonStyle = (System.Windows.Style)FindResource("IconButtonReport");
            CommandToolBar.FinishFunction2ButtonHeader = CalibrationText.BtnClose;
            CommandToolBar.FinishFunction2 = new RelayCommand(param => CloseExecuted(), CloseCanExecute);
            CommandToolBar.FinishFunction2ButtonStyle = (System.Windows.Style)FindResource("IconButtonClose");

            CommandToolBar.ToolbarAHeader = CalibrationText.TitlePressureCalibration;
        }

        private bool RecordCurrentValueCanExecute(object obj)
        {
            return !IsBusy;
        }

        private void RecordCurrentValueExecuted()
        {
            ViewModel.RecordSingleValue();
        }

        private void RecordStartExecuted(object sender)
        {
            // IsBusy is set before the view model starts, so Close and single capture are already
            // disabled when the first measurement update arrives.
            IsBusy = true;
            ViewModel.RecordStart();
            // Removing before adding keeps a single subscription when recording is started several
            // times, so each update rewrites the button text once.
            ViewModel.MeasurementUpdated -= ViewModel_MeasurementUpdated;
            ViewModel.MeasurementUpdated += ViewModel_MeasurementUpdated;
        }

        private void RecordStopExecuted(object sender)
        {
            // The view model is stopped before IsBusy is cleared, so Close becomes available only
            // after the stop call returns.
            ViewModel.RecordStop();
            IsBusy = false;
        }

        private bool RecordToggleCanExecute(object sender)
        {
            return true;
        }

        private void RecordToggleExecuted(object obj)
        {
            // IsBusy decides the direction: true means a recording is running, so this press stops
            // it and restores the Record caption.
            if (IsBusy)
            {
                RecordStopExecuted(obj);
                CommandToolBar.ButtonToolbarBFunction2.Content = CalibrationText.ToolBarButtonRecord;
                return;
            }

            RecordStartExecuted(obj);
            // Initial caption, kept until the first MeasurementUpdated with a duration replaces it
            // with the elapsed time.
            CommandToolBar.ButtonToolbarBFunction2.Content = CalibrationText.ToolBarButtonStop + " " + CalibrationText.ToolBarButtonRecordStopTimeSuffix;
        }

        private void RemoveAllRowsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delegates to the view model, passing the routed command's sender through.
            e.CanExecute = ViewModel.RemoveAllRowsCanExecute(sender);
        }

        private void RemoveAllRowsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // OK is listed first here, so 0 confirms removing all rows.
            int result = MessageScreen.ShowMessageScreen(
                CalibrationText.MessageRemoveAllEntries,
                MessageType.Question,
                CalibrationText.MsgBoxButtonOK,
                CalibrationText.MsgBoxButtonCancel,
                string.Empty,
                string.Empty,
                null);
            if (result == 0)
            {
                ViewModel.RemoveAllRowsExecuted(sender);
            }

            e.Handled = true;
        }

        private void RemoveSelectedRowCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.RemoveSelectedRowCanExecute(sender);
        }

        private void RemoveSelectedRowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Same pattern as removing all rows: OK is listed first, so only 0 removes the
            // selected row.
            int result = MessageScreen.ShowMessageScreen(
                CalibrationText.MessageRemoveCurrentEntry,
                MessageType.Question,
                CalibrationText.MsgBoxButtonOK,
                CalibrationText.MsgBoxButtonCancel,
                string.Empty,
                string.Empty,
                null);
            if (result == 0)
            {
                ViewModel.RemoveSelectedRowExecuted(sender);
            }

            e.Handled = true;
        }

        private void SetFactoryDefaultCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.SetFactoryDefault.CanExecute(null);
        }

        private void SetFactoryDefaultExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            int result = MessageScreen.ShowMessageScreen(
                CalibrationText.MessagePressureSensorReset,
                MessageType.Question,
                CalibrationText.MsgBoxButtonOK,
                CalibrationText.MsgBoxButtonCancel,
                string.Empty,
                string.Empty,
                null);
            // As in the remove handlers, 0 is the OK choice; any other result leaves the factory
            // default command unrun.
            if (result == 0)
            {
                ViewModel.SetFactoryDefault.Execute(null);
            }

            e.Handled = true;
        }

        private void UpdateStopButtonText(string text)
        {
            // When called from a thread that does not own the view, the call is queued on the
            // dispatcher with the same text and returns without waiting.
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<string>(UpdateStopButtonText), text);
                return;
            }

            CommandToolBar.ButtonToolbarBFunction2.Content = text;
        }

        private void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            // Uses the field, not the inherited UserStoryName, as the binding name.
            StartDataBinding(userStoryName);
        }

        private void UserStoryUnloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearDataBinding();
        }

        private void ViewModel_MeasurementUpdated(object sender, EventArgs e)
        {
            TimeSpan? duration = ViewModel.CurrentMeasurement.Duration;
            // Nothing is shown until the current measurement has a duration.
            if (duration.HasValue)
            {
                // TimeSpan custom format with escaped colons: 1 hour 5 minutes 9 seconds gives the
                // Stop text followed by 01:05:09; hh holds only the hours part, so whole days are
                // not shown.
                UpdateStopButtonText(CalibrationText.ToolBarButtonStop + " " + string.Format("{0:hh\\:mm\\:ss}", duration.Value));
            }
        }
    }
}
