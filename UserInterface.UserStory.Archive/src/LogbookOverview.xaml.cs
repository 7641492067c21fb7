#region using

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Linq;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.Trace;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.UserInterface.UserStory.Archive.Resources;
using Norvatec.FlowGate500.UserInterface.UserStory.ViewModel;
using ArchiveText = Norvatec.FlowGate500.UserInterface.UserStory.Archive.Resources.ArchiveText;

#endregion using

#region Norvatec.FlowGate500.UserInterface.UserStory.Logbook

namespace Norvatec.FlowGate500.UserInterface.UserStory.Archive
{
    using Archive = Norvatec.FlowGate500.Driver.Contracts.Archive;

    //=============================================================================================
    /// <summary>
    /// Logbook Overview
    /// </summary>
    //=============================================================================================

    public partial class LogbookOverview
    {
        #region Fields

        /// <summary>
        /// Holds the last downloaded copy of each logbook, indexed by (int)ArchiveType, so the
        /// three types must map to 0..2. A tile click reuses a slot instead of downloading again
        /// when its row count still matches the device's entry count.
        /// </summary>
        private readonly Archive[] archive = new Archive[3];
        /// <summary>
        /// The archive the logbook view is given. Written by the download thread and read on the UI
        /// thread once the download is reported complete.
        /// </summary>
        private Archive actualArchive;
        /// <summary>
        /// Device fill levels from LoadArchiveInfo, indexed the same way as archive. Any slot may
        /// be null when the device returned no info. The whole array is null until the screen has
        /// loaded once.
        /// </summary>
        private ArchiveInfo[] archiveInfos;
        private Thread downloadArchiveThread;
        /// <summary>
        /// Set by the cancel button. Download All checks it between logbooks, and the meter
        /// handlers check it so a cancelled download never opens the logbook view.
        /// </summary>
        private bool downloadCanceled;
        private int entriesDownloaded;
        private int logbooksDownloaded;
        /// <summary>
        /// Entries from logbooks already finished in a Download All run. The device reports
        /// progress per logbook, so this offset keeps the overall bar rising. For example, with 120
        /// event entries done and 30 reported for the next logbook, the bar shows 150.
        /// </summary>
        private int previousEntriesDownloaded;
        private RemainingTimeCalculator remainingTimeCalculator = new RemainingTimeCalculator();
        private ArchiveType selectedType;
        /// <summary>
        /// Created on the first opened logbook and reused afterwards. It is removed from the panel
        /// on unload and re-added when needed.
        /// </summary>
        private UIElement uiElementLockBookView;

        #endregion Fields

        #region Constructive

        //===== LogbookOverview ======================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="LogbookOverview"/> class.
        /// </summary>
        //=============================================================================================

        public LogbookOverview(MeterViewModel meterViewModel)
            : base(meterViewModel, ArchiveText.TitleLogbookManagement)
        {
            // --------- Localize -----------------------------
            InitializeComponent();
            Title = ArchiveText.TitleLogbookManagement;

            LogbookOverviewToolBar.ToolbarAHeader = ArchiveText.ToolbarAHeader;
            // Clear All is only offered when all three clear commands are writable for the current
            // user.
            LogbookOverviewToolBar.ToolbarAFunction1 = new RelayCommand(param => ExecuteClearAll(), param => CanExecuteClearAll(param));
            LogbookOverviewToolBar.ToolbarAFunction1ButtonHeader = ArchiveText.BtnClearAll;
            LogbookOverviewToolBar.ToolbarAFunction1ButtonStyle = (Style)FindResource("IconButtonRemoveAll");
            LogbookOverviewToolBar.ToolbarAFunction2 = new RelayCommand(param => ExecuteDownloadAll(), param => CanExecuteDownloadAll(param));
            LogbookOverviewToolBar.ToolbarAFunction2ButtonHeader = ArchiveText.BtnDownloadAll;

            LogbookOverviewToolBar.FinishToolBarHeader = ArchiveText.ToolbarFinishHeader;
            LogbookOverviewToolBar.FinishFunction1ButtonHeader = ArchiveText.BtnClose;
            LogbookOverviewToolBar.FinishFunction1 = new RelayCommand(param => Close(), param => CanExecuteClose(param));
            LogbookOverviewToolBar.FinishFunction1ButtonStyle = (Style)FindResource("IconButtonClose");
            LogbookOverviewToolBar.ToolbarEditVisibility = Visibility.Hidden;

            // Only these roles may open the screen.
            AccessGrantedForRoles = new List<UserRole> { UserRole.Administrator, UserRole.Manufacturer, UserRole.MeterTechnician, UserRole.Meterpersonal, UserRole.OperatorComAccess };

            ProgressBar.ButtonAText = ArchiveText.btCancel;
            // The button row of the progress screen starts collapsed; the cancel button lives there.
            ProgressBar.ExtendedPanelVisibility = Visibility.Visible;
            // The progress overlay's button is the cancel button. Its press arrives here as a
            // progress bar message.
            ProgressBar.OnProgressBarMessage += ProgressBarOnOnProgressBarMessage;
        }
        #endregion Constructive

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance contains unwritten changes.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance contains unwritten changes; otherwise, <c>false</c>.
        /// </value>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether contains writable values.
        /// </summary>
        /// <value>
        ///   <c>true</c> if contains writable values; otherwise, <c>false</c>.
        /// </value>
        public override bool ContainsWritableValues
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can update log book.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can update log book; otherwise, <c>false</c>.
        /// </value>
        protected bool CanUpdateLogBook { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Commits the changes.
        /// </summary>
        //==============================================================================================
        public override void CommitChanges()
        {
        }

        /// <summary>
        /// Event handler after the log book was succesfull downloaded
        /// </summary>
        //==============================================================================================
        public void EventDownloadCompleteMethod()
        {
            // Hides the tiles, the progress overlay and any earlier logbook view. The logbook view
            // is then shown on top of the same grid.
            foreach (var fw in LogbookPanel.Children)
            {
                ((FrameworkElement)fw).Visibility = Visibility.Hidden;
            }

            ProgressBar.Hide();

            if (uiElementLockBookView != null)
            {
                // The view is removed from the panel on unload, so it may have to be added again
                // before reuse.
                if (!LogbookPanel.Children.Contains(uiElementLockBookView))
                {
                    LogbookPanel.Children.Add(uiElementLockBookView);
                }

                ((LogbookView)uiElementLockBookView).SetLogBookSource(selectedType, actualArchive);
                ((LogbookView)uiElementLockBookView).LogbookVisibility(Visibility.Visible);
                uiElementLockBookView.Visibility = Visibility.Visible;
            }
            else
            {
                // Only the first view subscribes to NavigationStackRemove. Reusing the instance
                // avoids stacking duplicate handlers.
                uiElementLockBookView = new LogbookView(MeterViewModel, selectedType, this, actualArchive);
                LogbookPanel.Children.Add(uiElementLockBookView);
                ((LogbookView)uiElementLockBookView).NavigationStackRemove += (sender, args) => OnNavigationStackRemove(args);
            }
        }

        //=============================================================================================
        /// <summary>
        /// Refreshes the logbook content bars.
        /// </summary>
        //=============================================================================================

        public void RefreshLogbookContentBars()
        {
            // Re-runs the Loaded logic so the fill bars show current device counts, for example
            // after a logbook was cleared from the logbook view.
            UserStoryLoaded(null, new RoutedEventArgs());
        }

        //=============================================================================================
        /// <summary>
        /// Starts the data binding.
        /// </summary>
        /// <param name="userStoryName">Name of the user story.</param>
        //=============================================================================================

        public override void StartDataBinding(string userStoryName)
        {
            DataContext = MeterViewModel;
        }

        #endregion Methods

        #region Eventhandler

        //=============================================================================================

        /// <summary>
        /// Copies to archive buffer.
        /// </summary>
        /// <param name="srcArchiveType">Type of the SRC archive.</param>
        /// <param name="srcArchive">The SRC archive.</param>
        internal void CopyToArchiveBuffer(ArchiveType srcArchiveType, Archive srcArchive)
        {
            // Stores a copy of the table, so later changes to the view's archive cannot alter the
            // cached download. Information is shared rather than copied.
            archive[(int)srcArchiveType] = new Archive
                                           {
                                               EntriesTable = srcArchive.EntriesTable.Copy(), 
                                               Information = srcArchive.Information
                                           };
        }

        //=============================================================================================
        /// <summary>
        /// Determines whether all logbooks can be cleared.
        /// </summary>
        /// <param name="obj">The param.</param>
        //=============================================================================================

        private bool CanExecuteClearAll(object obj)
        {
            // MeterValues is null while no meter data is present, and the button is then disabled.
            return MeterViewModel.MeterValues != null &&
                   MeterViewModel.MeterValues[RegKey.CMD_LOG1_CLEAR].IsWritable &&
                   MeterViewModel.MeterValues[RegKey.CMD_LOG2_CLEAR].IsWritable &&
                   MeterViewModel.MeterValues[RegKey.CMD_LOG3_CLEAR].IsWritable;
        }

        /// <summary>
        /// Determines whether this view can be closed.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>
        /// True if can execute close
        /// </returns>
        //=============================================================================================
        private bool CanExecuteClose(object obj)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Determines whether this instance [can execute download all].
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        //============================================================================================

        private bool CanExecuteDownloadAll(object obj)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Clicks the area mouse enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        //=============================================================================================

        private void ClickAreaMouseEnter(object sender, MouseEventArgs e)
        {
            //Change the cursor to normal
            Mouse.OverrideCursor = null;
            var grid = sender as Grid;
            if (grid != null)
            {
                // The hit area stays nearly transparent but not fully at 0. Raising it to 0.3
                // gives the tile a hover highlight.
                grid.Opacity = 0.3f;
            }
        }

        //=============================================================================================
        /// <summary>
        /// Clicks the area mouse leave.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        //============================================================================================

        private void ClickAreaMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
            var grid = sender as Grid;
            if (grid != null)
            {
                // Back to 0.004 rather than 0, matching the XAML.
                grid.Opacity = 0.004f;
            }
        }

        /// <summary>
        /// Closes this view
        /// </summary>
        //============================================================================================

        private void Close()
        {
            ProgressBar.Hide();
            Visibility = Visibility.Collapsed;
            // Clears the overlay first so it does not remain over the home screen.
            InvokeNavigateToHome(this, null);
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the CustodyLogbook control.
        /// Handle on-click-events from custody logbook button
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        //============================================================================================

        private void CustodyLogbookClicked(object sender, MouseButtonEventArgs e)
        {
            HandleTileClick(ArchiveType.MetrologyLogbook);
        }

        /// <summary>
        /// Downloads all archives.
        /// </summary>
        //============================================================================================

        private void DownloadAllArchives()
        {
            // Runs on a worker thread. Each step is skipped once cancel is pressed, so a cancel
            // during one logbook stops the rest from starting. The order here also sets the order
            // in which progress offsets build up.
            if (!downloadCanceled)
            {
                DownloadArchive(ArchiveType.EventLogbook);
            }

            if (!downloadCanceled)
            {
                DownloadArchive(ArchiveType.MetrologyLogbook);
            }

            if (!downloadCanceled)
            {
                DownloadArchive(ArchiveType.ParameterLogbook);
            }

            if (downloadCanceled)
            {
                // The overlay is only hidden here after a cancel. On success,
                // MeterEventHandlerDownloadAll hides it after the third Done.
                ProgressBar.Hide();
            }
        }

        /// <summary>
        /// Downloads the archive.
        /// </summary>
        /// <param name="archiveType">Type of the archive.</param>
        //============================================================================================

        private void DownloadArchive(ArchiveType archiveType)
        {
            try
            {
                // Resets the time estimate for each logbook.
                remainingTimeCalculator.Start(5);

                // This is a blocking device read. Progress, Done and Error arrive through
                // MeterOnChanged while it runs.
                actualArchive = MeterViewModel.GetMeterTranslatedArchive(archiveType);

                CopyToArchiveBuffer(archiveType, actualArchive);
            }
            catch (ThreadAbortException)
            {
            }
        }

        //=============================================================================================
        /// <summary>
        /// Handle on-click-events from event logbook button
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        //=============================================================================================

        private void EventLogbookClicked(object sender, MouseButtonEventArgs e)
        {
            HandleTileClick(ArchiveType.EventLogbook);
        }

        /// <summary>
        /// Executes the clear all.
        /// </summary>
        //=============================================================================================
        private void ExecuteClearAll()
        {
            // IsBusy disables Close and Download All while the confirmation is open.
            IsBusy = true;
            var result = ArchiveMessageScreen.ShowMessageScreen(
                ArchiveText.WarningBoxClearAll,
                MessageType.OKandCancel,
                ArchiveText.btYes,
                ArchiveText.btNo);
            // Index 0 is the first button, "yes".
            if (result == 0)
            {
                MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log1Clear, null);
                MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log2Clear, null);
                MeterViewModel.ExecuteMeterCommand(DeviceCommand.Log3Clear, null);
                // Reloads the fill bars so they show the cleared state.
                LoadArchiveInfo();
            }

            IsBusy = false;
        }
 
        /// <summary>
        /// Executes the download all.
        /// </summary>
        //=============================================================================================

        private void ExecuteDownloadAll()
        {
            // Resets any earlier cancel, otherwise the new run would skip every logbook.
            downloadCanceled = false;

            // Removing the handler before adding it keeps exactly one subscription across repeated
            // runs.
            MeterViewModel.MeterOnChanged -= MeterEventHandlerDownloadAll;
            MeterViewModel.MeterOnChanged += MeterEventHandlerDownloadAll;

            ProgressBar.ProgressBarMaximum = TotalEntryCount();
            ProgressBar.Show();

            // Cancel relies on downloadCanceled and CancelArchiveDownload to stop this thread.
            var actThread = new Thread(DownloadAllArchives)
            {
                Name = "DownloadAll",
            };

            actThread.Start();
        }

        //=============================================================================================
        /// <summary>
        /// Handles the on tile clicked event
        /// </summary>
        /// <param name="archiveType">Type of the archive.</param>
        //=============================================================================================

        private void HandleTileClick(ArchiveType archiveType)
        {
            // The breadcrumb is pushed before any download, so it appears even while the download
            // is still running.
            UpdateNavigationStack(archiveType);

            selectedType = archiveType;
            // Clears a cancel left over from an earlier download.
            downloadCanceled = false;

            if (archiveInfos[(int)archiveType] != null)
            {
                ProgressBar.ProgressBarMaximum = archiveInfos[(int)archiveType].EntryCount;
            }

            // Downloads again when nothing is cached, the cache is empty, or the device count
            // differs from the cached rows. When the device info is null, a non-empty cache is
            // reused as it is.
            if ((archive[(int)archiveType] == null)
                || (archive[(int)archiveType].EntriesTable.Rows.Count == 0)
                || ((archiveInfos[(int)archiveType] != null) && (archive[(int)archiveType].EntriesTable.Rows.Count != archiveInfos[(int)archiveType].EntryCount)))
            {
                // Removing before adding keeps a single subscription.
                MeterViewModel.MeterOnChanged -= MeterEventHandler;
                MeterViewModel.MeterOnChanged += MeterEventHandler;

                ProgressBar.Show();
                
                downloadArchiveThread = new Thread(() =>
                    {
                        DownloadArchive(archiveType);
                    }) { Name = "DownloadArchive" };
                downloadArchiveThread.Start();
            }
            else
            {
                // Passes a fresh copy so the view cannot change the cache.
                actualArchive = new Archive
                                {
                                    EntriesTable = archive[(int)archiveType].EntriesTable.Copy(), 
                                    Information = archive[(int)archiveType].Information
                                };
                EventDownloadCompleteMethod();
            }
        }

        //=============================================================================================
        /// <summary>
        /// Loads the archive info.
        /// </summary>
        //=============================================================================================

        private void LoadArchiveInfo()
        {
            try
            {
                // A new array is built each time, so a failed read leaves the remaining slots null
                // rather than stale.
                archiveInfos = new ArchiveInfo[3];

                for (var i = 0; i < 3; i++)
                {
                    // The cast assumes the ArchiveType values are 0, 1 and 2.
                    archiveInfos[i] = MeterViewModel.GetMeterArchiveInfo((ArchiveType)i);
                }

                if (archiveInfos[(int)ArchiveType.EventLogbook] != null)
                {
                    ProgressbarEventLogbook.Maximum = archiveInfos[(int)ArchiveType.EventLogbook].EntryMaximal;
                    ProgressbarEventLogbook.Value = archiveInfos[(int)ArchiveType.EventLogbook].EntryCount;
                    // Invariant culture keeps the count/maximum text free of group separators.
                    ProgressTextEventLogbook.Text = archiveInfos[(int)ArchiveType.EventLogbook].EntryCount.ToString(CultureInfo.InvariantCulture) + 
                                                    @"/" + archiveInfos[(int)ArchiveType.EventLogbook].EntryMaximal.ToString(CultureInfo.InvariantCulture);
                }

                if (archiveInfos[(int)ArchiveType.MetrologyLogbook] != null)
                {
                    ProgressbarCustodyLogbook.Maximum = archiveInfos[(int)ArchiveType.MetrologyLogbook].EntryMaximal;
                    ProgressbarCustodyLogbook.Value = archiveInfos[(int)ArchiveType.MetrologyLogbook].EntryCount;
                    ProgressTextCustodyLogbook.Text = archiveInfos[(int)ArchiveType.MetrologyLogbook].EntryCount.ToString(CultureInfo.InvariantCulture) + 
                                                      @"/" + archiveInfos[(int)ArchiveType.MetrologyLogbook].EntryMaximal.ToString(CultureInfo.InvariantCulture);
                }

                if (archiveInfos[(int)ArchiveType.ParameterLogbook] != null)
                {
                    ProgressbarParameterLogbook.Maximum = archiveInfos[(int)ArchiveType.ParameterLogbook].EntryMaximal;
                    ProgressbarParameterLogbook.Value = archiveInfos[(int)ArchiveType.ParameterLogbook].EntryCount;
                    ProgressTextParameterLogbook.Text = archiveInfos[(int)ArchiveType.ParameterLogbook].EntryCount.ToString(CultureInfo.InvariantCulture) + 
                                                        @"/" + archiveInfos[(int)ArchiveType.ParameterLogbook].EntryMaximal.ToString(CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                // Any device or UI error only gets traced, and the bars keep their earlier values.
                Tracer.Trace(Tracer.Domain.UserInterface, ToString(), "SetupScreenData", ex.ToString());
            }
        }

        //======================================================================================================
        /// <summary>
        /// Handles the MeterEvents for download single archive
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="OnDriverEventArgs"/> instance containing the event data.</param>
        //======================================================================================================

        private void MeterEventHandler(object sender, OnDriverEventArgs e)
        {
            // This can be raised off the UI thread. Only the completion path uses the Dispatcher.
            if (e.EventAction == EventActions.ReadArchiv)
            {
                if (e.EventActionResult == EventActionResults.InProgress)
                {
                    if (e.Params != null)
                    {
                        // Progress params are expected to be [received, total] for the current
                        // logbook.
                        object[] tempParams = (object[])e.Params;
                        var receivedCount = Convert.ToInt32(tempParams[0]);
                        var totallCount = Convert.ToInt32(tempParams[1]);
                        SetProgressBarProgress(receivedCount, totallCount);
                    }

                    if (!downloadCanceled)
                    {
                        // IsBusy is left alone after a cancel, so late progress cannot lock Close
                        // again.
                        IsBusy = true;
                    }
                }

                if (e.EventActionResult == EventActionResults.Done)
                {
                    if (!downloadCanceled)
                    {
                        // Done only arms the completion. The view opens on the next
                        // ExecuteDeviceCommand event.
                        CanUpdateLogBook = true;
                    }

                    IsBusy = false;
                }

                if (e.EventActionResult == EventActionResults.Error)
                {
                    Tracer.Trace(Tracer.Domain.None, ToString(), "MeterEventHandler.EventActionResults.Error", e.ToString());
                    CanUpdateLogBook = false;
                    IsBusy = false;
                }
            }
            else if (e.EventAction == EventActions.ExecuteDeviceCommand)
            {
                // ExecuteDeviceCommand after a successful Done ends the single download. The handler
                // unsubscribes, so later meter idle events do nothing.
                if (CanUpdateLogBook)
                {
                    MeterViewModel.MeterOnChanged -= MeterEventHandler;
                    CanUpdateLogBook = false;
                    // Runs on the UI thread because this handler may fire from the driver thread.
                    Dispatcher.BeginInvoke((Action)EventDownloadCompleteMethod);
                    IsBusy = false;

                    logbooksDownloaded = 0;
                    previousEntriesDownloaded = 0;
                    entriesDownloaded = 0;
                }
            }
        }

        //=============================================================================================
        /// <summary>
        /// Handles the MeterEvents for downloading all logbooks
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="OnDriverEventArgs"/> instance containing the event data.</param>
        //=============================================================================================

        private void MeterEventHandlerDownloadAll(object sender, OnDriverEventArgs e)
        {
            if (e.EventAction == EventActions.ReadArchiv)
            {
                if (e.EventActionResult == EventActionResults.InProgress)
                {
                    if (e.Params != null)
                    {
                        object[] tempParams = (object[])e.Params;
                        entriesDownloaded = Convert.ToInt32(tempParams[0]);
                        var receivedCount = Convert.ToInt32(tempParams[0]) +
                                            previousEntriesDownloaded;
                        SetProgressBarProgress(receivedCount, TotalEntryCount());
                    }

                    IsBusy = true;
                }

                if (e.EventActionResult == EventActionResults.Done)
                {
                    if (!downloadCanceled)
                    {
                        CanUpdateLogBook = true;
                    }

                    // Adds this logbook's last reported count to the offset before the next one
                    // starts reporting from zero.
                    logbooksDownloaded++;
                    previousEntriesDownloaded += entriesDownloaded;
                    entriesDownloaded = 0;
                    IsBusy = false;
                }

                if (e.EventActionResult == EventActionResults.Error)
                {
                    Tracer.Trace(Tracer.Domain.None, ToString(), "MeterEventHandler.EventActionResults.Error", e.ToString());
                    if (!downloadCanceled)
                    {
                        // An error still arms completion, and the failed logbook counts as one of
                        // the three, so the run completes when the others are done.
                        CanUpdateLogBook = true;
                    }
                   
                    IsBusy = false;

                    logbooksDownloaded++;
                    previousEntriesDownloaded = 0;
                    entriesDownloaded = 0;
                }
            }
            else if (e.EventAction == EventActions.ExecuteDeviceCommand)
            {
                // Completes only after three Done or Error events. The counter resets on cancel,
                // so a cancelled run leaves the handler subscribed until the next Download All.
                if (CanUpdateLogBook && (logbooksDownloaded >= 3))
                {
                    MeterViewModel.MeterOnChanged -= MeterEventHandlerDownloadAll;
                    CanUpdateLogBook = false;

                    ProgressBar.Hide();
                    IsBusy = false;

                    logbooksDownloaded = 0;
                    entriesDownloaded = 0;
                    previousEntriesDownloaded = 0;
                }
            }
        }

        //=============================================================================================
        /// <summary>
        /// Handle on-click-events from parameter logbook button
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        //=============================================================================================

        private void ParameterLogbookClicked(object sender, MouseButtonEventArgs e)
        {
            HandleTileClick(ArchiveType.ParameterLogbook);
        }

        /// <summary>
        /// Progress bars the on on progress bar message.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        //=============================================================================================

        private void ProgressBarOnOnProgressBarMessage(object sender, EventArgs eventArgs)
        {
            // Index 0 is the overlay's cancel button.
            if (ProgressBar.MessageResultButtonIndex == 0)
            {
                downloadCanceled = true;
                IsBusy = false;
                entriesDownloaded = 0;
                logbooksDownloaded = 0;
                previousEntriesDownloaded = 0;
                CanUpdateLogBook = false;
                // Asks the driver to stop; a download thread then ends after the block being read.
                MeterViewModel.CancelArchiveDownload();

                ProgressBar.Hide();
            }
        }

        //=============================================================================================
        /// <summary>
        /// Sets the downloading progress.
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <param name="totalcount">The totalcount.</param>
        //=============================================================================================

        private void SetProgressBarProgress(int currentPosition, int totalcount)
        {
            var remaining = remainingTimeCalculator.RemainingSeconds(currentPosition, totalcount);
            string label;

            // remaining is split into minutes and seconds. For example, 125 seconds shows "2
            // minutes 5 seconds". A value of 60 or less shows only seconds.
            if (remaining > 60)
            {
                // more than a minute remaining
                if (remaining / 60 == 1)
                {
                    label = ArchiveText.MinuteUnit;
                }
                else
                {
                    label = ArchiveText.MinutesUnit;
                }

                ProgressBar.ProgressBarHeadString = ArchiveText.DownloadInProgressLogbook + Environment.NewLine +
                                                    ArchiveText.EstimatedTimeLeft + string.Format(" {0:F0} ", remaining / 60) + label +
                                                    string.Format(" {0:F0} ", remaining % 60) + ArchiveText.SecondsUnit;
            }
            else
            {
                ProgressBar.ProgressBarHeadString = ArchiveText.DownloadInProgressLogbook + Environment.NewLine +
                                                    ArchiveText.EstimatedTimeLeft + string.Format(" {0:F0} ", remaining) +
                                                    ArchiveText.SecondsUnit;
            }

            // D format gives plain integers with no separators.
            var progressText = string.Format("{0:D} / {1:D}", currentPosition, totalcount);
            ProgressBar.ProgressBarString = progressText;
            ProgressBar.ProgressBarValue = currentPosition;
        }

        /// <summary>
        /// Sums the device counts of the three logbooks, with null treated as 0. For example,
        /// counts of 120, 40 and 10 give 170.
        /// </summary>
        private int TotalEntryCount()
        {
            return (archiveInfos[(int)ArchiveType.EventLogbook] == null ? 0 : archiveInfos[(int)ArchiveType.EventLogbook].EntryCount)
                   + (archiveInfos[(int)ArchiveType.ParameterLogbook] == null ? 0 : archiveInfos[(int)ArchiveType.ParameterLogbook].EntryCount)
                   + (archiveInfos[(int)ArchiveType.MetrologyLogbook] == null ? 0 : archiveInfos[(int)ArchiveType.MetrologyLogbook].EntryCount);
        }

        /// <summary>
        /// Updates the navigation stack.
        /// </summary>
        /// <param name="archiveType">Type of the archive.</param>
        //=============================================================================================

        private void UpdateNavigationStack(ArchiveType archiveType)
        {
            var headerString = string.Empty;
            switch (archiveType)
            {
                case ArchiveType.EventLogbook:
                    headerString = ArchiveText.EventLogbookTitle;
                    break;
                case ArchiveType.MetrologyLogbook:
                    headerString = ArchiveText.CustodyLogbookTitle;
                    break;
                case ArchiveType.ParameterLogbook:
                    headerString = ArchiveText.ParameterLogbookTitle;
                    break;
            } 

            // Index 1 places the logbook one level below the overview in the breadcrumb.
            OnNavigationStackAdd(new ViewNavigationEventArgs { Index = 1, Title = headerString });
        }

        //=============================================================================================
        /// <summary>
        /// Users the story loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        //=============================================================================================

        private void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            StartDataBinding("LogbookOverview");
            LoadArchiveInfo();

            // Makes the tiles and overlays visible again after EventDownloadCompleteMethod hid
            // them. The message and progress overlays are then hidden again below.
            foreach (var fw in LogbookPanel.Children)
            {
                ((FrameworkElement)fw).Visibility = Visibility.Visible;
            }

            ArchiveMessageScreen.Visibility = Visibility.Collapsed;

            ProgressBar.Hide();
            this.Visibility = Visibility.Visible;
        }

        //=============================================================================================
        /// <summary>
        /// Users the story unloaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        //=============================================================================================

        private void UserStoryUnloaded(object sender, RoutedEventArgs e)
        {
            ProgressBar.Hide();

            if (uiElementLockBookView != null)
            {
                // Removes the view from the panel but keeps the instance for reuse. Its
                // NavigationStackRemove subscription stays.
                LogbookPanel.Children.Remove(uiElementLockBookView);
            }

            this.Visibility = Visibility.Collapsed;
        }

        #endregion Eventhandler
	}
}
#endregion Norvatec.FlowGate500.UserInterface.UserStory.Logbook
