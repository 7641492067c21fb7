/*
 * Shows the meter's three archives (measurement period, daily, monthly) as tiles whose fill bars
 * come from archive info, and opens a chosen archive in a LogbookView. A tile click either reuses
 * a buffered copy or downloads the archive on a background thread. Download All reads all three in
 * sequence on one thread. Progress arrives through MeterOnChanged: a ReadArchiv Done sets
 * CanUpdateLogBook, and the following ExecuteDeviceCommand event finishes the run and
 * unsubscribes. The archive buffer, the info dictionary, the counters and the cancel flag are
 * shared by the UI handlers, the download threads and the meter event handlers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.Infrastructure.Trace;
using Norvatec.FlowGate500.UserInterface.UserStory.Archive.Resources;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.ViewModel;
using ViewBase = Norvatec.FlowGate500.UserInterface.UserStory.Base.ViewBase;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Archive
{
    public partial class ArchiveOverview : ViewBase
    {
        /// <summary>
        /// Buffered copies of downloaded archives, keyed by type; HandleTileClick shows these
        /// instead of reading the meter again.
        /// </summary>
        private readonly Dictionary<ArchiveType, Driver.Contracts.Archive> archives = new Dictionary<ArchiveType, Driver.Contracts.Archive>();
        /// <summary>
        /// Archive handed to the logbook view, set by DownloadArchive or from the buffer before
        /// EventUploadCompleteMethod runs.
        /// </summary>
        private Driver.Contracts.Archive actualArchive;
        /// <summary>
        /// Fill level per archive from the meter; a value may be null. The dictionary starts empty
        /// until LoadArchiveInfo stores all three keys, and later lookups index it directly.
        /// </summary>
        private Dictionary<ArchiveType, ArchiveInfo> archiveInfos = new Dictionary<ArchiveType, ArchiveInfo>();
        private Thread downloadArchiveThread;
        
        /// <summary>
        /// Set by the progress screen's cancel button and cleared at the start of each download;
        /// checked by the download sequence and the event handlers.
        /// </summary>
        private bool downloadCanceled;
        /// <summary>
        /// Entries read so far in the archive being read during Download All.
        /// </summary>
        private int entriesDownloaded;
        /// <summary>
        /// Number of archives that have finished (Done or Error) in the current Download All run.
        /// </summary>
        private int logbooksDownloaded;

        /// <summary>
        /// Entries from archives already finished in this Download All run, added as an offset so
        /// the bar covers all three archives.
        /// </summary>
        private int previousEntriesDownloaded;
        private RemainingTimeCalculator remainingTimeCalculator = new RemainingTimeCalculator();
        private ArchiveType selectedType;
        /// <summary>
        /// Logbook view created on first use and reused after that; unloading removes it from the
        /// panel but keeps this reference.
        /// </summary>
        private UIElement uiElementLockBookView;

        public ArchiveOverview(MeterViewModel meterViewModel)
            : base(meterViewModel, ArchiveText.TitleArchive)
        {
            // Named elements such as the toolbar and ProgressBar exist only after
            // InitializeComponent, so it runs before any setup below.
            InitializeComponent();

            Title = ArchiveText.TitleArchive;
            ArchiveOverviewToolBar.ToolbarAHeader = ArchiveText.ToolbarHeaderArchiveManagement;

            // Clear All is enabled only while all three clear registers are writable, as
            // CanExecuteClearAll checks.
            ArchiveOverviewToolBar.ToolbarAFunction1 =
                new RelayCommand(param => ExecuteClearAll(), CanExecuteClearAll);
            ArchiveOverviewToolBar.ToolbarAFunction1ButtonHeader = ArchiveText.BtnClearAll;
            ArchiveOverviewToolBar.ToolbarAFunction1ButtonStyle =
                (Style) FindResource("IconButtonRemoveAll");

            ArchiveOverviewToolBar.FinishToolBarHeader = ArchiveText.ToolbarFinishHeader;
            ArchiveOverviewToolBar.FinishFunction1ButtonHeader = ArchiveText.BtnClose;
            // Close and Download All both depend on IsBusy, so they are disabled during a running
            // read.
            ArchiveOverviewToolBar.FinishFunction1 = new RelayCommand(param => Close(), CanExecuteClose);
            ArchiveOverviewToolBar.FinishFunction1ButtonStyle =
                (Style) FindResource("IconButtonClose");
            ArchiveOverviewToolBar.ToolbarAFunction2 = new RelayCommand(param => ExecuteDownloadAll(), CanExecuteDownloadAll);

            ArchiveOverviewToolBar.ToolbarAFunction2ButtonHeader = ArchiveText.BtnDownloadAll;

            ArchiveOverviewToolBar.ToolbarEditVisibility = Visibility.Collapsed;

            // access role variable
            AccessGrantedForRoles = new List<UserRole>
                {
                    UserRole.Manager,
                    UserRole.Operator,
                    UserRole.Maintenance,
                    UserRole.Service,
                    UserRole.Everybody
                };

            ProgressBar.ButtonAText = ArchiveText.btCancel;
            // The button row of the progress screen starts collapsed; the cancel button lives there.
            ProgressBar.ExtendedPanelVisibility = Visibility.Visible;
            // A click on the progress screen's button is handled here; index 0 is the cancel
            // button labelled above.
            ProgressBar.OnProgressBarMessage += ProgressBarOnOnProgressBarMessage;
        }

        /// <summary>
        /// Set when an archive read reports Done without a cancel; the next ExecuteDeviceCommand
        /// event consumes it and resets it to false.
        /// </summary>
        protected bool CanUpdateLogBook { get; set; }

        public bool CanExecuteCancelDownload(object o)
        {
            return true;
        }

        public void CancelDownload()
        {
        }

        /// <summary>
        /// The view writes no meter values, so it never has changes to commit and CommitChanges
        /// does nothing.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            get { return false; }
        }

        public override bool ContainsWritableValues
        {
            get { return false; }
        }

        public override void CommitChanges()
        {
        }

        /// <summary>
        /// Hides every child of the logbook panel and the progress screen, then shows actualArchive
        /// in the logbook view. An existing view is put back in the panel if unloading removed it
        /// and gets the new type and archive; otherwise a new view is created and its navigation
        /// event is wired once. Runs on the UI thread through Dispatcher.BeginInvoke after a
        /// download, or directly from the buffer path.
        /// </summary>
        public void EventUploadCompleteMethod()
        {
            foreach (FrameworkElement element in LogbookPanel.Children)
            {
                element.Visibility = Visibility.Collapsed;
            }
            ProgressBar.Hide();

            if (uiElementLockBookView != null)
            {
                if (!LogbookPanel.Children.Contains(uiElementLockBookView))
                {
                    LogbookPanel.Children.Add(uiElementLockBookView);
                }
                ((LogbookView) uiElementLockBookView).SetLogBookSource(selectedType, actualArchive);
                ((LogbookView) uiElementLockBookView).LogbookVisibility(Visibility.Visible);
                uiElementLockBookView.Visibility = Visibility.Visible;
            }
            else
            {
                uiElementLockBookView = new LogbookView(MeterViewModel, selectedType, this, actualArchive);
                LogbookPanel.Children.Add(uiElementLockBookView);
                ((LogbookView) uiElementLockBookView).NavigationStackRemove +=
                    (sender, args) => OnNavigationStackRemove(args);
            }
        }

        /// <summary>
        /// Runs the loaded routine again, so the archive info and the tile bars are reloaded and
        /// the panel children are made visible.
        /// </summary>
        public void RefreshLogbookContentBars()
        {
            UserStoryLoaded(null, new RoutedEventArgs());
        }

        public override void StartDataBinding(string userStoryName)
        {
            DataContext = MeterViewModel;
        }

        /// <summary>
        /// Stores a new Archive whose table comes from Copy(), so later changes to the source table
        /// do not reach the buffer. HandleTileClick compares its row count with the archive info to
        /// decide whether the buffer is still current.
        /// </summary>
        internal void CopyToArchiveBuffer(ArchiveType srcArchiveType, Driver.Contracts.Archive srcArchive)
        {
            archives[srcArchiveType] = new Driver.Contracts.Archive
                {
                    EntriesTable = srcArchive.EntriesTable.Copy(),
                    Information = srcArchive.Information
                };
        }

        /// <summary>
        /// True only when meter values exist and all three clear registers are writable; a null
        /// MeterValues gives false.
        /// </summary>
        private bool CanExecuteClearAll(object obj)
        {
            return MeterViewModel.MeterValues != null &&
                   MeterViewModel.MeterValues[RegKey.CMD_LOG4_CLEAR].IsWritable &&
                   MeterViewModel.MeterValues[RegKey.CMD_LOG5_CLEAR].IsWritable &&
                   MeterViewModel.MeterValues[RegKey.CMD_LOG6_CLEAR].IsWritable;
        }

        private bool CanExecuteClose(object obj)
        {
            return !IsBusy;
        }

        private bool CanExecuteDownloadAll(object obj)
        {
	        return !IsBusy;
        }

        /// <summary>
        /// Raises the tile overlay to 30% opacity as hover feedback and resets any cursor override.
        /// </summary>
        private void ClickAreaMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
            var grid = sender as Grid;
            if (grid != null)
            {
                grid.Opacity = 0.30;
            }
        }

        /// <summary>
        /// Returns the overlay to near zero opacity, so it stays in the tree but is hardly visible.
        /// </summary>
        private void ClickAreaMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
            var grid = sender as Grid;
            if (grid != null)
            {
                grid.Opacity = 0.004;
            }
        }

        /// <summary>
        /// Hides the progress screen and this view before going back to the home view.
        /// </summary>
        private void Close()
        {
            ProgressBar.Hide();
            Visibility = Visibility.Hidden;
            InvokeNavigateToHome(this, null);
        }

        private void DailyArchiveClicked(object sender, MouseButtonEventArgs e)
        {
            HandleTileClick(ArchiveType.DailyArchive);
        }

        /// <summary>
        /// Runs on the DownloadAll thread. The reads go one after another in the order measurement
        /// period, daily, monthly, and the flag is checked before each one, so a cancel during one
        /// archive skips the ones after it.
        /// </summary>
        private void DownloadAllArchives ()
        {
            if (!downloadCanceled)
            {
                DownloadArchive ( ArchiveType.MeasurementPeriodArchive );
            }

            if (!downloadCanceled)
            {
                DownloadArchive ( ArchiveType.DailyArchive );
            }

            if (!downloadCanceled)
            {
                DownloadArchive ( ArchiveType.MonthlyArchive );
            }

            // After a cancel, the progress screen is hidden here because the ExecuteDeviceCommand event that would
            // hide it does not finish the run.
            if (downloadCanceled)
            {
                ProgressBar.Hide ();
            }
        }

        /// <summary>
        /// Runs on a background thread and waits until the meter returns the translated archive.
        /// Progress and completion reach the UI through the MeterOnChanged handlers, not through
        /// this method. The result becomes actualArchive and is buffered for later tile clicks.
        /// </summary>
        private void DownloadArchive ( ArchiveType archiveType )
        {
            try
            {
                remainingTimeCalculator.Start ( 5 );
                // During Download All each archive in turn overwrites actualArchive, so after the
                // run it holds the last one read.
                actualArchive = MeterViewModel.GetMeterTranslatedArchive ( archiveType );
                CopyToArchiveBuffer ( archiveType, actualArchive );
            } 
            catch (ThreadAbortException)
            {
            }
        }

        /// <summary>
        /// Asks for confirmation, and only the first button (result 0) clears the meter logs.
        /// IsBusy stays true throughout, which disables Close and Download All. Afterwards the
        /// archive info is reloaded so the tile bars show the cleared state.
        /// </summary>
        private void ExecuteClearAll()
        {
            IsBusy = true;
            int result = ArchiveMessageScreen.ShowMessageScreen(ArchiveText.WarningBoxClearAll,
                                                                MessageType.ResultYesNo, ArchiveText.btYes,
                                                                ArchiveText.btNo, "", "", null);
            if (result == 0)
            {
                MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log5Clear);
                MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log4Clear);
                MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log6Clear);
                LoadArchiveInfo();
            }
            IsBusy = false;
        }

        /// <summary>
        /// Starts reading all three archives. The handler is removed before it is added, so
        /// repeated runs leave exactly one subscription. The bar maximum is the sum of the three
        /// entry counts, and the handler's running offset moves the bar across archives.
        /// </summary>
        private void ExecuteDownloadAll ()
        {
            downloadCanceled = false;

            MeterViewModel.MeterOnChanged -= MeterEventHandlerDownloadAll;
            MeterViewModel.MeterOnChanged += MeterEventHandlerDownloadAll;
            
            ProgressBar.ProgressBarMaximum = TotalEntryCount();
            ProgressBar.Show ();

            var thread = new Thread ( DownloadAllArchives )
            { Name = "DownloadAll" };
            thread.Start ();
        }

        /// <summary>
        /// Pushes a navigation entry for the archive, then either downloads it or opens it from the
        /// buffer. It downloads when nothing is buffered for the type, or when info exists and its
        /// count differs from the buffered rows; for example, 120 buffered rows against an info
        /// count of 125 start a new read. When the info is null, any buffered copy is shown as it
        /// is.
        /// </summary>
        private void HandleTileClick(ArchiveType archiveType)
        {
            UpdateNavigationStack(archiveType);

            downloadCanceled = false;
            selectedType = archiveType;
            // Indexes archiveInfos directly, so LoadArchiveInfo must have stored this key first.
            if (archiveInfos[archiveType] != null)
            {
                ProgressBar.ProgressBarMaximum = archiveInfos[archiveType].EntryCount;
            }
            //if id not stored already in this view; without archive info the buffered archive is shown
            if (!archives.ContainsKey(archiveType) || (archiveInfos[archiveType] != null && archives[archiveType].EntriesTable.Rows.Count != archiveInfos[archiveType].EntryCount))
            {
                // Removing before adding keeps a single subscription when tiles are clicked
                // several times.
                MeterViewModel.MeterOnChanged -= MeterEventHandler;
                MeterViewModel.MeterOnChanged += MeterEventHandler;
                ProgressBar.Show();
                downloadArchiveThread = new Thread ( () => DownloadArchive (archiveType) )
                    { Name = "DownloadArchive" };
                downloadArchiveThread.Start ();
            }
            else //from buffer open the info bars
            {
                // The logbook gets a fresh table copy, so changes made in the view do not reach
                // the buffer.
                actualArchive = new Driver.Contracts.Archive
                    {
                        EntriesTable = archives[archiveType].EntriesTable.Copy(),
                        Information = archives[archiveType].Information
                    };
                EventUploadCompleteMethod();
            }
        }

        /// <summary>
        /// Reads the info of all three archives from the meter and sets each tile bar to count out
        /// of maximum, for example "37/100". A null info leaves that tile unchanged. A failure is
        /// traced and stops the remaining updates, so tiles set before it keep their new values.
        /// </summary>
        private void LoadArchiveInfo()
        {
            try
            {
                archiveInfos[ArchiveType.DailyArchive] = MeterViewModel.GetMeterArchiveInfo(ArchiveType.DailyArchive);
                archiveInfos[ArchiveType.MonthlyArchive] = MeterViewModel.GetMeterArchiveInfo(ArchiveType.MonthlyArchive);
                archiveInfos[ArchiveType.MeasurementPeriodArchive] = MeterViewModel.GetMeterArchiveInfo(ArchiveType.MeasurementPeriodArchive);

                if (archiveInfos[ArchiveType.DailyArchive] != null)
                {
                    ProgressbarDailyArchive.Maximum = archiveInfos[ArchiveType.DailyArchive].EntryMaximal;
                    ProgressbarDailyArchive.Value = archiveInfos[ArchiveType.DailyArchive].EntryCount;
                    ProgressTextDailyArchive.Text = archiveInfos[ArchiveType.DailyArchive].EntryCount.ToString(CultureInfo.InvariantCulture) +
                                            "/" + archiveInfos[ArchiveType.DailyArchive].EntryMaximal.ToString(CultureInfo.InvariantCulture);
                }
                if (archiveInfos[ArchiveType.MeasurementPeriodArchive] != null)
                {
                    ProgressbarMeasurementPeriodArchive.Maximum = archiveInfos[ArchiveType.MeasurementPeriodArchive].EntryMaximal;
                    ProgressbarMeasurementPeriodArchive.Value = archiveInfos[ArchiveType.MeasurementPeriodArchive].EntryCount;
                    ProgressTextMeasurementPeriodArchive.Text = archiveInfos[ArchiveType.MeasurementPeriodArchive].EntryCount.ToString(CultureInfo.InvariantCulture) +
                                            "/" + archiveInfos[ArchiveType.MeasurementPeriodArchive].EntryMaximal.ToString(CultureInfo.InvariantCulture);
                }
                if (archiveInfos[ArchiveType.MonthlyArchive] != null)
                {
                    ProgressbarMonthlyArchive.Maximum = archiveInfos[ArchiveType.MonthlyArchive].EntryMaximal;
                    ProgressbarMonthlyArchive.Value = archiveInfos[ArchiveType.MonthlyArchive].EntryCount;
                    ProgressTextMonthlyArchive.Text = archiveInfos[ArchiveType.MonthlyArchive].EntryCount.ToString(CultureInfo.InvariantCulture) +
                                            "/" + archiveInfos[ArchiveType.MonthlyArchive].EntryMaximal.ToString(CultureInfo.InvariantCulture);
                }

            }
            catch (Exception ex)
            {
                Tracer.Trace(TracingLevel.SYSTEM, ToString(), "SetupScreenData", ex.ToString());
            }
        }

        private void MeasurementPeriodArchiveClicked(object sender, MouseButtonEventArgs e)
        {
            HandleTileClick(ArchiveType.MeasurementPeriodArchive);
        }

        /// <summary>
        /// Handles events for a single-tile download. InProgress events carry the position and
        /// total count in Params and drive the bar. Done and Error end the read. The view opens
        /// only on the ExecuteDeviceCommand event that follows a Done without a cancel; that event
        /// unsubscribes this handler, so a later tile click must subscribe again.
        /// </summary>
        private void MeterEventHandler(object sender, OnDriverEventArgs e)
        {
            switch (e.EventAction)
            {
                case EventActions.ReadArchiv:
                    if (e.EventActionResult == EventActionResults.InProgress)
                    {
                        if (e.Params != null)
                        {
                            object[] parameter = (object[]) e.Params;
                            var actualPosition = Convert.ToInt32(parameter[0]);
                            var totalCount = Convert.ToInt32(parameter[1]);
                            SetProgressBarProgress(actualPosition, totalCount);
                        }
                        if (!downloadCanceled)
                        {
                            IsBusy = true;
                        }
                    }
                    if (e.EventActionResult == EventActionResults.Done)
                    {
                        if (!downloadCanceled)
                        {
                            // The logbook is opened only by the next ExecuteDeviceCommand event, and only when the
                            // read finished without a cancel.
                            CanUpdateLogBook = true;
                        }
                        // The remaining-time estimate is stopped only on Done; an Error leaves it
                        // running until the next Start.
                        remainingTimeCalculator.Stop();
                        IsBusy = false;
                    }
                    if (e.EventActionResult == EventActionResults.Error)
                    {
                        Tracer.Trace(TracingLevel.INFORMATION, ToString(), "MeterEventHandler.EventActionResults.Error",
                                     e.ToString());
                        CanUpdateLogBook = false;
                        IsBusy = false;
                    }
                    break;
                case EventActions.ExecuteDeviceCommand:
                    if (CanUpdateLogBook)
                    {
                        MeterViewModel.MeterOnChanged -= MeterEventHandler;
                        CanUpdateLogBook = false;
                        // BeginInvoke queues the view update on the UI dispatcher instead of
                        // running it inside the meter event.
                        Dispatcher.BeginInvoke(new Action(EventUploadCompleteMethod),
                                               System.Windows.Threading.DispatcherPriority.Normal);
                        IsBusy = false;
                        logbooksDownloaded = 0;
                        previousEntriesDownloaded = 0;
                        entriesDownloaded = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles events for Download All. Params[0] is the position within the archive being
        /// read; adding the entries of finished archives gives an overall position. For example,
        /// after a 40-entry measurement period archive, position 15 in the daily archive shows as
        /// 55 of the total.
        /// </summary>
        private void MeterEventHandlerDownloadAll ( object sender, OnDriverEventArgs e )
        {
            switch (e.EventAction)
            {
                case EventActions.ReadArchiv:
                    if (e.EventActionResult == EventActionResults.InProgress)
                    {
                        if (e.Params != null)
                        {
                            object[] parameter = (object[])e.Params;
                            entriesDownloaded = Convert.ToInt32(parameter[0]);
                            int actualPosition = Convert.ToInt32(parameter[0]) + previousEntriesDownloaded;

                            SetProgressBarProgress(actualPosition, TotalEntryCount());
                        }
                        IsBusy = true;
                    }
                    if (e.EventActionResult == EventActionResults.Done)
                    {
                        if (!this.downloadCanceled)
                        {
                            this.CanUpdateLogBook = true;
                        }
                        logbooksDownloaded++;
                        // Adds this archive's last reported position to the offset before the next
                        // archive starts at zero.
                        previousEntriesDownloaded += entriesDownloaded;
                        entriesDownloaded = 0;
                        IsBusy = false;
                    }
                    if (e.EventActionResult == EventActionResults.Error)
                    {
                        Tracer.Trace(TracingLevel.INFORMATION, ToString(), "MeterEventHandler.EventActionResults.Error",
                                     e.ToString());
			if ( !this.downloadCanceled )
			{
			    this.CanUpdateLogBook = true;
			}
                        IsBusy = false;
                        // The failed archive counts as one of the three, so the run still finishes
                        // when the others are done.
                        logbooksDownloaded++;
                        previousEntriesDownloaded = 0;
                        entriesDownloaded = 0;
                    }
                    break;
                case EventActions.ExecuteDeviceCommand:
                    // The download-all run is finished only after the three archives (measurement
                    // period, daily, monthly) have each reported Done or Error, so the handler
                    // unsubscribes and hides the progress screen only at a count of three or more.
                    if (CanUpdateLogBook && logbooksDownloaded >= 3)
            {
                        MeterViewModel.MeterOnChanged -= MeterEventHandlerDownloadAll;
                        CanUpdateLogBook = false;
                        ProgressBar.Hide();
                        IsBusy = false;
                        logbooksDownloaded = 0;
                        entriesDownloaded = 0;
                        previousEntriesDownloaded = 0;
            }
                    break;
            }
        }

        private void MonthlyArchiveClicked(object sender, MouseButtonEventArgs e)
        {
            HandleTileClick(ArchiveType.MonthlyArchive);
        }

        /// <summary>
        /// Index 0 is the cancel button. All counters and flags are reset so the next download
        /// starts clean.
        /// </summary>
        private void ProgressBarOnOnProgressBarMessage(object sender, EventArgs eventArgs)
        {
            if (ProgressBar.MessageResultButtonIndex == 0)
            {
                downloadCanceled = true;
                IsBusy = false;
                entriesDownloaded = 0;
                logbooksDownloaded = 0;
                previousEntriesDownloaded = 0;
                CanUpdateLogBook = false;
                // The driver is asked to stop; the download thread then ends after the block being
                // read.
                MeterViewModel.CancelArchiveDownload();
                ProgressBar.Hide();
            }
        }

        /// <summary>
        /// Shows the estimated time left and "position / total". Above 60 seconds it splits into
        /// whole minutes and seconds with integer division: 125 s gives 2 minutes (plural unit) and
        /// 5 seconds, and 90 s gives 1 minute (singular unit). Exactly 60 s or less is shown as
        /// seconds only.
        /// </summary>
        private void SetProgressBarProgress(int currentPosition, int totalcount)
        {
            long remainingseconds = remainingTimeCalculator.RemainingSeconds(currentPosition, totalcount);
            string unittext;
            if (remainingseconds > 60)
            {
                unittext = (int) (remainingseconds/60) == 1 ? ArchiveText.MinuteUnit : ArchiveText.MinutesUnit;
                ProgressBar.ProgressBarHeadString = ArchiveText.DownloadInProgressArchive + Environment.NewLine
                                                    + ArchiveText.EstimatedTimeLeft
                                                    + string.Format(" {0:F0} ", remainingseconds/60) + unittext
                                                    + string.Format(" {0:F0} ", remainingseconds%60)
                                                    + ArchiveText.SecondsUnit;
            }
            else
            {
                ProgressBar.ProgressBarHeadString = ArchiveText.DownloadInProgressArchive + Environment.NewLine
                                                    + ArchiveText.EstimatedTimeLeft
                                                    + string.Format(" {0:F0} ", remainingseconds)
                                                    + ArchiveText.SecondsUnit;
            }

            // The D format applies to the int values and prints them without group separators, for
            // example "55 / 162".
            var remSTr = string.Format("{0:D} / {1:D}", currentPosition, totalcount);
            ProgressBar.ProgressBarString = remSTr;
            ProgressBar.ProgressBarValue = currentPosition;
        }

        /// <summary>
        /// Sum of the entry counts of the three archives, with a null info counted as 0; for
        /// example, daily 100 plus period 50 plus monthly 12 gives 162. All three keys must already
        /// be in archiveInfos.
        /// </summary>
        private int TotalEntryCount()
        {
            return (archiveInfos[ArchiveType.DailyArchive] == null ? 0 : archiveInfos[ArchiveType.DailyArchive].EntryCount) +
                   (archiveInfos[ArchiveType.MeasurementPeriodArchive] == null ? 0 : archiveInfos[ArchiveType.MeasurementPeriodArchive].EntryCount) +
                   (archiveInfos[ArchiveType.MonthlyArchive] == null ? 0 : archiveInfos[ArchiveType.MonthlyArchive].EntryCount);
        }

        /// <summary>
        /// Adds a level-1 navigation entry titled after the archive; any other type gets an empty
        /// title.
        /// </summary>
        private void UpdateNavigationStack(ArchiveType archiveType)
        {
            var title = string.Empty;
            switch(archiveType)
            {
                case ArchiveType.DailyArchive:
                    title = ArchiveText.DailyArchiveTitle;
                    break;
                case ArchiveType.MeasurementPeriodArchive:
                    title = ArchiveText.MeasurementPeriodArchiveTitle;
                    break;
                case ArchiveType.MonthlyArchive:
                    title = ArchiveText.MonthlyArchiveTitle;
                    break;
            }

            OnNavigationStackAdd(new ViewNavigationEventArgs{ Index = 1, Title = title});
        }

        /// <summary>
        /// Runs when the view loads and from RefreshLogbookContentBars. It reloads the data binding
        /// and the archive info, shows the panel children that EventUploadCompleteMethod hid, and
        /// hides the message and progress screens.
        /// </summary>
        private void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            StartDataBinding("ArchiveOverview");
            LoadArchiveInfo();

            foreach (FrameworkElement element in LogbookPanel.Children)
            {
                element.Visibility = Visibility.Visible;
            }
            ArchiveMessageScreen.Visibility = Visibility.Hidden;
            

            ProgressBar.Hide();
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Removes the logbook view from the panel but keeps the reference, so
        /// EventUploadCompleteMethod can add the same instance back.
        /// </summary>
        private void UserStoryUnloaded ( object sender, RoutedEventArgs e )
        {
            ProgressBar.Hide ();
            if ( uiElementLockBookView != null )
            {
                LogbookPanel.Children.Remove ( uiElementLockBookView );
            }
            Visibility = Visibility.Hidden;
        }
    }
}
