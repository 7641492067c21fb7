/*
 * Collects device data into one DataSet and saves it as a diagnostic file. Generate sets IsBusy
 * and starts a BackgroundWorker whose GatherDiagnosisData downloads registers, records signals for
 * three paths, samples registers for about 300 seconds and copies four archives, checking
 * IsCanceledByUser between steps. When the worker ends, CompleteDiagnosis runs on the UI thread,
 * asks for a description and saves unless the run was cancelled or failed, then clears IsBusy.
 * GetProgress sets each step's bar range, and UpdateProgressBarSubStep, called by the recorders
 * and by OnMeterChanged, moves the bar within that range.
 */
namespace Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Data;
    using System.Globalization;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Norvatec.FlowGate500.Domain.Frontend.I18n;
    using Norvatec.FlowGate500.Driver.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
    using Norvatec.FlowGate500.Infrastructure.StorageService;
    using Norvatec.FlowGate500.UserInterface.UserStory.Base;
    using Norvatec.FlowGate500.UI.Diagnosis.ViewModels;
    using ViewBase = Norvatec.FlowGate500.UserInterface.UserStory.Base.ViewBase;

    #region Partial class

    /// <summary>
    /// Interaction logic for Diagnosis.xaml
    /// </summary>
    public sealed partial class Diagnosis : ViewBase
    {
        #region ColumnStrings
        /// <summary>
        /// Names used in the generated tables: some are DataTable column names, and others label
        /// rows of the transposed signal table built by RecordSignals.
        /// </summary>
        private const string ColDataReady = "DataReady";
        private const string ColDateTimeStamp = "DateTimeStamp";
        private const string ColDemodSample = "DemodSample";
        private const string ColIdent = "Identifier";
        private const string ColModbusRegisterNumber = "ColModbusRegisterNumber";
        private const string ColPhaseSample = "PhaseSample";
        private const string ColPreTime = "Pretime";
        private const string ColRegisterCaption = "ColRegisterCaption";
        private const string ColSampleRateInHz = "SampleRateInHz";
        private const string ColSignalData = "Sample";
        private const string ColSignalNumber = "SignalNumber";
        private const string ColUnit = "Unit";
        private const string ColUserDescription = "UserDescription";
        private const string ColValue = "Value";
        private const string ColValueHex = "ColValueHex";
        private const string ColWinSize = "WinSize";
        private const string ColXScaleAmplitudeMax = "XScaleAmplitudeMax";
        private const string ColXScaleAmplitudeMin = "XScaleAmplitudeMin";
        private const string ColYScaleAmplitudeMax = "YScaleAmplitudeMax";
        private const string ColYScaleAmplitudeMin = "YScaleAmplitudeMin";
        private const string ColZeroPhase = "ZeroPhase";
        #endregion

        #region TabStrings
        /// <summary>
        /// Table names inside DiagnosisData. SaveDiagnosisData switches on TabParameters and
        /// TabSignalsReadings to choose per-table store instructions, while archive tables are
        /// named after their ArchiveType instead.
        /// </summary>
        private const string TabFlowReadings = "DiagnosticFlowReadings";
        private const string TabParameters = "DiagnosticRegister";
        private const string TabSignalsReadings = "DiagnosticSignalReadings";
        private const string TabUserDescription = "DiagnosticUserDescription";
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Report if the tool bar is visible or not.
        /// </summary>
        public static readonly DependencyProperty IsToolbarVisibleProperty = 
            DependencyProperty.Register("IsToolbarVisible", typeof(bool), typeof(Diagnosis), new PropertyMetadata(true));

        /// <summary>
        /// Report if the details status handling is visible or not.
        /// </summary>
        public static readonly DependencyProperty IsDetailStatusVisibileProperty =
            DependencyProperty.Register("IsDetailStatusVisibile", typeof(bool), typeof(Diagnosis), new PropertyMetadata(true));

        /// <summary>
        /// Report if the summary status handling is visible or not.
        /// </summary>
        public static readonly DependencyProperty IsSummaryStatusVisibileProperty =
            DependencyProperty.Register("IsSummaryStatusVisibile", typeof(bool), typeof(Diagnosis), new PropertyMetadata(true));
        #endregion

        #region RoutedUICommands

        /// <summary>
        /// Routed commands owned by ViewBase. CanClearEventSummary, ClearEventSummaryExecuted,
        /// CanGenerateDiagnosisFile and GenerateDiagnosisFileExecuted below have the CanExecute and
        /// Executed handler signatures for them.
        /// </summary>
        public static RoutedUICommand ClearEventSummaryCommand =
            new RoutedUICommand(
                "ClearEventSummaryCommand", "ClearEventSummaryCommand", typeof(ViewBase));

        /// <summary>
        /// The toolbar tile does not use this routed command; the constructor gives it a
        /// RelayCommand that calls the same private GenerateDiagnosisFileExecuted.
        /// </summary>
        public static RoutedUICommand GenerateDiagnosisFileCommand =
            new RoutedUICommand(
                "GenerateDiagnosisFileCommand", "GenerateDiagnosisFileCommand", typeof(ViewBase));


        #endregion

        #region StaticDeclarations
        /// <summary>
        /// Static, so every Diagnosis instance shares this resource manager for the diagnosis texts
        /// and the translator built on it.
        /// </summary>
        private static readonly ExtendedResourceManager ResourceManager = I18N.GetResourceManager("Norvatec.FlowGate500", "Resources.DiagnosisText");
        private static readonly TextTranslator Translator = new TextTranslator(ResourceManager);
        /// <summary>
        /// Static and settable through TextTranslationConverter, so replacing it affects every
        /// Diagnosis view, not only the current one.
        /// </summary>
        private static IValueConverter textTranslationConverter = new TranslatingTextConverter() { Translator = Translator };
        #endregion

        #region Private Properties

        /// <summary>
        /// Background worker for data gathering.
        /// </summary>
        private BackgroundWorker dataGatherer;

        /// <summary>
        /// The collection of diagnosis data.
        /// </summary>
        private DataSet DiagnosisData { get; set; }

        /// <summary>
        /// The view model the XAML declares among the resources.
        /// </summary>
        private DiagnosisViewModel ViewModel
        {
            // Resources holds the view model declared in XAML, so this works only after
            // InitializeComponent has run. A missing key yields null, and a resource of another
            // type throws InvalidCastException.
            get { return (DiagnosisViewModel)Resources["ViewModel"]; }
        }

        /// <summary>
        /// Report if Diagnosis has been cancelled by user.
        /// </summary>
        private bool IsCanceledByUser { get; set; }

        /// <summary>
        /// Report if a download is currently in progress.
        /// </summary>
        private bool IsDownloadInProgress { get; set; }

        /// <summary>
        /// Report if recording of signals is in progress.
        /// </summary>
        private bool IsRecordingSignalsInProgress { get; set; }

        /// <summary>
        /// Get or set the current number of progress end value.
        /// </summary>
        private float ProgressBarEndValue { get; set; }

        /// <summary>
        /// Get or set the current number of progress start value.
        /// </summary>
        private float ProgressBarStartValue { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Get or set if the summary status handling is visible.
        /// </summary>
        public bool IsSummaryStatusVisibile
        {
            get
            {
                // These CLR wrappers only forward to GetValue and SetValue; WPF bindings and
                // styles set the dependency property directly, so logic added to a wrapper would
                // be bypassed by them.
                return (bool)GetValue(IsSummaryStatusVisibileProperty);
            }

            set
            {
                SetValue(IsSummaryStatusVisibileProperty, value);
            }
        }

        /// <summary>
        /// Get or set if the details status handling is visible.
        /// </summary>
        public bool IsDetailStatusVisibile
        {
            get
            {
                return (bool)GetValue(IsDetailStatusVisibileProperty);
            }

            set
            {
                SetValue(IsDetailStatusVisibileProperty, value);
            }
        }

        /// <summary>
        /// Get or set if the tool bar is visible.
        /// </summary>
        public bool IsToolbarVisible
        {
            get
            {
                return (bool)GetValue(IsToolbarVisibleProperty);
            }

            set
            {
                SetValue(IsToolbarVisibleProperty, value);
            }
        }

        /// <summary>
        /// Get or set the approximated estimated time of the diagnosis in minutes.
        /// </summary>
        public float ApproximatedEstimateTimeMin { get; set; }

        /// <summary>
        /// This TextTranslationConverter translates the retrieved I18N-text to form instructions. <br/>
        /// Example:
        /// Text = "This is an {i}Example{/i}". Accessible as translatedText[0] = "This is an " and translatedText[1] = " Example " <br/>
        /// Recommondation: useful if only some keywords of the result should be formated.
        /// </summary>
        public static IValueConverter TextTranslationConverter
        {
            get
            {
                return textTranslationConverter;
            }

            set
            {
                textTranslationConverter = value;
            }
        }

        /// <summary>
        /// Indicate if this view includes user-defined settings that are not written until <see cref="CommitChanges"/>
        /// has been called. (Acc. to Rozanski / Woods "Software Systems Architecture", page 247)
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                // Always false, so CommitChanges below has nothing to write.
                return false;
            }
        }

        /// <summary>
        /// Indicate if this view represents values that can be written to the device.
        /// </summary>
        public override bool ContainsWritableValues
        {
            get
            {
                // Diagnosis only reads from the device, so the view offers no values to write
                // back.
                return false;
            }
        }
        #endregion

        #region constructor / destructor

        /// <summary>
        /// Ctor
        /// </summary>
        public Diagnosis()
        {
            //// initialize
            InitializeComponent();

            // IsBusy gates both toolbar commands and the generate path. It starts false, so
            // Generate and Close are enabled when the view opens.
            this.IsBusy = false ;
            this.Title = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.TitleDiagnosis;

            ////  initialize GenerateDiagnosisFileToolbarTile
            this.UserStoryName = "Diagnosis";
            // The toolbar texts come from the generated DiagnosisText resource class, so they
            // follow the UI culture at construction time.
            this.DiagnosisCommandToolbar.ToolbarAHeader = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.grpDiagnosticFile;

            this.DiagnosisCommandToolbar.ToolbarAFunction1ButtonHeader = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.ButtonHeaderGenerateDiagnosisFile;
            // The tile's predicate binds to the private CanGenerateDiagnosisFile(object) overload,
            // so the tile is disabled while IsBusy is true.
            this.DiagnosisCommandToolbar.ToolbarAFunction1 = new RelayCommand(param => this.GenerateDiagnosisFileExecuted(), this.CanGenerateDiagnosisFile);
            this.DiagnosisCommandToolbar.ToolbarAFunction1ButtonStyle = (Style)FindResource("IconButtonDiagnose");

            this.DiagnosisCommandToolbar.FinishFunction1ButtonHeader = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.ToolBarClose;
            // Close shares the busy rule, so the view cannot be closed from the toolbar while the
            // worker is still filling DiagnosisData.
            this.DiagnosisCommandToolbar.FinishFunction1 = new RelayCommand(param => this.Close(), this.CanExecuteClose);
            this.DiagnosisCommandToolbar.FinishFunction1ButtonStyle = (Style)FindResource("IconButtonClose");

            // The wait screen raises this event when its button is pressed, and the handler turns
            // that press into a worker cancellation.
            this.DiagnosisWaitScreen.OnProgressBarMessage += new EventHandler(this.DiagnosisWaitScreen_OnProgressBarMessage);

            // Driver events reach OnMeterChanged, which moves the progress bar during device
            // command downloads and archive reads.
            this.ViewModel.MeterChanged += this.OnMeterChanged;
        }
        #endregion

        #region RoutedUICommands

        /// <summary>
        /// Decides if the ClearEventSummaryCommand can execute.
        /// </summary>
        /// <param name="sender">Sender is the origin of the command request.</param>
        /// <param name="e">CanExecuteRoutedEventArgs should be set to indicate if the command can be executed.</param>
        public void CanClearEventSummary(object sender, CanExecuteRoutedEventArgs e)
        {
            // The routed command is enabled exactly when the view model's reset command is.
            e.CanExecute = this.ViewModel.ResetSummaryStatusCommand.CanExecute(null);
        }

        /// <summary>
        /// Decides if the GenerateDiagnosisFileCommand can execute.
        /// </summary>
        /// <param name="sender">Sender is the origin of the command request.</param>
        /// <param name="e">CanExecuteRoutedEventArgs should be set to indicate if the command can be executed.</param>
        public void CanGenerateDiagnosisFile(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same rule as the toolbar tile: enabled only while the view is not busy.
            e.CanExecute = this.CanGenerateDiagnosisFile(null);
        }

        /// <summary>
        /// Clears event summary query.
        /// </summary>
        /// <param name="sender">Sender is the origin of the command request.</param>
        /// <param name="e">ExecutedRoutedEventArgs includes arguments that should be used to execute the command.</param>
        public void ClearEventSummaryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The user is asked to confirm first. The dialog returns an int that is compared
            // against MessageDialogResult values.
            string dialogHeadString = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.DialogClearEventSummaryQuestion;
            int dialogResult = this.DiagnosisMessageScreen.ShowMessageScreen(dialogHeadString, MessageType.OKCancel, Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.btCancel, Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.btOk);

            // Only OK continues. Cancel and any other result return without marking the event
            // handled and leave the summary untouched.
            switch (dialogResult)
            {
                case (int)MessageDialogResult.AbortOrCancelClicked:
                    return;
                case (int)MessageDialogResult.RetryOrOkClicked:
                    break;
                default:
                    return;
            }

            // The reset itself is done by the view model command, which is passed null as its
            // parameter.
            this.ViewModel.ResetSummaryStatusCommand.Execute(null);
            e.Handled = true;
        }

        /// <summary>
        /// Nothing to commit, this view contains no writable values.
        /// </summary>
        public override void CommitChanges()
        {
        }

        /// <summary>
        /// Generate the diagnosis file.
        /// </summary>
        /// <param name="target">Target is the origin of the command request.</param>
        /// <param name="e">ExecutedRoutedEventArgs includes arguments that should be used to execute the command.</param>
        public void GenerateDiagnosisFileExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // Delegates to the private method, which ignores the request while busy; the event is
            // marked handled either way.
            this.GenerateDiagnosisFileExecuted();
            e.Handled = true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Init thread culture.
        /// </summary>
        private static void SetThreadCulture()
        {
            // Runs on the worker thread. The UI culture is built from the user language that I18N
            // reports, so the DiagnosisText strings read on this thread by GetProgress and
            // UpdateProgressBarSubStep come out in that language. CreateSpecificCulture throws for
            // a culture name it does not know.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(I18N.GetUserLanguage());
        }

        /// <summary>
        /// Decides if the diagnosis file can be generated.
        /// </summary>
        /// <param name="obj">Some parameter not used here.</param>
        /// <returns>True if the view is not busy, otherwise false.</returns>
        private bool CanGenerateDiagnosisFile(object obj)
        {
            // Shared by the toolbar RelayCommand and the routed CanExecute handler; the parameter
            // is ignored.
            return !this.IsBusy;
        }

        /// <summary>
        /// Start generating the diagnosis file if the view is not busy.
        /// </summary>
        private void GenerateDiagnosisFileExecuted()
        {
            // Checks again, so a second request during a run does nothing.
            if (this.IsBusy)
            {
                return;
            }

            // IsBusy is set before the worker starts and cleared only in CompleteDiagnosis. Both
            // toolbar commands therefore stay disabled for the whole run, including the reason
            // dialog and the save.
            this.IsBusy = true;
            this.CreateDiagnosticFile();
        }

        /// <summary>
        /// Close the diagnosis user control.
        /// </summary>
        /// <param name="obj">Some parameter not used here.</param>
        /// <returns>True if the view is not busy, otherwise false.</returns>
        private bool CanExecuteClose(object obj)
        {
            // Same rule as CanGenerateDiagnosisFile: closing is refused while a run is active.
            return !this.IsBusy;
        }

        /// <summary>
        /// Close diagnosis user control.
        /// </summary>
        private void Close()
        {
            if (this.IsBusy)
            {
                return;
            }

            // Hides the wait and message overlays and the view itself, then asks the host to
            // navigate home with null event args. UserStoryLoaded makes the view visible again.
            this.DiagnosisWaitScreen.Hide();
            this.DiagnosisMessageScreen.Visibility = System.Windows.Visibility.Hidden;
            this.Visibility = System.Windows.Visibility.Hidden;
            this.InvokeNavigateToHome(this, null);
        }

        /// <summary>
        /// Complete processing after background worker finished his job.
        /// </summary>
        private void CompleteDiagnosis()
        {
            // RunWorkerCompleted is raised on the thread that started the worker, so this method,
            // its dialogs and the save all run on the UI thread.
            this.DiagnosisWaitScreen.Hide();

            // decide if user need to enter a reason for diagnosis by checking IsCanceledByUser
            if (!this.IsCanceledByUser)
            {
                // This is skipped when the user cancelled or the worker threw.
                // RequestDiagnosisReason never sets IsCanceledByUser, so once it runs, the save
                // below follows whether or not the dialog was confirmed.
                this.RequestDiagnosisReason(this.DiagnosisData);
            }

            // decide if user need to save diagnosis data by checking IsCanceledByUser
            if (!this.IsCanceledByUser)
            {
                this.SaveDiagnosisData(this.DiagnosisData);
            }

            // IsBusy is cleared on every path through this method, including cancel and error,
            // which enables Generate and Close again.
            this.IsBusy = false;
        }

        /// <summary>
        /// Get all relevant diagnostic data and store </br>
        /// them to an file.
        /// </summary>
        private void CreateDiagnosticFile()
        {
            // A fresh DataSet is created for each run, so tables from an earlier run are dropped.
            DiagnosisData = new DataSet();

            this.DiagnosisWaitScreen.ExtendedPanelVisibility = System.Windows.Visibility.Visible;

            this.DiagnosisWaitScreen.ProgressBarHeadString = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.prgDiagnosisInProgrogress;
            // The wait screen's button is labelled Cancel; a press arrives at
            // DiagnosisWaitScreen_OnProgressBarMessage.
            this.DiagnosisWaitScreen.ButtonAText = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.btCancel;
            this.DiagnosisWaitScreen.Show();

            // A new worker is created for each run. WorkerSupportsCancellation must be true, or
            // the CancelAsync call in the cancel handler would throw InvalidOperationException.
            this.dataGatherer = new BackgroundWorker();
            this.dataGatherer.WorkerSupportsCancellation = true;
            this.dataGatherer.DoWork += new DoWorkEventHandler(this.DataGathererDoWork);
            this.dataGatherer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.DataGathererRunWorkerCompleted);
            // Returns at once. GatherDiagnosisData runs on a thread-pool thread, and
            // CompleteDiagnosis follows through RunWorkerCompleted.
            this.dataGatherer.RunWorkerAsync();
        }

        /// <summary>
        /// Perform background processing of data gathering.
        /// </summary>
        /// <param name="sender">Sender is the origin of the request.</param>
        /// <param name="e">DoWorkEventArgs includes arguments that should be used to execute the request.</param>
        private void DataGathererDoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork sets neither e.Cancel nor e.Result; a cancel is seen only through
            // IsCanceledByUser and the checks in the recording loops.
            SetThreadCulture();
            this.GatherDiagnosisData();
        }

        /// <summary>
        /// Perform completed processing of data gathering.
        /// </summary>
        /// <param name="sender">Sender is the origin of the request.</param>
        /// <param name="e">RunWorkerCompletedEventArgs should be set to indicate result.</param>
        private void DataGathererRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in GatherDiagnosisData is caught by the BackgroundWorker and
            // arrives here as e.Error. Treating it as a cancel skips the reason dialog and the
            // save, so no partial data set is stored.
            if (e.Error != null)
            {
                this.IsCanceledByUser = true;
            }

            this.CompleteDiagnosis();
        }

        /// <summary>
        /// Cancel diagnosis if requested by user.
        /// </summary>
        /// <param name="sender">Sender is the origin of the requst.</param>
        /// <param name="e">EventArgs should arguments that should be used to react on the event.</param>
        private void DiagnosisWaitScreen_OnProgressBarMessage(object sender, EventArgs e)
        {
            // Button index 0 is taken as the cancel request. CancelAsync only sets
            // CancellationPending, so the worker stops at its next check rather than at once.
            if (this.DiagnosisWaitScreen.MessageResultButtonIndex == 0)
            {
                this.dataGatherer.CancelAsync();
                // The flag is set on the UI thread and read by the worker. GatherDiagnosisData
                // checks it between steps, and RecordSignals and RecordFlow check it in their
                // loops, so a step already running is not interrupted midway.
                this.IsCanceledByUser = true;
            }
        }

        /// <summary>
        /// Download all event archives from device.
        /// </summary>
        /// <param name="diagnosisData">The collection of diagnosis data to fill.</param>
        /// <param name="archiveType">The type of archive.</param>
        private void DownloadArchives(DataSet diagnosisData, ArchiveType archiveType)
        {
            // Copy gives the data set its own table, so the rename below leaves the view model's
            // archive table unchanged.
            diagnosisData.Tables.Add(ViewModel.GetMeterTranslatedArchive(archiveType).EntriesTable.Copy());
            // Add appends, so the last index is the table just added. It is named after the
            // archive type, for example EventLogbook.
            diagnosisData.Tables[diagnosisData.Tables.Count - 1].TableName = archiveType.ToString();
        }

        /// <summary>
        /// Download all parameters needed for diagnosis.
        /// </summary>
        /// <param name="diagnosisData">The collection of diagnosis data to fill.</param>
        /// <param name="registerGroup">The register group.</param>
        /// <returns>True if operation was success.</returns>
        private bool DownloadDiagnosisRegisters(DataSet diagnosisData, RegisterGroup registerGroup)
        {
            // Only AllRegisters creates the parameter table. The group's registers are downloaded
            // first and then read back from the view model cache.
            DataTable tableOfDiagnoseRegisters = null;
            IList<RegisterInfoSet> diagnosisRegisterCollection;

            switch (registerGroup)
            {
                case RegisterGroup.AllRegisters:
                    // The table is added through the DiagnosisData property, but its columns
                    // through the parameter; GatherDiagnosisData passes DiagnosisData itself, so
                    // both refer to the same set. Columns added by name alone are string columns,
                    // so every value is stored as text.
                    tableOfDiagnoseRegisters = this.DiagnosisData.Tables.Add(TabParameters);
                    diagnosisData.Tables[TabParameters].Columns.Add(ColIdent);
                    diagnosisData.Tables[TabParameters].Columns.Add(ColModbusRegisterNumber);
                    diagnosisData.Tables[TabParameters].Columns.Add(ColValueHex);
                    diagnosisData.Tables[TabParameters].Columns.Add(ColRegisterCaption);
                    diagnosisData.Tables[TabParameters].Columns.Add(ColUnit);
                    diagnosisData.Tables[TabParameters].Columns.Add(ColValue);
                    break;
                default:
                    break;
            }

            // DownloadRegisters fills the cache that the next call reads.
            ViewModel.DownloadRegisters(registerGroup);
            diagnosisRegisterCollection = ViewModel.GetCachedRegisterInfoSetCollection(registerGroup);

            // Any group other than AllRegisters leaves the table null, so registers are still downloaded
            // but nothing is recorded and false is returned.
            if (tableOfDiagnoseRegisters == null || diagnosisRegisterCollection == null)
            {
                return false;
            }
            else
            {
                foreach (RegisterInfoSet item in diagnosisRegisterCollection)
                {
                    DataRow currentRow = tableOfDiagnoseRegisters.NewRow();

                    string hexString = string.Empty;
                    // Works on a copy, so reversing a TypeString16 buffer does not change the
                    // register's own buffer.
                    byte[] tempBuffer = new byte[item.RegisterByteRawBuffer.Length];
                    item.RegisterByteRawBuffer.CopyTo(tempBuffer, 0);

                    // TypeString16 registers are reversed as a whole before the pairwise swap
                    // below.
                    if (item.SpecialDatatypeFl500 != string.Empty && item.SpecialDatatypeFl500 == "TypeString16")
                    {
                        Array.Reverse(tempBuffer);
                    }

                    // Each pass swaps one byte pair, writing byte i+1 before byte i. Example:
                    // bytes 12 34 56 78 give "34127856"; for TypeString16 the reversed buffer 78
                    // 56 34 12 gives "56781234".
                    for (int i = 0; i < tempBuffer.Length; i += 2)
                    {
                        hexString += String.Format("{0:X02}", tempBuffer[i + 1]);
                        hexString += String.Format("{0:X02}", tempBuffer[i]);
                    }

                    // Columns are addressed by name, so the order of these assignments does not
                    // matter. Each RegisterInfoSet becomes one row, in cache order.
                    currentRow[ColRegisterCaption] = item.Description;
                    currentRow[ColValueHex] = hexString;
                    currentRow[ColModbusRegisterNumber] = item.RegisterNumber;
                    currentRow[ColIdent] = item.Identifier;
                    currentRow[ColValue] = item.ActualValue;
                    currentRow[ColUnit] = item.CurrentUnit;
                    tableOfDiagnoseRegisters.Rows.Add(currentRow);
                }

                return true;
            }
        }

        /// <summary>
        /// Background worker.
        /// Gathering of diagnostic data.
        /// </summary>
        private void GatherDiagnosisData()
        {
            // Runs on the worker thread. Each step passes the previous end value and a step size
            // to GetProgress, does its work, then returns if the user cancelled. Example: the step
            // ends run 0+1=1, then 1+12.5=13.5, then 13.5+25=38.5.
            float startProgress = 0f;

            // Reset at the start of every run, so a cancel flag left over from an earlier run does
            // not stop this one.
            this.IsCanceledByUser = false;
            this.IsRecordingSignalsInProgress = false;
            this.IsDownloadInProgress = false;

            if (this.IsCanceledByUser)
            {
                return;
            }

            startProgress = this.GetProgress(startProgress, 1);
            // Every register is downloaded into the DiagnosticRegister table.
            this.DownloadDiagnosisRegisters(this.DiagnosisData, RegisterGroup.AllRegisters);

            if (this.IsCanceledByUser)
            {
                return;
            }

            startProgress = this.GetProgress(startProgress, 12.5f);
            // Signal recording sets IsRecordingSignalsInProgress, which keeps OnMeterChanged from
            // moving the bar while this step reports its own sub-progress.
            this.RecordSignals(this.DiagnosisData);

            if (this.IsCanceledByUser)
            {
                return;
            }

            startProgress = this.GetProgress(startProgress, 25);

            // Samples the registers once a second for about 300 seconds unless cancelled.
            this.RecordFlow(this.DiagnosisData);

            if (this.IsCanceledByUser)
            {
                return;
            }

            // 38.5 + 67.25 = 105.75 is capped at 100. From here on GetProgress gets a start of
            // 100, and both bar limits stay at 100 for the remaining archive steps.
            float downloadEventProgress = 67.25f;

            startProgress = this.GetProgress(startProgress, downloadEventProgress);
            // The four archives follow in a fixed order, each copied into its own table named
            // after its type.
            this.DownloadArchives(this.DiagnosisData, ArchiveType.EventLogbook);

            if (this.IsCanceledByUser)
            {
                return;
            }

            startProgress = this.GetProgress(startProgress, 75);
            this.DownloadArchives(this.DiagnosisData, ArchiveType.ParameterLogbook);

            if (this.IsCanceledByUser)
            {
                return;
            }

            this.GetProgress(startProgress, 87.25f);
            this.DownloadArchives(this.DiagnosisData, ArchiveType.MetrologyLogbook);

            if (this.IsCanceledByUser)
            {
                return;
            }

            this.GetProgress(startProgress, 100);
            this.DownloadArchives(this.DiagnosisData, ArchiveType.MeasurementPeriodArchive);
        }

        /// <summary>
        /// Get the progress.
        /// </summary>
        /// <param name="startInPercent">The start point.</param>
        /// <param name="currentStepInPercent">The current step.</param>
        /// <returns>The current progress.</returns>
        private float GetProgress(float startInPercent, float currentStepInPercent)
        {
            // A fixed total estimate in minutes, set on every call. The remaining time shown is
            // this total scaled by the part of the bar not yet reached.
            this.ApproximatedEstimateTimeMin = 8.04f;

            this.ProgressBarStartValue = startInPercent;
            // The end is start plus step, capped at 100. Example: start 38.5 and step 67.25 give
            // 105.75, which is stored as 100.
            this.ProgressBarEndValue = startInPercent + currentStepInPercent;

            if (this.ProgressBarEndValue > 100)
            {
                this.ProgressBarEndValue = 100;
            }

            // The bar jumps to the start of the step; UpdateProgressBarSubStep moves it towards
            // the end while the step runs.
            this.DiagnosisWaitScreen.ProgressBarValue = this.ProgressBarStartValue;
            this.DiagnosisWaitScreen.ProgressBarString = string.Empty;

            // Example: a start of 13.5 leaves 8.04 × 0.865 ≈ 6.95 minutes, shown as 7 with the
            // minute unit.
            float estTime = this.ApproximatedEstimateTimeMin - (this.ApproximatedEstimateTimeMin * (this.ProgressBarStartValue / 100));

            // The int cast truncates, so anything below one whole minute uses the seconds branch.
            // For instance, 0.5 minutes shows as 30 with the second unit, and a start of 100 shows
            // 0 seconds.
            if ((int)estTime > 0)
            {
                this.DiagnosisWaitScreen.ProgressBarHeadString = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.prgEstimatedTime + string.Format(" {0:F0}", estTime) + Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.prgMinuteUnit;
            }
            else
            {
                this.DiagnosisWaitScreen.ProgressBarHeadString = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.prgEstimatedTime + string.Format(" {0:F0}", estTime * 60) + Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.prgSecondUnit;
            }

            // The end value becomes the caller's next start.
            return this.ProgressBarEndValue;
        }

        /// <summary>
        /// Handle messages from meter.
        /// </summary>
        /// <param name="sender">Sender is the origin of the messages.</param>
        /// <param name="e">OnDriverEventArgs includes arguments that should be handled.</param>
        private void OnMeterChanged(object sender, OnDriverEventArgs e)
        {
            switch (e.EventAction)
            {
                case EventActions.ExecuteDeviceCommand:
                    // Any device command result other than Done ends the download state, which
                    // stops the default branch from reading action status.
                    if (e.EventActionResult == EventActionResults.Done)
                    {
                        this.IsDownloadInProgress = true;
                    }
                    else
                    {
                        this.IsDownloadInProgress = false;
                    }

                    break;
                case EventActions.ReadArchiv:
                    // Archive reads report their own progress through Params while in progress;
                    // other results are ignored.
                    if (e.EventActionResult == EventActionResults.InProgress)
                    {
                        if (e.Params != null)
                        {
                            object[] baunchOfParameters = (object[])e.Params;

                            // The fraction is the first parameter divided by the second: 3 and 12
                            // give 0.25 of the current step's range.
                            this.UpdateProgressBarSubStep(Convert.ToSingle(baunchOfParameters[0]) / Convert.ToSingle(baunchOfParameters[1]));
                        }
                    }

                    break;
                default:
                    // Action status drives the bar only while a device command download is active
                    // and signal recording is not.
                    if (this.IsRecordingSignalsInProgress == false && this.IsDownloadInProgress == true)
                    {
                        ActionStatus stat = this.ViewModel.GetMeterActionStatus();

                        // A zero total is skipped, because the float division would give infinity
                        // or NaN.
                        if (stat.TotalSteps != 0)
                        {
                            this.UpdateProgressBarSubStep((float)stat.CurrentStep / stat.TotalSteps);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Records flow readings, with 'var' readings. Variables are choosen according spec.<br/>
        /// Sample rate is akward.
        /// </summary>
        /// <param name="diagnosisData">The collection of diagnosis data.</param>
        private void RecordFlow(DataSet diagnosisData)
        {
            // Recording duration in seconds, compared with the stopwatch below.
            int recordTime = 0;

            recordTime = 300;

            Stopwatch timer = new Stopwatch();

            ////get index of first variable
            IList<RegisterInfoSet> meterReadingCache = this.ViewModel.GetCachedRegisterInfoSetCollection(RegisterGroup.ReadDiagnosticRegister);

            List<string> columnList = new List<string>();
            // posCounter stays -1 until the actual flow rate register is found. From there,
            // registers are taken in cache order while the counter, which starts at 2 and rises by
            // each register's size, is at most 166. Example: with every size 2 the counter runs 2,
            // 4, …, 166, so 83 registers are taken, the first being the flow rate itself.
            int posCounter = -1;

            foreach (RegisterInfoSet item in meterReadingCache)
            {
                if (item.Identifier == RegKey.REG_FLOWRATE_ACTUAL)
                {
                    if (posCounter <= 0)
                    {
                        posCounter = 2;
                    }
                }

                if (posCounter >= 0 && posCounter <= 166)
                {
                    posCounter += item.RegisterSize;
                    columnList.Add(item.Identifier);
                }
            }

            ////create flow table and create columns
            diagnosisData.Tables.Add(TabFlowReadings);
            // Column 0 holds the meter time stamp. One column per collected register follows,
            // named identifier[unit], in columnList order; the row filling below relies on that
            // order.
            diagnosisData.Tables[TabFlowReadings].Columns.Add(ColDateTimeStamp);

            ////create a column per variable
            foreach (string identifier in columnList)
            {
                RegisterInfoSet currentRegInfo = ViewModel.GetCacheValue(identifier);
                diagnosisData.Tables[TabFlowReadings].Columns.Add(currentRegInfo.Identifier + "[" + currentRegInfo.CurrentUnit + "]");
            }

            //// enable temporary polling
            ViewModel.SetupReadTemporarilyValues("Diagnosis", columnList);
            // The registers in columnList are registered for temporary reading under the name
            // Diagnosis before sampling starts.
            ViewModel.EndInitReadTemporarilyValues("Diagnosis");

            timer.Start();
            do
            {
                if (ViewModel != null && ViewModel.MeterValues != null) ////null checks needed because of i18n repetitive initialization
                {
                    // A new event that is never signalled, so WaitOne always waits the full 1000
                    // ms; at most one row is written per second.
                    new AutoResetEvent(false).WaitOne(1000);

                    ////get values
                    DataRow columnStringRow = diagnosisData.Tables[TabFlowReadings].NewRow();

                    int count = 0;

                    // Index 0 is the time stamp column, and the values follow in the same order as
                    // their columns.
                    columnStringRow[count++] = ViewModel.GetCacheMeterDateTime();

                    foreach (string identifier in columnList)
                    {
                        columnStringRow[count++] = ViewModel.GetCacheValue(identifier).ActualValue;
                    }

                    diagnosisData.Tables[TabFlowReadings].Rows.Add(columnStringRow);

                    // The row is added before the time check, so a full 300-second run ends with
                    // about 301 rows.
                    if (timer.Elapsed.TotalSeconds > recordTime)
                    {
                        break;
                    }

                    // Sub-progress is elapsed time over 300 seconds; for example, 150 s gives 0.5
                    // of the step.
                    this.UpdateProgressBarSubStep((float)timer.Elapsed.TotalSeconds / recordTime);
                }
            }
            while (IsCanceledByUser == false && dataGatherer != null && !(dataGatherer.CancellationPending == true));

            // Reached after 300 seconds, after a user cancel, or after a pending worker
            // cancellation.
            if (ViewModel != null)
            {
                // Temporary polling is cleared and then restored to the actual flow rate; the view
                // model's status polling, cleared with it as it has the same name, is started again.
                ViewModel.ClearReadTemporarilyValues("Diagnosis");
                this.ViewModel.SetupReadTemporarilyValues("Diagnosis", new List<string>() { RegKey.REG_FLOWRATE_ACTUAL });
                this.ViewModel.StartDataBinding(this.UserStoryName);
                this.ViewModel.FinalizeDataBinding();
            }
        }

        /// <summary>
        /// Records signal strength.
        /// </summary>
        /// <param name="diagnosisData">The collection of diagnosis data.</param>
        private void RecordSignals(DataSet diagnosisData)
        {
            // Builds a transposed table in which rows are quantities and samples. Each recording
            // becomes a column named AB or BA with the path number and a serial, such as AB1_NR0.
            PathSignal recordData = null;
            int pathIterator = 0;
            int signalIterator = 0;
            int serialNoAB1 = 0;
            int serialNoBA1 = 0;
            int serialNoAB2 = 0;
            int serialNoBA2 = 0;
            int serialNoAB3 = 0;
            int serialNoBA3 = 0;
            int initRow = 0;
            int recordingCounter = 0;
            // The do-while runs its body once and then repeats while recordingCounter++ < 10,
            // which gives 11 passes of up to six recordings each.
            int signalCentsCount = 10;

            // Set for the whole method so that OnMeterChanged does not move the bar from action
            // status; it is cleared at the end, after a cancel as well.
            this.IsRecordingSignalsInProgress = true;

            ////create table for signals
            if (diagnosisData.Tables.Contains(TabSignalsReadings))
            {
                // An existing signal table is replaced, not appended to.
                diagnosisData.Tables.Remove(TabSignalsReadings);
            }

            diagnosisData.Tables.Add(TabSignalsReadings);

            initRow = 0;

            Stopwatch timer = new Stopwatch();

            ////Collect Variables
            IList<RegisterInfoSet> variables = this.ViewModel.GetCachedRegisterInfoSetCollection(RegisterGroup.ReadDiagnosticRegister);

            // One identifier list per path, built from the diagnostic register cache.
            List<string>[] signalVariables = new List<string>[3] { new List<string>(), new List<string>(), new List<string>() };
            bool tempFindMatchVOG = false;
            bool tempFindMatchZero = false;
            // For each path, every register from that path's VOG_AVG register up to and including
            // its ZEROERROR_BA register is collected in cache order, then the scan stops. Example:
            // a cache of A, REG_PATH1_VOG_AVG, B, C, REG_PATH1_ZEROERROR_BA, D gives path 0 the
            // list REG_PATH1_VOG_AVG, B, C, REG_PATH1_ZEROERROR_BA.
            for (pathIterator = 0; pathIterator < 3; pathIterator++)
            {
                tempFindMatchVOG = false;
                tempFindMatchZero = false;
                foreach (RegisterInfoSet item in variables)
                {
                    switch (pathIterator)
                    {
                        case 0:
                            if (item.Identifier == RegKey.REG_PATH1_VOG_AVG)
                            {
                                tempFindMatchVOG = true;
                            }

                            if (item.Identifier == RegKey.REG_PATH1_ZEROERROR_BA)
                            {
                                tempFindMatchZero = true;
                            }

                            break;
                        case 1:
                            if (item.Identifier == RegKey.REG_PATH2_VOG_AVG)
                            {
                                tempFindMatchVOG = true;
                            }

                            if (item.Identifier == RegKey.REG_PATH2_ZEROERROR_BA)
                            {
                                tempFindMatchZero = true;
                            }

                            break;
                        case 2:
                            if (item.Identifier == RegKey.REG_PATH3_VOG_AVG)
                            {
                                tempFindMatchVOG = true;
                            }

                            if (item.Identifier == RegKey.REG_PATH3_ZEROERROR_BA)
                            {
                                tempFindMatchZero = true;
                            }

                            break;
                        default:
                            break;
                    }

                    // After the VOG match the flag stays set, so every following register is added
                    // until the zero-error register ends the list.
                    if (tempFindMatchVOG == true || tempFindMatchZero == true)
                    {
                        signalVariables[pathIterator].Add(item.Identifier);

                        if (tempFindMatchZero == true)
                        {
                            tempFindMatchVOG = false;
                            tempFindMatchZero = false;
                            break;
                        }
                    }
                }
            }

            ////create columns

            DataColumn descriptionColumn = diagnosisData.Tables[TabSignalsReadings].Columns.Add("Description");

            initRow = 0;

            // Creates 13 rows for the annotations below plus one per path-1 register; sample rows
            // are added later as needed.
            for (initRow = 0; initRow < 13 + signalVariables[0].Count; initRow++)
            {
                diagnosisData.Tables[TabSignalsReadings].Rows.Add(diagnosisData.Tables[TabSignalsReadings].NewRow());
            }

            initRow = 0;

            string tempIdentifier;

            foreach (string item in signalVariables[0])
            {
                // Labels come from the path-1 list with every "1" replaced by "x" and the unit
                // appended, so an identifier containing PATH1 reads PATHx. Paths 2 and 3 write
                // their register values into the same rows by position.
                tempIdentifier = this.ViewModel.GetCacheValue(item).Identifier.Replace("1", "x");
                tempIdentifier = tempIdentifier + " [" + this.ViewModel.GetCacheValue(item).CurrentUnit + "]";
                diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = tempIdentifier;
            }

            ////annotations
            ////init Rows with names
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = ColDateTimeStamp;
            // These label rows follow the register rows in a fixed order, which the value writes
            // in the recording loop match position by position.
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = "SampleRateInHz[Hz]";
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = ColSignalNumber;
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = ColDataReady;
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = "DemodSample[Sample]";
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = "PhaseSample[Sample]";
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = "Pretime[µs]";
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = "WinSize[Sample]";
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = "ZeroPhase[Sample]";
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = "XScaleAmplitudeMin[µs]";
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = "XScaleAmplitudeMax[µs]";
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = ColYScaleAmplitudeMin;
            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = ColYScaleAmplitudeMax;

            // cCount counts stored recordings for the progress fraction; pNr selects which path's
            // register list supplies the column's values.
            int cCount = 0;
            int pNr = 0;
            do
            {
                // signalIterator has no increment clause. It advances only after a recording is
                // stored, so a failed attempt retries the same case after a 200 ms sleep.
                for (signalIterator = 0; signalIterator < 7 && IsCanceledByUser == false; )
                {
                    // Cases 0 to 5 cover paths 1 to 3, calling GetSignalData with false for the AB
                    // column and true for the BA column. Each path's registers are downloaded
                    // first, so the register rows hold values read for that recording.
                    switch (signalIterator)
                    {
                        case 0:
                            pNr = 0;
                            this.ViewModel.DownloadRegisters(signalVariables[0]);
                            recordData = ViewModel.GetSignalData(1, false);
                            // A column is added on every attempt, including retried ones, so the
                            // serial in the name counts attempts per path and side.
                            // SaveDiagnosisData passes _NR as this table's
                            // ColumnNameRemoveStringAt.
                            descriptionColumn = diagnosisData.Tables[TabSignalsReadings].Columns.Add("AB1_NR" + serialNoAB1);
                            serialNoAB1++;
                            break;
                        case 1:
                            pNr = 0;
                            this.ViewModel.DownloadRegisters(signalVariables[0]);
                            recordData = ViewModel.GetSignalData(1, true);
                            descriptionColumn = diagnosisData.Tables[TabSignalsReadings].Columns.Add("BA1_NR" + serialNoBA1);
                            serialNoBA1++;
                            break;
                        case 2:
                            pNr = 1;
                            ViewModel.DownloadRegisters(signalVariables[1]);
                            recordData = ViewModel.GetSignalData(2, false);
                            descriptionColumn = diagnosisData.Tables[TabSignalsReadings].Columns.Add("AB2_NR" + serialNoAB2);
                            serialNoAB2++;
                            break;
                        case 3:
                            pNr = 1;
                            ViewModel.DownloadRegisters(signalVariables[1]);
                            recordData = ViewModel.GetSignalData(2, true);
                            descriptionColumn = diagnosisData.Tables[TabSignalsReadings].Columns.Add("BA2_NR" + serialNoBA2);
                            serialNoBA2++;
                            break;
                        case 4:
                            pNr = 2;
                            ViewModel.DownloadRegisters(signalVariables[2]);
                            recordData = ViewModel.GetSignalData(3, false);
                            descriptionColumn = diagnosisData.Tables[TabSignalsReadings].Columns.Add("AB3_NR" + serialNoAB3);
                            serialNoAB3++;
                            break;
                        case 5:
                            pNr = 2;
                            ViewModel.DownloadRegisters(signalVariables[2]);
                            recordData = ViewModel.GetSignalData(3, true);
                            descriptionColumn = diagnosisData.Tables[TabSignalsReadings].Columns.Add("BA3_NR" + serialNoBA3);
                            serialNoBA3++;
                            break;
                    }

                    // Values are written only when GetSignalData returned initialized data;
                    // otherwise the new column stays empty.
                    if (recordData != null && recordData.IsInitialized)
                    {
                        initRow = 0;

                        foreach (string item in signalVariables[pNr])
                        {
                            diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = this.ViewModel.GetCacheValue(item).ActualValue;
                        }

                        // The first annotation row gets the meter time at the moment of this
                        // recording. Channel then fills the SignalNumber row and SignalReady the
                        // DataReady row, by position.
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = this.ViewModel.GetCacheMeterDateTime();
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.SampleRateHz;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.Channel;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.SignalReady;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.DemodSample;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.PhaseSample;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.XScaleAmplitudeMin;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.WinSize;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.ZeroPhase;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.XScaleAmplitudeMin;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.XScaleAmplitudeMax;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.YScaleAmplitudeMin;
                        diagnosisData.Tables[TabSignalsReadings].Rows[initRow++][descriptionColumn] = recordData.YScaleAmplitudeMax;

                        //// create and fill records according signalData size
                        int signalRecordCount = 0;
                        foreach (DataRow row in recordData.SignalData.Rows)
                        {
                            // Sample rows are created on demand. When a signal has more samples
                            // than there are rows, a row labelled Sample plus its index is added,
                            // so the table grows to the longest signal.
                            if (initRow + signalRecordCount >= diagnosisData.Tables[TabSignalsReadings].Rows.Count)
                            {
                                diagnosisData.Tables[TabSignalsReadings].Rows.Add(diagnosisData.Tables[TabSignalsReadings].NewRow());
                                diagnosisData.Tables[TabSignalsReadings].Rows[initRow + signalRecordCount][0] = ColSignalData + signalRecordCount;
                            }
                            // The AMPLITUDE column of the signal data supplies this recording's
                            // sample values.
                            diagnosisData.Tables[TabSignalsReadings].Rows[initRow + signalRecordCount][descriptionColumn] = row["AMPLITUDE"];
                            signalRecordCount++;
                        }

                        signalIterator++;
                        // Progress is stored recordings over 60, giving 0 for the first because of
                        // the post-increment. Past 1, UpdateProgressBarSubStep caps the bar at the
                        // step's end.
                        UpdateProgressBarSubStep((float)cCount++ / (float)(signalCentsCount * 6));
                    }
                    else
                    {
                        Thread.Sleep(200);
                    }
                }
            }
            while (recordingCounter++ < signalCentsCount && IsCanceledByUser == false);

            IsRecordingSignalsInProgress = false;
        }

        /// <summary>
        /// Request diagnosis reason from user.
        /// </summary>
        /// <param name="diagnosisData">The collection of diagnosis data.</param>
        private void RequestDiagnosisReason(DataSet diagnosisData)
        {
            // A modal fill-in dialog on the UI thread. Its result only decides whether the entered
            // lines are kept, and 0 is treated as confirmed.
            int dialogResult = this.DiagnosisDescriptionDialog.ShowDialogFillIn(Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.HeadDiagnosisFillIn, Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.btOk, Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.btCancel, "", "", 400, 260, 280, 120, true, false, new List<string>() { "..", "" });

            List<string> userInputStringCollection = this.DiagnosisDescriptionDialog.GetInputStrings();

            // Any earlier description table is replaced. The table is always added, so a dismissed
            // dialog still leaves an empty description table in the file.
            if (diagnosisData.Tables.Contains(TabUserDescription))
            {
                diagnosisData.Tables.Remove(TabUserDescription);
            }

            diagnosisData.Tables.Add(TabUserDescription);
            diagnosisData.Tables[TabUserDescription].Columns.Add(ColUserDescription);

            if (dialogResult == 0 && userInputStringCollection != null)
            {
                // Each input string becomes one row of the single UserDescription column.
                foreach (string userInputString in userInputStringCollection)
                {
                    DataRow currentRow = diagnosisData.Tables[TabUserDescription].NewRow();
                    currentRow[0] = userInputString;
                    diagnosisData.Tables[TabUserDescription].Rows.Add(currentRow);
                }
            }
        }

        /// <summary>
        /// Save complete raw data of diagnosis to a file.
        /// </summary>
        /// <param name="diagnosisData">The collection of diagnosis data.</param>
        private void SaveDiagnosisData(DataSet diagnosisData)
        {
            // Nothing is stored for a null or empty set.
            if (diagnosisData == null || diagnosisData.Tables.Count == 0)
            {
                return;
            }

            Dictionary<string, TableStoreInstruction> instructionCollection = new Dictionary<string, TableStoreInstruction>();
            TableStoreInstruction storeInstruction;

            // Builds one store instruction per table, keyed by table name, for FileStorageService.
            foreach (DataTable item in diagnosisData.Tables)
            {
                storeInstruction = new TableStoreInstruction();

                storeInstruction.TableName = item.TableName;

                switch (item.TableName)
                {
                    case TabParameters:
                        // The parameter table is stored without its column header row, with
                        // SpezialValueSeperatorLeft and SpezialValueSeperatorRight set to [ and ].
                        storeInstruction.ColumnHeaders = false;
                        storeInstruction.SpezialValueSeperatorLeft = "[";
                        storeInstruction.SpezialValueSeperatorRight = "]";
                        break;
                    case TabSignalsReadings:
                        storeInstruction.ColumnNameRemoveStringAt = "_NR";
                        break;
                    default:
                        break;
                }

                instructionCollection.Add(item.TableName, storeInstruction);
            }

            // Reads the device serial register from the view model cache. Convert.ToInt32 gives 0
            // for a null value and throws for text that is not an integer; the exception would
            // leave CompleteDiagnosis on the UI thread.
            int deviceSerialNumber = Convert.ToInt32(this.ViewModel.GetCacheValue(RegKey.REG_DEVICE_SERIAL).ActualValue);
            FileStorageService.StoreDataSetByExtension(deviceSerialNumber, "Diagnostic", true, diagnosisData, instructionCollection);
        }

        /// <summary>
        /// Update progress bar message.
        /// </summary>
        /// <param name="percent">The current progress value.</param>
        private void UpdateProgressBarSubStep(float percent)
        {
            // Linear interpolation within the range set by the last GetProgress call. Example: a
            // range of 13.5 to 38.5 with percent 0.4 gives 23.5. Values above the end are capped;
            // values below the start are not.
            float value = this.ProgressBarStartValue + ((this.ProgressBarEndValue - this.ProgressBarStartValue) * percent);

            if (value > this.ProgressBarEndValue)
            {
                value = this.ProgressBarEndValue;
            }

            this.DiagnosisWaitScreen.ProgressBarString = string.Empty;
            this.DiagnosisWaitScreen.ProgressBarValue = value;

            // Remaining time follows the same rule as in GetProgress: at 23.5 it is 8.04 × 0.765 ≈
            // 6.15, shown as 6 minutes.
            float estTime = this.ApproximatedEstimateTimeMin - (this.ApproximatedEstimateTimeMin * (value / 100));

            if ((int)estTime > 0)
            {
                this.DiagnosisWaitScreen.ProgressBarHeadString = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.prgEstimatedTime + string.Format(" {0:F0}", estTime) + Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.prgMinuteUnit;
            }
            else
            {
                this.DiagnosisWaitScreen.ProgressBarHeadString = Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.prgEstimatedTime + string.Format(" {0:F0}", estTime * 60) + Norvatec.FlowGate500.UserInterface.UserStory.Diagnosis.Resources.DiagnosisText.prgSecondUnit;
            }
        }

        /// <summary>
        /// Start data binding if user story is loaded.
        /// </summary>
        /// <param name="sender">Sender is the origin of the request.</param>
        /// <param name="e">RoutedEventArgs includes routed event parameters.</param>
        private void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            // Makes the view visible again after Close hid it and hides any overlays left from a
            // previous visit.
            this.Visibility = System.Windows.Visibility.Visible;
            this.DiagnosisWaitScreen.Hide();
            this.DiagnosisMessageScreen.Visibility = System.Windows.Visibility.Hidden;
            // StartDataBinding is paired with FinalizeDataBinding under UserStoryName; RecordFlow
            // repeats the same pair after its temporary polling.
            this.ViewModel.StartDataBinding(this.UserStoryName);
            this.ViewModel.FinalizeDataBinding();
        }

        /// <summary>
        /// Start data unbinding if user story is unloaded.
        /// </summary>
        /// <param name="sender">Sender is the origin of the request.</param>
        /// <param name="e">RoutedEventArgs includes unrouted event parameters.</param>
        private void UserStoryUnLoaded(object sender, RoutedEventArgs e)
        {
            // Unloading hides the overlays and ends the binding started in UserStoryLoaded.
            this.DiagnosisWaitScreen.Hide();
            this.DiagnosisMessageScreen.Visibility = System.Windows.Visibility.Hidden;
            this.ViewModel.ClearDataBinding();
       }
        #endregion
    }
    #endregion
}
