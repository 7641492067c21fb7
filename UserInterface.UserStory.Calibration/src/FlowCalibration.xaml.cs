using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.Infrastructure.StorageService;
using Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels;
using Norvatec.FlowGate500.UserInterface.Session;
using Norvatec.FlowGate500.UserInterface.UserStory.Archive.Resources;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.Base.Resources;
using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Reports;
using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources;
// the view models' assembly has a CalibrationText of its own
using CalibrationText = Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources.CalibrationText;
using Norvatec.FlowGate500.UserInterface.UserStory.Overview;
using MigraDocCore.DocumentObjectModel;
using Norvatec.FlowGate500.Domain.Frontend.DocumentPreViewer;


namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration
{
  /// <summary>
  /// Interaction logic for FlowCalibration.xaml
  /// </summary>
  public partial class FlowCalibration
  {
    #region fields =======================================================================

    private string userStoryName = "FlowCalibration";
    private const string KeyMsgTagCalibrationReportPreview = "MsgCalibrationReportPreview";
    private DataGrid CalibrationlogDatagrid;
    private Button calibrationLogExportButton;

    #endregion Fields

    #region Construction =================================================================

    /// <summary>
    /// Initializes a new instance of the FlowCalibration class
    /// </summary>
    public FlowCalibration()
    {
      InitializeComponent();

      // add Commands for MyToolBar Space Buttons
      var toolBar = MyToolBar;

      Title = CalibrationText.TitleFlowCalibration;

      var logTab = new TabItem { Header = global::Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources.CalibrationText.LabelDiagnoseLog, };
      var container = new StackPanel { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Stretch };

      CalibrationlogDatagrid = new DataGrid
      {
        AutoGenerateColumns = false,
        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
        MinColumnWidth = 100, CanUserAddRows = false, CanUserResizeColumns = true, ColumnWidth = DataGridLength.Auto, Height=380, Margin = new Thickness(5), 
      };
      CalibrationlogDatagrid.LoadingRow += MasterLogRowAdded; container.Children.Add(CalibrationlogDatagrid);

      calibrationLogExportButton = new Button
                                     {
                                       Content = Archive.Resources.ArchiveText.BtnExport,
                                       Width = 100, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(5)
                                     };
      calibrationLogExportButton.Click += ExportButtonClicked;
      container.Children.Add(calibrationLogExportButton);

      logTab.Content = container;

      // EVC meters get the EVC readings control with the pressure and temperature tabs hidden. In
      // both branches the diagnosis log is added as an extra tab of the readings control.
      if (UserSession.ConnectedMeter.IsEVC)
      {
        var evcReadings = new OverviewEVCMeasurementReadings()
                              {HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch};
        evcReadings.TabPressure.Visibility = Visibility.Collapsed;
        evcReadings.TabTemperature.Visibility = Visibility.Collapsed;
        evcReadings.MeasurementTabControl.Items.Add(logTab);
        MeasurementReadingsContainer.Children.Add(evcReadings);        
      }
      else
      {
        var unReadings = new OverviewMeasurementReadings
                             {HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch};
        unReadings.MeasurementTabControl.Items.Add(logTab);
        MeasurementReadingsContainer.Children.Add(unReadings);    
      }

      toolBar.FinishToolBarHeader = CalibrationText.ToolBarHeaderFinish;
      toolBar.FinishFunction1ButtonHeader = CalibrationText.ToolBarButtonFinishReport;
      toolBar.FinishFunction1 = new RelayCommand(param => CreateReportExecuted(), CreateReportCanExecute);
      toolBar.FinishFunction1ButtonStyle = (System.Windows.Style)Application.Current.Resources["IconButtonReport"];

      toolBar.FinishFunction2ButtonHeader = CalibrationText.BtnClose;
      toolBar.FinishFunction2 = new RelayCommand(param => CloseExecuted(), CloseCanExecute);
      toolBar.FinishFunction2ButtonStyle = (System.Windows.Style)Application.Current.Resources["IconButtonClose"];
      toolBar.ToolbarEditVisibility = Visibility.Visible;

      // Create ViewModel
      ViewModelParent = new FlowCalibrationViewModel();
      // The tiles bind to the flow calibration view model, not to the container above them.
      FlowCalibrationReadingsTile.DataContext = ViewModelParent;
      FlowCalibrationAdjustmentTile.DataContext = ViewModelParent;
      // The diagnosis log tab is shown while the flow calibration runs.
      logTab.SetBinding(VisibilityProperty, new Binding("DiagnosticVisibility") { Source = ViewModelParent });
      // Must follow the ViewModel assignment, because it reads and writes ViewModelParent; this
      // first call sets the initial button text. It is queued until the view is shown, because in
      // calibration mode it asks through MessageScreen, which waits for a click on it.
      Dispatcher.BeginInvoke(new Action(UpdateCalibrationButtonText), System.Windows.Threading.DispatcherPriority.Loaded);

      ViewModelParent.CoefficientsTransmission += ViewModelParentOnCoefficientsTransmission;
      ViewModelParent.CalibrationModeChangeTrial += ViewModelParentOnCalibrationModeChangeTrial;
      ViewModelParent.ConfigModeChangeTrial += ViewModelParentOnConfigModeChangeTrial;
      ViewModelParent.PropertyChanged += ViewModelParentOnPropertyChanged;
    }

    private void ExportButtonClicked(object sender, RoutedEventArgs e)
    {
      // The device serial is converted to int to act as the file's device id; a serial that isn't
      // numeric throws a FormatException here.
      int deviceId = Convert.ToInt32(UserSession.ConnectedMeter.GetDeviceSerial().Value);
      string fileType = "CalibrationDiagnose";
      string fileExtension = "csv";
      var table = ViewModelParent.DiagnosisTable;
      // With no diagnosis table nothing is written and the user gets no message.
      if (table != null)
      {
        FileStorageService.StoreCsv(deviceId, fileType, fileExtension, table);
      }
    }

    private void MasterLogRowAdded(object sender, DataGridRowEventArgs e)
    {
      // Keeps the diagnosis log scrolled to its newest row. The DataGrid's first visual child is
      // expected to be a Decorator wrapping the ScrollViewer; if the template differs, the casts
      // yield null and nothing scrolls.
      if (CalibrationlogDatagrid.Items.Count > 0 && e.Row.GetIndex() == CalibrationlogDatagrid.Items.Count - 1)
      {
        var border = VisualTreeHelper.GetChild(CalibrationlogDatagrid, 0) as Decorator;
        if (border != null)
        {
          var scroll = border.Child as ScrollViewer;
          if (scroll != null) scroll.ScrollToBottom();
        }
      }
    }

    #endregion Construction

    #region other Methods ================================================================

    /// <summary>
    /// Gets a value indicating whether [contains unwritten changes].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [contains unwritten changes]; otherwise, <c>false</c>.
    /// </value>
    public override bool ContainsUnwrittenChanges
    {
      // Always false, so the base view never reports pending edits for this screen; coefficients
      // go to the meter through the ViewModel.
      get { return false; }
    }

    /// <summary>
    /// Gets a value indicating whether [contains writable values].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [contains writable values]; otherwise, <c>false</c>.
    /// </value>
    public override bool ContainsWritableValues
    {
      get { return false; }
    }

    public FlowCalibrationViewModel ViewModelParent { get; set; }

    /// <summary>
    /// Commits the changes.
    /// </summary>
    public override void CommitChanges()
    {

    }

    public override bool Stop()
    {
      return !IsBusy;
    }

    #endregion other Methods
    
    #region Toolbar Methods =======================================================

    /// <summary>
    /// Determines whether the view can be closed.
    /// only active when the view model is not busy
    /// </summary>
    /// <param name="obj">The par type.</param>
    /// <returns>Active or Not</returns>
    private bool CloseCanExecute(object obj)
    {
      // Closing is blocked while the ViewModel is busy, so the exit dialogs never run during a
      // meter operation.
      return !ViewModelParent.IsBusy;
    }

    /// <summary>
    /// Closes the diagnosis view
    /// but before and with use of a MessageUserCTRL a reminder popup
    /// is shown to inform the user that calibration mode
    /// should be reset before leaving
    /// </summary>
    private object CloseExecuted() 
    {
      // The dialog buttons are Cancel then OK, so index 1 (OK) leaves calibration mode. With
      // Cancel the view still closes further down, leaving the meter in calibration mode.
      if (ViewModelParent.CalibrationStatus == CalibrationStatus.Calibration)
      {
        int dialogResult = MessageScreen.ShowMessageScreen(CalibrationText.MsgBoxTextDeactivateCalibrationBeforeClose,
                                     MessageType.Warning,
                                     CalibrationText.MsgBoxButtonCancel, CalibrationText.MsgBoxButtonOK);
        switch (dialogResult)
        {
          case 0: 
            break;
          case 1:
            ViewModelParent.ExitCalibrationMode();
            break;
        }
      }

      // The same Cancel/OK order applies; OK stores the log as CSV through the export handler
      // before the view closes.
      if (CalibrationlogDatagrid.HasItems)
      {
        int dialogResult = MessageScreen.ShowMessageScreen(CalibrationText.MsgBoxStoreDiagnosisData,
                                     MessageType.Warning,
                                     CalibrationText.MsgBoxButtonCancel, CalibrationText.MsgBoxButtonOK);
        switch (dialogResult)
        {
          case 0:
            break;
          case 1:
            ExportButtonClicked(null, null);
            break;
        }
      }

      // Reached on every path, so closing never depends on the user's answers to either reminder.
      InvokeEscape(this, EventArgs.Empty);

      return true;
    }
    #endregion Toolbar Methods

    #region ReportEvents
    private bool CreateReportCanExecute(object obj)
    {
      return true;
    }



    private void CreateReportExecuted() 
    {
      // Setting test parameters to report:
      var ReportInputFillIn = new List<String>();
      // The list alternates label and default value: seven pairs, and only the date pair is
      // prefilled, with the current local date and time.
      ReportInputFillIn.Add(CalibrationText.FillInCalibrationInstitute);
      ReportInputFillIn.Add("");
      ReportInputFillIn.Add(CalibrationText.FillInRepHeadCalibrationDate);
      ReportInputFillIn.Add(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
      ReportInputFillIn.Add(CalibrationText.FillInCalibratenRange);
      ReportInputFillIn.Add("");
      ReportInputFillIn.Add(CalibrationText.FillInCustomer);
      ReportInputFillIn.Add("");
      ReportInputFillIn.Add(CalibrationText.FillInTestPresssure);
      ReportInputFillIn.Add("");
      ReportInputFillIn.Add(CalibrationText.FillInTestTemperature);
      ReportInputFillIn.Add("");
      ReportInputFillIn.Add(CalibrationText.FillInTestGas);
      ReportInputFillIn.Add("");

      // The numeric arguments and the two flags are passed through to the fill-in dialog as they
      // stand. Result 1 is OK.
      int dialogResult = this.CalibrationReportFillIn.ShowDialogFillIn(
                CalibrationText.FillInReportHead,
                CalibrationText.MsgBoxButtonCancel, CalibrationText.MsgBoxButtonOK,
                "",
                KeyMsgTagCalibrationReportPreview,
                500,
                360,
                180,
                28,
                false,
                false,
                ReportInputFillIn);

      if (dialogResult == 1)
      {
        // The report receives the values as the user edited them in the dialog, not the defaults
        // built above.
        var report = new FlowCalibrationReport(ViewModelParent, CalibrationReportFillIn.GetInputStrings());
        var doc = report.CreateDocument();

        ReportScreen.SetDocument(doc, DocumentPreviewWindow.Doctype.FLOW_CALIBRATION_REPORT, "FlowCalibrationReport");
        // The preview sits above the tiles with ZIndex 10 and starts Collapsed in XAML, so making
        // it visible is what shows it.
        ReportScreen.Visibility = Visibility.Visible;
      }
    }
    #endregion ReportEvents

    #region Data Methods ================================================================

    /// <summary>
    /// Removes the selected row.(command execute)
    /// </summary>
    private void RemoveRowExecuted()
    {
      ViewModelParent.DeleteRow();
    }

    private bool RemoveRowCanExecute(object obj)
    {
      return ViewModelParent.CanRemoveRow;
    }

    private void StartDataBinding()
    {
      //start the databinding in the ViewModel
      ViewModel.StartDataBinding(userStoryName);
      ViewModelParent.StartDataBinding(userStoryName);

      // Columns are rebuilt on every Loaded from the DiagnosisTable schema, and
      // AutoGenerateColumns is off, so clearing first keeps a reload from duplicating them.
      // DiagnosisTable must be non-null here, because its Columns are enumerated.
      CalibrationlogDatagrid.Columns.Clear();
      foreach (System.Data.DataColumn dataColumn in ViewModelParent.DiagnosisTable.Columns)
      {
        // The indexer binding "[name]" reads the cell by column name from each DataRowView. A
        // column name containing brackets would break this path.
        var column = new DataGridTextColumn { Header = dataColumn.ColumnName, Binding = new Binding("[" + dataColumn.ColumnName + "]") };
        CalibrationlogDatagrid.Columns.Add(column);
      }
      CalibrationlogDatagrid.DataContext = ViewModelParent;
      CalibrationlogDatagrid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("DiagnosisTable")
      {
        Mode = BindingMode.OneWay
      });
    }

    private void UpdateCalibrationButtonText()
    {
      // The ViewModel swaps ChangeCalibrationModeCommand between the activate and deactivate
      // commands, so comparing references tells which action the button currently offers. This
      // runs once from the constructor and again on each PropertyChanged for that property.
      if (ViewModelParent.ChangeCalibrationModeCommand == ViewModelParent.ActivateCalibrationModeCommand)
      {
        ViewModelParent.CalibrationButtonText = CalibrationText.ButtonActivateCalibrationMode;
        // Keeps flow calibration stopped whenever the button offers activation, including the
        // first call from the constructor before any mode change.
        ViewModelParent.StopFlowCalibration(); // only if button text shows this option it should be assured that flow calibration is not running
      }
      else if (ViewModelParent.ChangeCalibrationModeCommand == ViewModelParent.DeactivateCalibrationModeCommand)
      {
        // Runs when the button switches to offering deactivation, that is once calibration mode is
        // active. The buttons are Yes then No, so index 0 (Yes) resets the coefficients and index
        // 1 keeps them.
        int dialogResult = MessageScreen.ShowMessageScreen(CalibrationText.MsgBoxResetCoefficientsOnCalMode,
                                     MessageType.Warning,
                                     Base.Resources.MessageUserCtrl.LabelYes, Base.Resources.MessageUserCtrl.LabelNo);
        switch (dialogResult)
        {
          case 0:
            ViewModelParent.ResetCoefficientsCommand.Execute(null);
            break;
          case 1:
            break;
        }
        ViewModelParent.CalibrationButtonText = CalibrationText.ButtonDeactivateCalibrationMode;
      }
    }

    #endregion Data Methods

    #region UI Events Methods ================================================================

    /// <summary>
    /// User Story Base Window Loaded event
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void UserStoryBaseLoaded(object sender, RoutedEventArgs e)
    {
      StartDataBinding();
      ViewModel.FinalizeDataBinding();
    }

    /// <summary>
    /// User Story Base Window Unloaded event
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void UserStoryBaseUnloaded(object sender, RoutedEventArgs e)
    {
      ViewModel.ClearDataBinding();
    }

    private void ViewModelParentOnCalibrationModeChangeTrial(object sender, ModeChangeTrialEventArgs e)
    {
      if (!e.IsChangeSucceeded)
      {
        // The buttons are Cancel then Retry, so index 1 retries the same change direction given by
        // ToModeOn.
        string msg = e.ToModeOn
                       ? CalibrationText.MsgBoxTextSetCalibmodeFailed
                       : CalibrationText.MsgBoxTextReSetCalibmodeFailed;
        int dialogResult = MessageScreen.ShowMessageScreen(msg,
                                     MessageType.Error,
                                     CalibrationText.MsgBoxButtonCancel,
                                     CalibrationText.MsgBoxButtonRetry);
        switch (dialogResult)
        {
          case 0:
            break;
          case 1:
            ViewModelParent.RetryChangeCalibrationMode(e.ToModeOn);
            break;
        }
        return;
      }

      // if to mode is on and succeeded
      if (e.IsChangeSucceeded && e.ToModeOn)
      {
        // After calibration mode is switched on, Cancel (index 0) undoes the activation and the
        // second button starts the flow calibration.
        int dialogResult = MessageScreen.ShowMessageScreen(CalibrationText.MsgBoxTextCalibrationMode,
                                     MessageType.Info,
                                     CalibrationText.MsgBoxButtonCancel,
                                     CalibrationText.MsgBoxButtonStartCalibration);
        switch (dialogResult)
        {
          case 0:
            ViewModelParent.UndoActivateCalibrationMode();
            break;
          case 1:
            ViewModelParent.StartFlowCalibration();
            break;
        }
        return;
      }

      // if to mode is off and succeeded
      if (e.IsChangeSucceeded && !e.ToModeOn)
      {
        // After a successful switch off, flow calibration is stopped as well.
        ViewModelParent.StopFlowCalibration();
      }  
    }

    private void ViewModelParentOnCoefficientsTransmission(object sender, CoefficientsTransmissionEventArgs e)
    {
      switch (e.Result)
      {
        case TransmissionResult.Succeeded:
          // After coefficients are written, the calibration point grid, polynomial selection and
          // virtual-Qmin check box stay disabled for the rest of this view; nothing here enables them again.
          MessageScreen.ShowMessageScreen(CalibrationText.MsgWriteCoefficientsSuccessfully, MessageType.Successful, "OK");
          FlowCalibrationAdjustmentTile.DataGridCalibrationPoints.IsEnabled = false;
          FlowCalibrationAdjustmentTile.PolynomialSelection.IsEnabled = false;
          FlowCalibrationAdjustmentTile.CheckBoxUseVirtualQmin.IsEnabled = false;
          break;

        case TransmissionResult.Failed:
          // Here the button order is Retry then Cancel, the reverse of the other dialogs, so index
          // 0 means retry and sends the coefficients again. The retry is queued: this handler runs
          // inside the adjustment, which ignores a second call while it is busy.
          if (MessageScreen.ShowMessageScreen(CalibrationText.MsgWriteCoefficientsFailed, MessageType.Error,
                                              CalibrationText.MsgBoxButtonRetry,
                                              CalibrationText.MsgBoxButtonCancel) == 0)
            Dispatcher.BeginInvoke(new Action(() => ViewModelParent.AdjustCalibration.Execute(null)));
          break;

        case TransmissionResult.Aborted:
          if (MessageScreen.ShowMessageScreen(CalibrationText.MsgWriteCoefficientsFailed, MessageType.Error,
                                              CalibrationText.MsgBoxButtonRetry,
                                              CalibrationText.MsgBoxButtonCancel) == 0)
            Dispatcher.BeginInvoke(new Action(() => ViewModelParent.AdjustCalibration.Execute(null)));
          break;

        case TransmissionResult.FailedWithInvalidParameters:
          MessageScreen.ShowMessageScreen(CalibrationText.MsgCalculateCoefficientsFailed, MessageType.Error, "OK");
          break;
      }
    }

    private void ViewModelParentOnConfigModeChangeTrial(object sender, ModeChangeTrialEventArgs e)
    {
      if (!e.IsChangeSucceeded)
      {
        // Only failures are handled here; a successful configuration mode change gets no message.
        string msg = e.ToModeOn ? CalibrationText.MsgBoxTextConfigmodeFailed : CalibrationText.MsgBoxTextOpertionmodeFailed;
        int dialogResult = MessageScreen.ShowMessageScreen(msg,
                                     MessageType.Error,
                                     CalibrationText.MsgBoxButtonCancel,
                                     CalibrationText.MsgBoxButtonRetry);
        switch (dialogResult)
        {
          case 0:
            break;
          case 1:
            ViewModelParent.RetryChangeMeterOperationMode(e.ToModeOn);
            break;
        }
      }
    }

    private void ViewModelParentOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "ChangeCalibrationModeCommand":
          UpdateCalibrationButtonText();
          break;
      }
    }

    #endregion
  }
}
