/*
 * Shows one meter archive or logbook in a data grid and drives its reload, clear, export and close
 * commands from a toolbar. Table data always takes the same path: an archive's EntriesTable is
 * copied and stripped of internal columns by ReformatLogbookTable, kept in _table, and bound to
 * the grid by UpdateTable on the dispatcher. A reload reads the archive on a worker thread while
 * MeterEventHandler, subscribed to MeterOnChanged, feeds the progress bar; both rebind the grid
 * when done. IsBusy gates every command, and close and reload hand the loaded archive back to the
 * parent overview's buffer.
 */
using System;
using System.Resources;
using System.Threading;
using System.Windows;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.Trace;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.ViewModel;
using System.Windows.Controls;
using System.Data;
using Norvatec.FlowGate500.UserInterface.UserStory.Archive.Resources;
using ViewBase = Norvatec.FlowGate500.UserInterface.UserStory.Base.ViewBase;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Archive
{
    using Archive = Norvatec.FlowGate500.Driver.Contracts.Archive;

    /// <summary>
    /// Interaction logic for LogbookView.xaml
    /// </summary>
    public partial class LogbookView : ViewBase
	{
		/// <summary>
		/// The overview screen this view was opened from; close and reload only talk back to it
		/// when it is a LogbookOverview or an ArchiveOverview.
		/// </summary>
		readonly ViewBase _parentForm;

		ExtendedResourceManager _resourceManager = I18N.GetResourceManager("Resources.ArchiveText");

		private Archive archive;

		/// <summary>
		/// The archive type picks the title resource key, the toolbar header, the clear command and
		/// the export behaviour, so it must stay in step with the archive field.
		/// </summary>
		private ArchiveType currentArchive = new ArchiveType();

		/// <summary>
		/// Holds the reformatted copy bound to the grid, never the driver's own EntriesTable; it
		/// starts empty so CanExportData and the column handler have a table before any archive is
		/// loaded.
		/// </summary>
		private DataTable _table = new DataTable();

		private RemainingTimeCalculator remainingTimeCalculator = new RemainingTimeCalculator();

		/// <summary>
		/// A null archive still sets the title but leaves the grid unbound until SetLogBookSource
		/// or a reload supplies data.
		/// </summary>
		public LogbookView( MeterViewModel meterViewModel, ArchiveType archivType, ViewBase parent, Archive archive) : base(meterViewModel, "LogbookView")
		{
			InitializeComponent();
            DataContext = meterViewModel;
		    this.archive = archive;
		    _parentForm = parent;
		    currentArchive = archivType;
		    // The title is looked up by the enum name plus "Title", so each ArchiveType needs a
		    // matching resource entry, for example "DailyArchiveTitle".
		    TableHeaderText.Text = _resourceManager.GetString(archivType.ToString() + "Title");
			if (archive == null)
			{
				return;
			}
		
			_table = ReformatLogbookTable(archive.EntriesTable);
			// Binding is queued on the dispatcher so it runs after construction has finished.
			Dispatcher.BeginInvoke(new Action(UpdateTable));
		}

		public override bool ContainsUnwrittenChanges
		{
			get { return false; }
		}

		public override bool ContainsWritableValues
		{
			get { return false; }
		}

	    /// <summary>
	    /// Set true once a ReadArchiv read ends, with Done or Error, so the next
	    /// ExecuteDeviceCommand event rebinds the grid once.
	    /// </summary>
	    private bool CanTableUpdate { get; set; }

		public override void CommitChanges()
		{
		}

		/// <summary>
		/// Besides the content grid, the progress screen and the message screen are always
		/// collapsed, whatever visibility is passed.
		/// </summary>
		public void LogbookVisibility(Visibility vs)
		{ 
			ContentGridLogbookView.Visibility = vs;
			ProgressBar.Visibility = Visibility.Collapsed;
			LogbookMessageScreen.Visibility = Visibility.Collapsed;
		}
		
		/// <summary>
		/// Repoints an existing view at another archive, with the same steps and the same null
		/// handling as the constructor.
		/// </summary>
		public void SetLogBookSource(ArchiveType archivType, Archive archive)
		{
			this.archive = archive; 
			currentArchive = archivType;
			TableHeaderText.Text = _resourceManager.GetString(archivType.ToString() + "Title");
			if (archive == null)
			{
				return;
			}
			_table = ReformatLogbookTable(archive.EntriesTable);
			Dispatcher.BeginInvoke(new Action(UpdateTable));	
		}

		/// <summary>
		/// Setzt die Tabelle als ItemsSource des Grids und wählt die erste Zeile aus.
		/// </summary>
		public void UpdateTable()
		{   
			// Binding the DefaultView lets the grid show the table's rows, and the grid's columns
			// come from LogbookGridViewAutoGeneratingColumn.
			LogbookGridView.ItemsSource = _table.DefaultView;
			IsBusy = false;
			// change selected index in main thread
			Dispatcher.Invoke(
			   System.Windows.Threading.DispatcherPriority.Background,
			   new ThreadStart(delegate
			   {
				   // Selecting is queued at Background priority, which WPF runs after layout and
				   // rendering work, so the grid holds its new rows; an empty table leaves nothing
				   // selected.
				   if (_table.Rows.Count > 0)
				   {
					   LogbookGridView.SelectedIndex = 0;
				   }
			   }));
		}

		public void UserStoryLoaded(object sender, RoutedEventArgs e)
		{
			// UII-536 change header text 
			SetHeaderTexts(currentArchive);

			// Each slot gets its command, with its can-execute check, a caption and a style that
			// FindResource must resolve, or it throws.
			ArchiveCommandToolbar.ToolbarAFunction1 = new RelayCommand(ExecuteReload, CanExecuteReload);
			ArchiveCommandToolbar.ToolbarAFunction1ButtonHeader = ArchiveText.BtnReload;
			ArchiveCommandToolbar.ToolbarAFunction1ButtonStyle = (Style)FindResource("IconButtonDownLoad");
			
			ArchiveCommandToolbar.ToolbarAFunction2 = new RelayCommand(ExecuteClear, CanExecuteClear);
			ArchiveCommandToolbar.ToolbarAFunction2ButtonHeader = ArchiveText.BtnClear;
			ArchiveCommandToolbar.ToolbarAFunction2ButtonStyle = (Style)FindResource("IconButtonRemoveAll");

			ArchiveCommandToolbar.FinishFunction1 = new RelayCommand(ExecuteExportData, CanExportData);
			ArchiveCommandToolbar.FinishFunction1ButtonHeader = ArchiveText.BtnExport;
			ArchiveCommandToolbar.FinishFunction1ButtonStyle = (Style)FindResource("IconButtonExport");
			
			ArchiveCommandToolbar.FinishFunction2 = new RelayCommand(ExecuteClose, CanExecuteClose);
			ArchiveCommandToolbar.FinishFunction2ButtonHeader = ArchiveText.BtnFinish;
			ArchiveCommandToolbar.FinishFunction2ButtonStyle = (Style)FindResource("IconButtonClose");

            // hides ExportUserControl
            ArchiveExport.Visibility = Visibility.Hidden;
            // The progress screen starts visible over the toolbar; only a reload shows it.
            ProgressBar.Hide();
        }

		/// <summary>
		/// Sets the headings in the commandbar depending on the archive type.
		/// </summary>
		/// <param name="archiveType"></param>
		private void SetHeaderTexts(ArchiveType archiveType)
		{
			// Any archive type not listed leaves the toolbar header unchanged.
			switch (archiveType)
			{
				case ArchiveType.MonthlyArchive:
				case ArchiveType.DailyArchive:
				case ArchiveType.MeasurementPeriodArchive:
					{
						ArchiveCommandToolbar.ToolbarAHeader = ArchiveText.ToolbarHeaderArchiveManagement;
						break;
					}
				case ArchiveType.EventLogbook:
				case ArchiveType.ParameterLogbook:
				case ArchiveType.MetrologyLogbook:
					{
						ArchiveCommandToolbar.ToolbarAHeader = ArchiveText.ToolbarAHeader;
						break;
					}
			}
		}

		/// <summary>
		/// CanExecute für Clear-Methode
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		private bool CanExecuteClear(object obj)
		{
		    // The null check on MeterValues must come first, because IsLogClearable indexes into
		    // MeterValues and short-circuiting keeps it from running on null.
		    return MeterViewModel.MeterValues != null
		           && MeterViewModel.MeterIsConnected
                   && !IsBusy
		           && IsLogClearable(currentArchive);
		}

		/// <summary>
		/// Clearing is allowed only when the meter reports the matching clear register as writable.
		/// </summary>
		private bool IsLogClearable(ArchiveType archive)
		{
			switch (archive)
			{
			    case ArchiveType.EventLogbook:
			        // Log numbers: logbooks are logs 1-3, archives logs 4-6 (measurement period,
			        // daily, monthly). Keep it in step with the delete commands in ExecuteClear.
			        return MeterViewModel.MeterValues[RegKey.CMD_LOG1_CLEAR].IsWritable;
			    case ArchiveType.ParameterLogbook:
			        return MeterViewModel.MeterValues[RegKey.CMD_LOG2_CLEAR].IsWritable;
			    case ArchiveType.MetrologyLogbook:
			        return MeterViewModel.MeterValues[RegKey.CMD_LOG3_CLEAR].IsWritable;
			    case ArchiveType.MonthlyArchive:
			        return MeterViewModel.MeterValues[RegKey.CMD_LOG6_CLEAR].IsWritable;
			    case ArchiveType.MeasurementPeriodArchive:
			        return MeterViewModel.MeterValues[RegKey.CMD_LOG4_CLEAR].IsWritable;
			    case ArchiveType.DailyArchive:
			        return MeterViewModel.MeterValues[RegKey.CMD_LOG5_CLEAR].IsWritable;
			    // Any other archive type can never be cleared.
			    default:
			        return false;
			}
		}

		/// <summary>
		/// CanExecute für Close
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		private bool CanExecuteClose(object obj)
		{
			return !IsBusy;
		}

		/// <summary>
		/// CanExecute für Reload
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		private bool CanExecuteReload(object obj)
		{
			return MeterViewModel.MeterIsConnected && !IsBusy;
		}

		/// <summary>
		/// CanExecute für ExportMethode
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		private bool CanExportData(object obj)
		{
		    // Export needs at least one row, so an empty or not yet loaded table disables it.
		    return _table.Rows.Count > 0 
                && !IsBusy;
		}

		private void ExecuteClear(object obj)
		{
			// The view stays busy while the confirmation screen is open, which disables the other
			// commands.
			IsBusy = true;

			string title = ArchiveText.WarningBox;
			MessageType type = MessageType.Warning;
			string strOk = ArchiveText.btOk;
			string strCancel = ArchiveText.btCancel;
			string strRetry = "";
			string strAbort = "";

			int intResult = LogbookMessageScreen.ShowMessageScreen(title, type, strOk, strCancel, strRetry, strAbort, null);

			// Only a result of 0, the first button offered, counts as confirmation; any other
			// result skips the delete and the reload.
			if (intResult == 0)
			{
				switch (currentArchive)
				{
				    case ArchiveType.EventLogbook:
				        MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log1Clear, null);
				        break;
				    case ArchiveType.ParameterLogbook:
				        MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log2Clear, null);
				        break;
				    case ArchiveType.MetrologyLogbook:
				        MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log3Clear, null);
				        break;
				    case ArchiveType.MonthlyArchive:
				        MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log6Clear, null);
				        break;
				    case ArchiveType.MeasurementPeriodArchive:
				        MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log4Clear, null);
				        break;
				    case ArchiveType.DailyArchive:
				        MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log5Clear, null);
				        break;
				}
			}
			// IsBusy is reset on both outcomes, and on confirmation ExecuteReload then reads the
			// cleared log back from the meter.
			IsBusy = false;
			if (intResult == 0)
			{
				ExecuteReload(null);
			}
		}

        /// <summary>
        /// Closes current View and do a navigation to somewhere.
        /// </summary>
        /// <param name="obj"></param>
		private void ExecuteClose(object obj)
		{
			// Repeats the CanExecuteClose check so a direct call cannot close the view during a
			// reload.
			if (IsBusy)
			{
				return;
			}
           LogbookVisibility(Visibility.Collapsed);
            
            OnNavigationStackRemove(new ViewNavigationEventArgs { Index = 1 });	// get back to UserStory


            ShowParent(); // show parent logbookoverview menu

		    ProgressBar.Hide();
            // The parent gets the current archive field, which a finished reload has replaced with
            // the freshly read archive.
            if (_parentForm is LogbookOverview)
            {
                ((LogbookOverview) _parentForm).CopyToArchiveBuffer(currentArchive, archive);
                ((LogbookOverview) _parentForm).RefreshLogbookContentBars();   // refreshes CellProgresBars
            }

            if (_parentForm is ArchiveOverview)
            {
                ((ArchiveOverview)_parentForm).CopyToArchiveBuffer(currentArchive, archive);
                ((ArchiveOverview)_parentForm).RefreshLogbookContentBars();   // refreshes CellProgresBars
            }
        }

		/// <summary>
		/// Exports selected Archive to Data.
		/// </summary>
		/// <param name="obj"></param>
		private  void ExecuteExportData(object obj)
		{
			// IsBusy is set and reset within the same call, so for archives the view is not busy
			// while the export control is open.
			IsBusy = true;
            ArchiveExport.ArchiveType = currentArchive;
            // The export gets its own copy, so a later reload, which clears _table, does not empty
            // data already handed over.
            ArchiveExport.Data = _table.Copy();

            switch (currentArchive)
            {
                case ArchiveType.EventLogbook:
                case ArchiveType.ParameterLogbook:
                case ArchiveType.MetrologyLogbook:
                
                 // Logbooks export at once. The archives show the export control first.
                 ArchiveExport.ExportArchive();
                    break;
                case ArchiveType.MeasurementPeriodArchive:
                case ArchiveType.MonthlyArchive:
                case ArchiveType.DailyArchive:
                default:
                    ArchiveExport.Visibility = Visibility.Visible;
                    break;
            }
			
			IsBusy = false;
		}
		
		/// <summary>
		/// Ausführung der Lesebefehle.
		/// </summary>
		/// <param name="o"></param>
		private void ExecuteReload(object o)
		{
			// initialisiere die LogBookTable neu.
			IsBusy = true;
			
			ProgressBar.Show();

            // Removing before adding keeps exactly one subscription, however many times reload
            // runs.
            MeterViewModel.MeterOnChanged -= MeterEventHandler;
            MeterViewModel.MeterOnChanged += MeterEventHandler;

		    // Clearing the bound table empties the grid at once while the new data is read.
		    _table.Clear();

			// Reading the archive blocks, so it runs off the UI thread. The grid is rebound from
			// MeterEventHandler and again when this thread has the new table.
			var newThread = new Thread(ReloadArchiv);

			newThread.Start();
		}

		/// <summary>
		/// Runs on the reload worker thread and blocks until the meter archive is read; it also
		/// replaces the archive field that is later passed to the parent's buffer.
		/// </summary>
		private DataTable LoadArchiv(ArchiveType aType)
		{
		    remainingTimeCalculator.Start(5);

            archive = MeterViewModel.GetMeterTranslatedArchive(aType);
            
           
			return ReformatLogbookTable(archive.EntriesTable);
		}

		/// <summary>
		/// The header is the column caption, which ReformatLogbookTable copies onto the reformatted
		/// table, not the column's property name.
		/// </summary>
		private void LogbookGridViewAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			string columnProperty = _table.Columns[e.PropertyName].Caption;
			if (!string.IsNullOrEmpty(e.PropertyName))
			{
				e.Column.Header = columnProperty;
			}
		}

		private void MeterEventHandler(object sender, OnDriverEventArgs e)
		{
			switch (e.EventAction)
			{
				case EventActions.ReadArchiv:
					// While a read is in progress, the event's Params carry the current position
					// at index 0 and the total at index 1, which are converted to int for the
					// progress bar.
					if (e.EventActionResult == EventActionResults.InProgress)
					{
						CanTableUpdate = false;
						if (e.Params != null)
						{
							var param = (object[])e.Params;
							var currentPos = Convert.ToInt32(param[0]);
							var maxValue = Convert.ToInt32(param[1]);
							SetProgressBarProgress(currentPos, maxValue);
						}
						IsBusy = true;
					}
					if (e.EventActionResult == EventActionResults.Done)
					{
                        remainingTimeCalculator.Stop();
                        ProgressBar.Hide();
						CanTableUpdate = true;
					}
					// An error is traced and still allows the grid to be rebound, so the view is
					// not left waiting after a failed read.
					if (e.EventActionResult == EventActionResults.Error)
					{
						Tracer.Trace(TraceLevel.Error, "LogbookView", "MeterEventHandler.EventActionResults.Error", e.ToString());
						CanTableUpdate = true;
					}
					break;
				case EventActions.ReadRegisterCollection:
					break;
				// The rebind fires on the first device command event after a read has ended;
				// unsubscribing here stops later meter events from rebinding until the next reload
				// subscribes again.
				case EventActions.ExecuteDeviceCommand:
					if (CanTableUpdate)
					{
						MeterViewModel.MeterOnChanged -= MeterEventHandler;
						CanTableUpdate = false;
						Dispatcher.BeginInvoke(new Action(UpdateTable)); 
					}
					break;
			}
		}

		/// <summary>
		/// für ArchivTable benötigt
		/// </summary>
		/// <param name="originalTable"></param>
		/// <returns></returns>
		private DataTable ReformatLogbookTable(DataTable originalTable)
		{
			// Copying keeps the driver's EntriesTable, which the parent buffers receive, untouched
			// when columns are removed below.
			DataTable newTable = originalTable.Copy();

			// Captions are copied column by column by index, which relies on the copy having the
			// same column order as the original.
			for (int colum = 0; colum < newTable.Columns.Count; colum++)
			{
				newTable.Columns[colum].Caption = originalTable.Columns[colum].Caption;
			}

			// remove spalte sort id
			if (newTable.Columns.Contains("col_SortIDInteger"))
			{
				newTable.Columns.Remove("col_SortIDInteger");
			}
			if (newTable.Columns.Contains("colENTRY_ADRESS"))
			{
				newTable.Columns.Remove("colENTRY_ADRESS");
			}
			if (newTable.Columns.Contains("colITEM_NO"))
			{
				newTable.Columns.Remove("colITEM_NO");
			}
			if (newTable.Columns.Contains("colCNTUNIT"))
			{
				newTable.Columns.Remove("colCNTUNIT");
			}
			return newTable;
		}

		/// <summary>
		/// Holt das angeforderte Archiv vom Gerät
		/// </summary>
		private void ReloadArchiv()
		{
			// lese archiv und Bereite table für anzeige vor
			_table = LoadArchiv(currentArchive);
			// The driver's last event can reach the grid before the table above is assigned.
			Dispatcher.BeginInvoke(new Action(UpdateTable));
            // copy Archiv to parentForm archivebuffer
            if (_parentForm is LogbookOverview)
            {
                ((LogbookOverview) _parentForm).CopyToArchiveBuffer(currentArchive, archive);
                // Stops after the LogbookOverview copy, so the ArchiveOverview check below runs
                // only for other parents.
                return;
            }

            if (_parentForm is ArchiveOverview)
            {
                ((ArchiveOverview)_parentForm).CopyToArchiveBuffer(currentArchive, archive);
            }
        }

        /// <summary>
		/// Shows the parent window i.e. LogbookOverview screen.
		/// </summary>
		private void ShowParent()
		{
            // Every child of the parent's LogbookPanel except the one named "WaitUpload" is made
            // visible again; other parent types are left alone.
            if (_parentForm is LogbookOverview)
            {
                foreach (FrameworkElement uiChild in ((LogbookOverview) _parentForm).LogbookPanel.Children)
                {
                    if (uiChild.Name != "WaitUpload")
			        {
			            uiChild.Visibility = Visibility.Visible;
			        }
                }
            }

		    if (_parentForm is ArchiveOverview)
		    {
		        foreach (FrameworkElement uiChild in ((ArchiveOverview)_parentForm).LogbookPanel.Children)
		        {
		            if (uiChild.Name != "WaitUpload")
		            {
		                uiChild.Visibility = Visibility.Visible;
		            }
		        }
		    }
        }

        /// <summary>
        /// Setzt alle Werte im ProgressBar.
        /// </summary>
        /// <param name="currentPosition">current status for the progress bar.</param>
        /// <param name="totalcount">total count for the progressbar</param>
        private void SetProgressBarProgress(int currentPosition, int totalcount)
        {
            // Only whole minutes and the leftover seconds are shown in the heading when more than
            // 60 seconds remain.
            var remainingTimeInSec = remainingTimeCalculator.RemainingSeconds(currentPosition, totalcount);

            if (remainingTimeInSec > 60)
            {
                string timeUnitString;
                // The cast applies before the division: 125 seconds gives 125 / 60 = 2, so the
                // plural unit is used and 125 % 60 = 5 seconds remain, showing two minutes and
                // five seconds; 90 seconds gives 1 and the singular unit.
                if (((int) remainingTimeInSec/60) == 1)
                {
                    timeUnitString = ArchiveText.MinuteUnit;
                }
                else
                {
                    timeUnitString = ArchiveText.MinutesUnit;

                }
                ProgressBar.ProgressBarHeadString = ArchiveText.DownloadInProgressArchive + " " + ArchiveText.EstimatedTimeLeft + string.Format(" {0:F0} ", (int) remainingTimeInSec/60) + timeUnitString + string.Format(" {0:F0} ", remainingTimeInSec % 60) +  ArchiveText.SecondsUnit;
            }
            else
            {
                // Exactly 60 seconds falls here and is shown as 60 seconds, not as one minute.
                ProgressBar.ProgressBarHeadString = ArchiveText.EstimatedTimeLeft + string.Format(" {0:F0} ", remainingTimeInSec) + ArchiveText.SecondsUnit;
            }

            // Shows position against total, for example "37 / 120", and the bar's maximum and
            // value are set from the same two numbers.
            var progressBarString = string.Format("{0:D} / {1:D}", currentPosition, totalcount);

            ProgressBar.ProgressBarString = progressBarString;
            ProgressBar.ProgressBarMaximum = totalcount;
            ProgressBar.ProgressBarValue = currentPosition;
        }
	}
}
