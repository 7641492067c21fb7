/*
 * Runs the temperature sensor calibration screen. The constructor wires the toolbar to view model
 * actions, loading starts and finalizes the data binding, and unloading clears it. IsBusy doubles
 * as the recording state: the record button toggles it, and the single-value and close commands
 * are refused while it is true. During recording, each measurement update rewrites the stop button
 * caption with the elapsed time on the UI thread. Adjust, factory reset and row removal first ask
 * for confirmation on MessageScreen, and the report is built from a fill-in dialog and shown on
 * ReportScreen.
 */
namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using MigraDocCore.DocumentObjectModel;
    using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer;
    using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
    using Norvatec.FlowGate500.UserInterface.UserStory.Base;
    using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Reports;
    using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources;

    /// <summary>
    /// Calibration of the temperature sensor, laid out and operated like the pressure sensor
    /// calibration.
    /// </summary>
    public sealed partial class TemperatureSensorCalibration
    {
        /// <summary>
        /// Key handed to CalibrationReportFillIn.ShowDialogFillIn when the report header is asked
        /// for.
        /// </summary>
        private const string KeyMsgTagCalibrationReportPreview = "MsgCalibrationReportPreview";

        /// <summary>
        /// The same name becomes UserStoryName and is passed to StartDataBinding when the story is
        /// loaded.
        /// </summary>
        private string userStoryName = "TemperatureSensorCalibration";

        public TemperatureSensorCalibration()
        {
            InitializeComponent();
            Title = CalibrationText.TitleTemperatureCalibration;
            UserStoryName = userStoryName;
            InitializeCommandToolBar();
        }

        public override bool ContainsUnwrittenChanges
        {
            get { return ViewModel.ContainsUnwrittenChanges; }
        }

        public override bool ContainsWritableValues
        {
            get { return ViewModel.ContainsWritableValues; }
        }

        /// <summary>
        /// Left empty, so a commit requested by the host writes nothing from this story.
        /// </summary>
        public override void CommitChanges()
        {
        }

        /// <summary>
        /// Binding is started and finalized in one call; UserStoryLoaded calls this with the story
        /// name.
        /// </summary>
        public override void StartDataBinding(string userStoryName)
        {
            ViewModel.StartDataBinding(userStoryName);
            ViewModel.FinalizeDataBinding();
        }

        private void AdjustCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The Adjust button is enabled exactly when the view model's Adjust command can run.
            e.CanExecute = ViewModel.Adjust.CanExecute(null);
        }

        private void AdjustExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel first and OK second, so confirmation is result 1.
            int result = MessageScreen.ShowMessageScreen(
                CalibrationText.MessagePressureSensorAdjust,
                MessageType.Question,
                CalibrationText.MsgBoxButtonCancel,
                CalibrationText.MsgBoxButtonOK);
            // Result 1 is the second button, OK; Cancel (0) or any other index leaves Adjust
            // unexecuted.
            if (result == 1)
            {
                ViewModel.Adjust.Execute(null);
            }

            // Marking the routed command handled stops it from reaching further handlers.
            e.Handled = true;
        }

        private bool CloseCanExecute(object obj)
        {
            // Close is not offered while a recording runs, because IsBusy is the recording state.
            return !IsBusy;
        }

        private void CloseExecuted()
        {
            InvokeEscape(this, EventArgs.Empty);
        }

        private void CreateReportExecuted()
        {
            // The report reads the date from entry 0 and the customer from entry 1.
            List<string> fillInValues = new List<string>();
            // Four entries in pairs: the date caption with the current date and time, then the
            // customer caption with an empty text.
            fillInValues.Add(CalibrationText.FillInRepHeadCalibrationDate);
            fillInValues.Add(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            fillInValues.Add(CalibrationText.FillInCustomer);
            fillInValues.Add(string.Empty);

            // With Cancel passed first and OK second, result 1 means OK, as in AdjustExecuted.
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
            if (result == 1)
            {
                // The report is built from the view model and the texts entered in the dialog.
                TemperatureCalibrationReport report = new TemperatureCalibrationReport(ViewModel, CalibrationReportFillIn.GetInputStrings());
                Document document = report.CreateDocument();
                // The document is set before the report screen is made visible, so the preview
                // shows the new report.
                ReportScreen.SetDocument(document, DocumentPreviewWindow.Doctype.MigraDoc, "TemperatureCalibrationReport", 0);
                ReportScreen.Visibility = Visibility.Visible;
            }
        }

        private void InitializeCommandToolBar()
        {
            CommandToolBar.ToolbarEditVisibility = Visibility.Visible;
            CommandToolBar.ToolbarAHeader = CalibrationText.TitleTemperatureCalibration;
            CommandToolBar.ToolbarBHeader = CalibrationText.ToolBarHeaderCalibration;
            CommandToolBar.ToolbarBFunction1ButtonHeader = CalibrationText.ToolBarButtonRecordCurrentValue;
            // A single value can be recorded only while no continuous recording runs.
            CommandToolBar.ToolbarBFunction1 = new RelayCommand(param => ViewModel.RecordSingleValue(), param => !IsBusy);
            CommandToolBar.ToolbarBFunction1ButtonStyle = (System.Windows.Style)FindResource("IconButtonRecordCurrentValue");

            CommandToolBar.ToolbarBFunction2ButtonHeader = CalibrationText.ToolBarButtonRecord;
            // No CanExecute is given: the same button starts and stops recording, so it must stay
            // enabled while IsBusy is true.
            CommandToolBar.ToolbarBFunction2 = new RelayCommand(RecordToggleExecuted);
            CommandToolBar.ButtonToolbarBFunction2.Style = (System.Windows.Style)FindResource("IconButtonStartRecording");

            CommandToolBar.FinishToolBarHeader = CalibrationText.ToolBarHeaderFinish;
            CommandToolBar.FinishFunction1ButtonHeader = CalibrationText.ToolBarButtonFinishReport;
            CommandToolBar.FinishFunction1 = new RelayCommand(param => CreateReportExecuted());
            CommandToolBar.FinishFunction1ButtonStyle = (System.Windows.Style)FindResource("IconButtonReport");
            CommandToolBar.FinishFunction2ButtonHeader = CalibrationText.BtnClose;
            CommandToolBar.FinishFunction2 = new RelayCommand(param => CloseExecuted(), CloseCanExecute);
            CommandToolBar.FinishFunction2ButtonStyle = (System.Windows.Style)FindResource("IconButtonClose");
        }

        private void RecordToggleExecuted(object obj)
        {
            // IsBusy is the recording state, as in the pressure calibration.
            if (IsBusy)
            {
                // Stopping clears IsBusy, which re-enables the single-value and close commands,
                // and restores the start caption.
                ViewModel.RecordStop();
                IsBusy = false;
                CommandToolBar.ButtonToolbarBFunction2.Content = CalibrationText.ToolBarButtonRecord;
                return;
            }

            // IsBusy is set before recording starts, so the dependent commands are requeried as
            // disabled.
            IsBusy = true;
            ViewModel.RecordStart();
            // Removing the handler before adding it keeps a single subscription when recording is
            // started again.
            ViewModel.MeasurementUpdated -= ViewModelMeasurementUpdated;
            ViewModel.MeasurementUpdated += ViewModelMeasurementUpdated;
            // Until the first update with a duration arrives, the caption shows the stop text with
            // its suffix.
            CommandToolBar.ButtonToolbarBFunction2.Content = CalibrationText.ToolBarButtonStop + " " + CalibrationText.ToolBarButtonRecordStopTimeSuffix;
        }

        private void RemoveAllRowsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.RemoveAllRowsCanExecute(sender);
        }

        private void RemoveAllRowsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Here OK is the first button, so 0 confirms; in AdjustExecuted OK is second.
            if (MessageScreen.ShowMessageScreen(CalibrationText.MessageRemoveAllEntries, MessageType.Question,
                                                CalibrationText.MsgBoxButtonOK, CalibrationText.MsgBoxButtonCancel) == 0)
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
            // As with removing all rows, only OK (index 0) removes the selected row.
            if (MessageScreen.ShowMessageScreen(CalibrationText.MessageRemoveCurrentEntry, MessageType.Question,
                                                CalibrationText.MsgBoxButtonOK, CalibrationText.MsgBoxButtonCancel) == 0)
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
            // Only OK (index 0) resets to the factory defaults; any other index leaves the command
            // unexecuted.
            if (MessageScreen.ShowMessageScreen(CalibrationText.MessagePressureSensorReset, MessageType.Question,
                                                CalibrationText.MsgBoxButtonOK, CalibrationText.MsgBoxButtonCancel) == 0)
            {
                ViewModel.SetFactoryDefault.Execute(null);
            }

            e.Handled = true;
        }

        private void UpdateStopButtonText(string text)
        {
            // Measurement updates arrive on the timer thread.
            if (!CheckAccess())
            {
                // BeginInvoke queues the update without blocking the timer thread, and the queued
                // call re-enters this method on the UI thread.
                Dispatcher.BeginInvoke(new Action<string>(UpdateStopButtonText), text);
                return;
            }

            CommandToolBar.ButtonToolbarBFunction2.Content = text;
        }

        private void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            // Binding starts only once the control is loaded into the tree.
            StartDataBinding(userStoryName);
        }

        private void UserStoryUnloaded(object sender, RoutedEventArgs e)
        {
            // Unloading clears the binding that loading set up.
            ViewModel.ClearDataBinding();
        }

        private void ViewModelMeasurementUpdated(object sender, EventArgs e)
        {
            TimeSpan? duration = ViewModel.CurrentMeasurement.Duration;
            // Only a measurement with a duration updates the caption; for example, 65 seconds
            // shows as the stop text followed by 00:01:05.
            if (duration.HasValue)
            {
                UpdateStopButtonText(CalibrationText.ToolBarButtonStop + " " + string.Format("{0:hh\\:mm\\:ss}", duration.Value));
            }
        }
    }
}
