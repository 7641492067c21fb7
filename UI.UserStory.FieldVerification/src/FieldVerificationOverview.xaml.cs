using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.BusinessLogic.UnitConversion;
using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.Infrastructure.StorageService;
using Norvatec.FlowGate500.UI.FieldVerification.ViewModel;
using Norvatec.FlowGate500.UI.UserStory.FieldVerification.Resources;
using Norvatec.FlowGate500.UserInterface.Session;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.UserInterface.UserStory.Overview;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;
using ViewBase = Norvatec.FlowGate500.UserInterface.UserStory.Base.ViewBase;

namespace Norvatec.FlowGate500.UI.UserStory.FieldVerification
{
    /// <summary>
    /// Interaction logic for FieldVerificationOverview.xaml
    /// </summary>
    public partial class FieldVerificationOverview : ViewBase, IView
    {
      #region Fields (3)

      private static TranslatingTextConverter translator = new TranslatingTextConverter
        {
          Translator = new TextTranslator(I18N.GetResourceManager("Resources.FieldVerificationText"))
        };

      private string userStoryName = "FieldVerification";

      private UnitConverter unitConverter;

      #endregion Fields

      #region Constructors (1)

      /// <summary>
      /// Initializes a new instance of the <see cref="FieldVerificationOverview"/> class.
      /// </summary>
      public FieldVerificationOverview()
      {
        this.InitializeComponent();
        this.InitializeCommandToolBar();

        // The unit converter gets the pressure offset once, at construction; a later change to the
        // offset is not picked up by this instance.
        unitConverter = new UnitConverter(Convert.ToDecimal(this.ViewModel.PressureOffset.Value));
        this.Title = FieldVerificationText.TitleFieldVerificationOverview;

        this.CurrentMeasurementDescription = FieldVerificationText.CurrentMeasurementLineText;

        // The quantities are shown with the caption the export writes: abbreviation, subscript and
        // unit.
        foreach (var recordValue in this.ViewModel.RecordValues)
        {
          var unit = this.LocalizeUnit(recordValue.ValueInfoData.Unit);
          recordValue.Caption = RegionalAbbreviations.GetAbbreviation(UserSession.IsEvcMeter, recordValue.RegKey, UserSession.LcdRegion)
            + RegionalAbbreviations.GetSubscript(UserSession.IsEvcMeter, recordValue.RegKey, UserSession.LcdRegion)
            + (string.IsNullOrEmpty(unit) ? string.Empty : " [" + unit + "]");
        }

        foreach (var column in this.CurrentMeasurementRow.Columns.Concat(this.FieldVerificationData.Columns).Where(c => this.ViewModel.RecordValues.Contains(DataGridUtil.GetName(c))))
        {
          column.Header = this.ViewModel.RecordValues[DataGridUtil.GetName(column)].Caption;
        }

        // The IsEVC flag decides which readings control fills the container: the EVC variant or
        // the standard one.
        if (this.ViewModel.IsEVC)
        {
          this.MeasurementReadingsContainer.Children.Add(new OverviewEVCMeasurementReadings
          {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
          });
        }
        else
        {
          this.MeasurementReadingsContainer.Children.Add(new OverviewMeasurementReadings
          {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
          });
        }
      }

      #endregion Constructors

      #region Properties (7)

      /// <summary>
      /// Gets or sets the translated text converter.
      /// </summary>
      /// <value>The translated text converter.</value>
      public static TranslatingTextConverter TranslatedTextConverter
      {
        get { return translator; }
        set { translator = value; }
      }

      /// <summary>
      /// Gets a value indicating whether [contains changes].
      /// </summary>
      /// <value><c>true</c> if [contains changes]; otherwise, <c>false</c>.</value>
      public override bool ContainsUnwrittenChanges
      {
        get
        {
          // This view always reports no unwritten changes.
          return false;
        }
      }

      /// <summary>
      /// Gets a value indicating whether [contains writable values].
      /// </summary>
      /// <value><c>true</c> if [contains writable values]; otherwise, <c>false</c>.</value>
      public override bool ContainsWritableValues
      {
        get
        {
          // This view always reports no writable values.
          return false;
        }
      }

      /// <summary>
      /// Gets or sets the current measurement description.
      /// </summary>
      /// <value>The curtrent measurement description.</value>
      public string CurrentMeasurementDescription
      {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets the record command toggle.
      /// </summary>
      /// <value>The record command toggle.</value>
      public ICommand RecordCommandToggle
      {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets the record start.
      /// </summary>
      /// <value>The record start.</value>
      public ICommand RecordStart
      {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets the Record stop.
      /// </summary>
      /// <value>The Record stop.</value>
      public ICommand RecordStop
      {
        get;
        set;
      }

      #endregion Properties

      #region Methods (26)

      /// <summary>
      /// Commits the changes.
      /// </summary>
      public override void CommitChanges()
      {
        this.ViewModel.CommitChanges();
      }

      /// <summary>
      /// Localize the unit.
      /// </summary>
      /// <param name="rawUnit">The raw unit.</param>
      /// <returns>The localized unit.</returns>
      public string LocalizeUnit(string rawUnit)
      {
        // Null or empty units are returned unchanged. A unit without a localized caption falls
        // back to its raw text.
        if (string.IsNullOrEmpty(rawUnit))
        {
          return rawUnit;
        }
        else
        {
          var localizedUnit = this.unitConverter.GetLocalizedUnitCaption(rawUnit);
          if (!string.IsNullOrEmpty(localizedUnit))
          {
            return localizedUnit;
          }
          else
          {
            return rawUnit;
          }
        }
      }

      /// <summary>
      /// Starts the data binding.
      /// </summary>
      /// <param name="userStoryName">Name of the user story.</param>
      public override void StartDataBinding(string userStoryName)
      {
        this.ViewModel.StartDataBinding(userStoryName);
      }

      /// <summary>
      /// Stores the field verification data column order.
      /// </summary>
      /// <param name="columnName">Name of the column.</param>
      /// <param name="displayIndex">Index to display.</param>
      public void StoreFieldVerificationDataColumnOrder(string columnName, int displayIndex)
      {
        // The key is "DataColumn" followed by the column name, in the FieldVerification section.
        SectionSetting fieldVerificationColumnOrder = new SectionSetting("DataColumn" + columnName, displayIndex, null);
        ApplicationSettingsService.CurrentApplicationSettings.SetSetting(ApplicationSettings.Section.FieldVerification, fieldVerificationColumnOrder);
      }

      /// <summary>
      /// Closes the can execute.
      /// </summary>
      /// <param name="obj">The object.</param>
      /// <returns>Indicator if command can execute.</returns>
      private bool CloseCanExecute(object obj)
      {
        // Closing is blocked while recording is in progress.
        return !this.IsBusy;
      }

      /// <summary>
      /// Closes the executed.
      /// </summary>
      private void CloseExecuted()
      {
        this.InvokeNavigateToHome(this, EventArgs.Empty);
      }

      /// <summary>
      /// Creates the report can execute.
      /// </summary>
      /// <param name="obj">The object.</param>
      /// <returns>Indicator if command can execute.</returns>
      private bool CreateReportCanExecute(object obj)
      {
        // A report needs at least one recorded row and is not allowed while recording.
        if (this.ViewModel.Measurements != null && this.ViewModel.Measurements.Count > 0 && !this.IsBusy)
        {
          return true;
        }
        else
        {
          return false;
        }
      }

      /// <summary>
      /// Creates the report executed.
      /// </summary>
      private void CreateReportExecuted()
      {
        // The serial number is converted to int to build the suggested file name. The file is
        // offered with a csv extension even though the separator is a tab.
        var fileName = FileStorageService.GetStoreFileName(Convert.ToInt32(this.ViewModel.SerialNumber.Value), "FieldVerificationExport", new[] { "csv" });
        // When no file name comes back, nothing is written.
        if (!string.IsNullOrEmpty(fileName))
        {
          this.ExportData(fileName, '\t');
        }
      }

      private void CurrentMeasurementRow_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
        // The current-measurement row is display only, so any selection in it is cleared as soon
        // as it happens.
        this.CurrentMeasurementRow.UnselectAll();
        this.CurrentMeasurementRow.UnselectAllCells();
      }

      /// <summary>
      /// Toggles the visibility of the record values selection.
      /// </summary>
      private void DefineValuesExecuted()
      {
        // Each press shows or hides the list of quantities to record.
        this.RecordValuesCheckboxes.Visibility = this.RecordValuesCheckboxes.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
      }

      /// <summary>
      /// Export data to a separated text file.
      /// </summary>
      /// <param name="filename">Name of the file.</param>
      /// <param name="separator">The column separator.</param>
      /// <returns><c>true</c> when the data has been written.</returns>
      private bool ExportData(string filename, char separator = '\t')
      {
        // The default view enumerates the rows in the grid's current sort and filter, so the file
        // matches what is shown.
        var fieldVerificationMeasurements = CollectionViewSource.GetDefaultView(this.ViewModel.Measurements);
        var row = new StringBuilder();
        var rows = new List<string>();

        // The header takes only visible columns, in display order. The data rows below use the
        // same ordering and filter, so each field lines up under its heading.
        foreach (var column in this.FieldVerificationData.Columns.OrderBy(c => c.DisplayIndex).Where(c => c.Visibility == Visibility.Visible))
        {
          var columnName = DataGridUtil.GetName(column);
          // Header fields are wrapped in double quotes; data fields are written unquoted.
          row.Append(@"""");
          if (this.ViewModel.RecordValues.Contains(columnName))
          {
            row.Append(RegionalAbbreviations.GetAbbreviation(UserSession.IsEvcMeter, this.ViewModel.RecordValues[columnName].RegKey, UserSession.LcdRegion));
            row.Append(RegionalAbbreviations.GetSubscript(UserSession.IsEvcMeter, this.ViewModel.RecordValues[columnName].RegKey, UserSession.LcdRegion));
            var recordValueUnit = this.ViewModel.RecordValues[columnName].ValueInfoData.Unit;
            // The date column never gets a unit suffix, even when its value info carries a unit.
            if (!string.IsNullOrEmpty(recordValueUnit) && columnName != "RecordValueDate")
            {
              row.Append(" [" + recordValueUnit + "]");
            }
          }
          else
          {
            row.Append(translator.Translator.Translate(columnName));
          }

          row.Append(@"""");
          // Every field, including the last one, is followed by the separator.
          row.Append(separator);
        }

        rows.Add(row.ToString());

        // Values from the measurement dictionary take precedence; the switch below covers only
        // columns that have no entry there.
        foreach (MeasurementCollection measurement in fieldVerificationMeasurements)
        {
          row = new StringBuilder();
          foreach (var column in this.FieldVerificationData.Columns.OrderBy(c => c.DisplayIndex).Where(c => c.Visibility == Visibility.Visible))
          {
            var columnName = DataGridUtil.GetName(column);
            if (measurement.Measurements.ContainsKey(columnName))
            {
              row.Append(measurement.Measurements[columnName].Result);
            }
            else
            {
              switch (columnName)
              {
                case "ID":
                  row.Append(measurement.ID);
                  break;
                case "RecordValueDate":
                  row.Append(measurement.Date);
                  break;
                case "RecordInterval":
                  // A row without a duration leaves this field empty but still writes the
                  // separator.
                  if (measurement.Duration != null)
                  {
                    // hh is the hours component only, so a duration of a day or more does not show
                    // its days.
                    row.Append(string.Format(@"{0:hh\:mm\:ss}", measurement.Duration.Value));
                  }

                  break;
              }
            }

            row.Append(separator);
          }

          rows.Add(row.ToString());
        }

        // Overwrites any existing file and writes UTF-8.
        var sw = new StreamWriter(filename, false, Encoding.UTF8);
        foreach (string entry in rows)
        {
          sw.WriteLine(entry);
        }

        sw.Flush();
        sw.Close();
        return true;
      }

      /// <summary>
      /// Stores the column order.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event argument.</param>
      private void FieldVerificationData_OnColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
      {
        var columnFieldVerificationData = e.Column;
        // SingleOrDefault expects at most one column of this name in the current-measurement row.
        // When that row has no such column, the new order is neither mirrored nor stored.
        var columnRow = this.CurrentMeasurementRow.Columns.SingleOrDefault(column => DataGridUtil.GetName(column) == DataGridUtil.GetName(columnFieldVerificationData));
        if (columnRow != null)
        {
          // Keeps the current-measurement row in the same column order as the recorded data grid.
          columnRow.DisplayIndex = columnFieldVerificationData.DisplayIndex;
          this.StoreFieldVerificationDataColumnOrder(DataGridUtil.GetName(columnFieldVerificationData), columnFieldVerificationData.DisplayIndex);
        }
      }

      private void InitializeCommandToolBar()
      {
        this.CommandToolBar.ToolbarEditVisibility = Visibility.Visible;

        // Define Values
        this.CommandToolBar.ToolbarBHeader = FieldVerificationText.ToolBarHeaderFieldVerification;
        this.CommandToolBar.ToolbarBFunction1ButtonHeader = FieldVerificationText.ToolBarButtonDefineValues;
        this.CommandToolBar.ToolbarBFunction1 = new RelayCommand((object param) => this.DefineValuesExecuted(), (object o) => true);

        // Record Current Value
        this.CommandToolBar.ToolbarBFunction2ButtonHeader = FieldVerificationText.ToolBarButtonRecordCurrentValue;
        this.CommandToolBar.ToolbarBFunction2 = new RelayCommand((object param) => this.RecordCurrentValueExecuted(), this.RecordCurrentValueCanExecute);
        this.CommandToolBar.ToolbarBFunction2ButtonStyle = (Style)FindResource("IconButtonRecordCurrentValue");

        // Record - automatically
        this.RecordCommandToggle = new RelayCommand(this.RecordToggleExecuted, this.RecordToggleCanExecute);
        this.CommandToolBar.ToolbarBFunction3ButtonHeader = FieldVerificationText.ToolBarButtonRecord;
        this.CommandToolBar.ToolbarBFunction3 = this.RecordCommandToggle;
        this.CommandToolBar.ButtonToolbarBFunction3.Style = (Style)FindResource("IconButtonStartRecording");

        // Remove all recorded rows
        this.CommandToolBar.ToolbarBFunction4ButtonHeader = FieldVerificationText.ToolBarButtonRowClearAll;
        this.CommandToolBar.ToolbarBFunction4 = new RelayCommand((object param) => this.RemoveAllRowsExecuted(), this.RemoveAllRowsCanExecute);
        this.CommandToolBar.ToolbarBFunction4ButtonStyle = (Style)FindResource("IconButtonRemoveAll");

        // Finish Report
        this.CommandToolBar.FinishToolBarHeader = FieldVerificationText.ToolBarHeaderFinish;
        this.CommandToolBar.FinishFunction1ButtonHeader = FieldVerificationText.ToolBarButtonFinishReport;
        this.CommandToolBar.FinishFunction1 = new RelayCommand((object param) => this.CreateReportExecuted(), this.CreateReportCanExecute);
        this.CommandToolBar.FinishFunction1ButtonStyle = (Style)FindResource("IconButtonReport");

        // Close
        this.CommandToolBar.FinishFunction2ButtonHeader = FieldVerificationText.BtnClose;
        this.CommandToolBar.FinishFunction2 = new RelayCommand((object param) => this.CloseExecuted(), this.CloseCanExecute);
        this.CommandToolBar.FinishFunction2ButtonStyle = (Style)FindResource("IconButtonClose");
      }

      /// <summary>
      /// Records the current value can execute.
      /// </summary>
      /// <param name="obj">The o.</param>
      /// <returns>Indicator if command can execute.</returns>
      private bool RecordCurrentValueCanExecute(object obj)
      {
        // A single value cannot be recorded while continuous recording runs.
        return !this.IsBusy;
      }

      /// <summary>
      /// Records the current value executed.
      /// </summary>
      private void RecordCurrentValueExecuted()
      {
        this.ViewModel.RecordSingleValue();
      }

      /// <summary>
      /// Record toggle can execute.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <returns>can execute is always true</returns>
      private bool RecordToggleCanExecute(object sender)
      {
        return true;
      }

      /// <summary>
      /// Record toggle executed.
      /// </summary>
      /// <param name="obj">The obj.</param>
      private void RecordToggleExecuted(object obj)
      {
        // IsBusy doubles as the recording flag, so this one command both starts and stops
        // continuous recording.
        if (this.IsBusy)
        {
          this.StopRecord();
          this.CommandToolBar.ButtonToolbarBFunction3.Content = FieldVerificationText.ToolBarButtonRecord;
        }
        else
        {
          this.StartRecord();
          // The time suffix is a placeholder until the first measurement update replaces it with
          // the elapsed time.
          this.CommandToolBar.ButtonToolbarBFunction3.Content = FieldVerificationText.ToolBarButtonRecordStop + " " + FieldVerificationText.ToolBarButtonRecordStopTimeSuffix;
        }
      }

      /// <summary>
      /// Record Values Selections has been checked/unchecked.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event.</param>
      private void RecordValuesSelection_OnChanged(object sender, RoutedEventArgs e)
      {
        var checkbox = (CheckBox)sender;
        // An indeterminate checkbox (IsChecked null) counts as unchecked.
        this.ViewModel.StoreRecordValuesCheckedStatus((RecordValue)checkbox.DataContext, checkbox.IsChecked.HasValue && checkbox.IsChecked.Value == true);
      }

      /// <summary>
      /// Remove all rows can execute.
      /// </summary>
      /// <param name="obj">The object.</param>
      /// <returns>Indicator if command can execute.</returns>
      private bool RemoveAllRowsCanExecute(object obj)
      {
        // The same rule as for the report: at least one row, and not recording.
        if (this.ViewModel.Measurements != null && this.ViewModel.Measurements.Count > 0 && !this.IsBusy)
        {
          return true;
        }
        else
        {
          return false;
        }
      }

      /// <summary>
      /// Remove all rows executed.
      /// </summary>
      private void RemoveAllRowsExecuted()
      {
        this.OverlayDialog.Visibility = Visibility.Visible;
        int answer = this.OverlayDialog.ShowMessageScreen(FieldVerificationText.DialogRemoveAllQuestion, MessageType.Question, FieldVerificationText.DialogRemoveAll, FieldVerificationText.DialogCancel, string.Empty, string.Empty);

        switch (answer)
        {
          case 1:
            this.OverlayDialog.Visibility = Visibility.Collapsed;
            break;
          default:
            this.OverlayDialog.Visibility = Visibility.Collapsed;
            this.ViewModel.ClearAllMeasurements();
            break;
        }
      }

      /// <summary>
      /// Sets the stored column order of the field verification data.
      /// </summary>
      private void SetFieldVerificationDataColumnsOrder()
      {
        int maximumColumnIndex = this.FieldVerificationData.Columns.Count;
        // All settings are read before the first column moves: a move shifts other columns, and
        // their new places are stored at once. Placed from the lowest stored index up, each
        // column ends at its stored place.
        var storedColumns = this.FieldVerificationData.Columns
          .Select(column => new { Column = column, Setting = ApplicationSettingsService.CurrentApplicationSettings
            .GetSetting(ApplicationSettings.Section.FieldVerification, "DataColumn" + DataGridUtil.GetName(column)) })
          .Where(stored => stored.Setting != null && stored.Setting.SettingsValue != null)
          .Select(stored => new { stored.Column, DisplayIndex = (int)stored.Setting.SettingsValue })
          .OrderBy(stored => stored.DisplayIndex).ToList();
        foreach (var stored in storedColumns)
        {
          DataGridColumn column = stored.Column;
          {
            // The stored value is expected to be the boxed int written by
            // StoreFieldVerificationDataColumnOrder.
            int displayIndex = stored.DisplayIndex;
            // The index is assigned only when it differs, so unchanged columns do not raise
            // ColumnDisplayIndexChanged and are not stored again.
            if (column.DisplayIndex != displayIndex)
            {
              // DisplayIndex must lie between 0 and Count - 1, so a stored index outside that
              // range is clamped to the last position. With 5 columns, a stored 7 becomes 4.
              int allowedMaximum = maximumColumnIndex == 0 ? 0 : maximumColumnIndex - 1;
              column.DisplayIndex = displayIndex <= allowedMaximum ? displayIndex : allowedMaximum;
            }
          }
        }
      }

      /// <summary>
      /// Starts the record.
      /// </summary>
      private void StartRecord()
      {
        // IsBusy is set first so the commands that check it are disabled for the whole recording.
        this.IsBusy = true;
        this.ViewModel.RecordStart();
        // The handler is attached after recording has started; it drives the timer display on the
        // button. Removed first, so that every start leaves one subscription.
        this.ViewModel.MeasurementUpdated -= this.ViewModelOnMeasurementUpdated;
        this.ViewModel.MeasurementUpdated += this.ViewModelOnMeasurementUpdated;
      }

      /// <summary>
      /// Stops the record.
      /// </summary>
      private void StopRecord()
      {
        this.ViewModel.RecordStop();
        this.ViewModel.MeasurementUpdated -= this.ViewModelOnMeasurementUpdated;
        // IsBusy is cleared only after the view model has stopped, which re-enables the other
        // commands.
        this.IsBusy = false;
      }

      /// <summary>
      /// Field Verification loaded.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event.</param>
      private void UserStoryLoaded(object sender, RoutedEventArgs e)
      {
        // The view model binds only once the control is loaded.
        this.StartDataBinding(this.userStoryName);
        this.SetFieldVerificationDataColumnsOrder();
      }

      /// <summary>
      /// Field Verification unloaded.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event.</param>
      private void UserStoryUnloaded(object sender, RoutedEventArgs e)
      {
        // Binding is released on unload; it is set up again on the next load.
        this.ViewModel.ClearDataBinding();
      }

      /// <summary>
      /// View model's measurement has been updated.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="eventArgs">The event args.</param>
      private void ViewModelOnMeasurementUpdated(object sender, EventArgs eventArgs)
      {
        if (!this.CheckAccess())
        {
          // Measurement updates may arrive on a thread other than the UI thread. The handler
          // re-queues itself on the dispatcher with the same arguments and returns, so the button
          // is touched only on the UI thread.
          this.Dispatcher.BeginInvoke(new Action<object, EventArgs>(this.ViewModelOnMeasurementUpdated), new[] { sender, eventArgs });
          return;
        }

        // While Duration is null, the label keeps its previous text, such as the "Stop (hh:mm:ss)"
        // placeholder set when recording starts.
        if (this.ViewModel.CurrentMeasurement.Duration != null)
        {
          // Shows the elapsed recording time on the stop button. The colons are quoted because
          // custom TimeSpan format strings need literal separators escaped; a duration of 1 h 2
          // min 5 s reads "01:02:05".
          this.CommandToolBar.ButtonToolbarBFunction3.Content = FieldVerificationText.ToolBarButtonRecordStop + " " + ((TimeSpan)this.ViewModel.CurrentMeasurement.Duration).ToString(@"hh':'mm':'ss");
        }
      }

      #endregion Methods
    }
}
