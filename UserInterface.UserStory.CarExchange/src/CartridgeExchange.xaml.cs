/*
 * Runs a cartridge replacement on a meter in two stages. A download reads five identification
 * registers plus the cartridge-replacement register group on a worker thread, shows each row and
 * stores the rows as a data set file named after the device serial number. An upload loads such a
 * file on another worker thread and switches the meter to maintenance mode. It writes the three
 * unit registers first, then the remaining registers, reads the new cartridge's identification
 * back for the report, and offers a restart when the units changed. The flags IsBusy,
 * IsDownloadProgress and IsUploadProgress gate every command. MeterEventHandler sets the progress
 * flags and bars from driver events, and OnEndOfLocalProcess clears the flags when a worker
 * finishes; UserStoryLoaded and UserStoryUnLoaded attach and detach these handlers as a pair.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.BusinessLogic.UnitConversion;
using Norvatec.FlowGate500.Domain.Frontend.I18n;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Driver.Device.G4;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.Infrastructure.StorageService;
using Norvatec.FlowGate500.Infrastructure.Trace;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.CarExchange.Reports;
using Norvatec.FlowGate500.UserInterface.UserStory.CarExchange.Resources;
using Norvatec.FlowGate500.UserInterface.UserStory.CarExchange.ViewModel;
using Norvatec.FlowGate500.UserInterface.UserStory.ViewModel;

namespace Norvatec.FlowGate500.UserInterface.UserStory.CarExchange
{
    public partial class CartridgeExchange
    {
        #region Upload Ignore register merge

        /// <summary>
        /// Registers removed from the download list even when they belong to the
        /// cartridge-replacement group. Battery levels and clock values therefore never reach the
        /// stored file and are never written back by an upload of that file.
        /// </summary>
        private static readonly List<string> UploadIgnoreList = new List<string>
        {
            RegKey.REG_PWR_BAT_1_LEVEL,
            RegKey.REG_PWR_BAT_2_LEVEL,
            RegKey.REG_RTC_DATE,
            RegKey.REG_RTC_TIME,
            RegKey.REG_RTC_TIMESTAMP
        };

        #endregion Upload Ignore register merge

        #region Commands

        /// <summary>
        /// Routed command served by the DownloadCommandCanExecute and DownloadCommandExecuted pair
        /// below.
        /// </summary>
        public static RoutedUICommand DownloadCommand = new RoutedUICommand("DownloadCommand", "DownloadCommand",
            typeof(ViewBase));

        /// <summary>
        /// Routed command served by the UploadCommandCanExecute and UploadCommandExecuted pair
        /// below.
        /// </summary>
        public static RoutedUICommand UploadCommand = new RoutedUICommand("UploadCommand", "UploadCommand",
            typeof(ViewBase));

        #endregion Commands

        #region Ereignisse

        /// <summary>
        /// Raised on the worker thread, or through a dispatcher operation's Completed, when a
        /// download or upload ends, including error paths. It has a subscriber only between
        /// UserStoryLoaded and UserStoryUnLoaded, so every raise checks it for null first.
        /// </summary>
        private event EventHandler OnEndOfLocalProcess;

        #endregion Ereignisse

        #region Members

        /// <summary>
        /// Column names shared by the download, which writes the file, and the upload, which reads
        /// it. Renaming one makes files stored earlier unreadable by the upload.
        /// </summary>
        private const string ColummnRegisterIdent = "RegisterIdent";
        private const string ColumnRegisterType = "RegisterType";
        private const string ColumnRegisterUnit = "RegisterUnit";
        private const string ColumnRegisterValue = "RegisterValue";

        /// <summary>
        /// The upload's Load filters only by this extension, while the download's Store also passes
        /// the file name and the serial number.
        /// </summary>
        private const string PropConfigFileExtension = "dat";
        private const string PropConfigFileName = "MeterExchange";

        /// <summary>
        /// Rebuilt from scratch at the start of every download; the same list is then used both to
        /// read the registers and to fetch them back from the cache.
        /// </summary>
        private readonly List<string> _exchangeKeys = new List<string>();
        /// <summary>
        /// Filled after a successful upload by reading the new cartridge's identification and CRCs
        /// from the device; set invalid when the upload result is a failure.
        /// </summary>
        private readonly CartridgeData cartridgeDataNew = new CartridgeData();
        /// <summary>
        /// Filled during the upload from the identification rows of the loaded file. These rows are
        /// routed here and are never written to the device.
        /// </summary>
        private readonly CartridgeData cartridgeDataOld = new CartridgeData();
        /// <summary>
        /// Holds the units read from the meter values before any register is written, so that they
        /// can be compared with the units after the unit registers are written.
        /// </summary>
        private readonly CartridgeData cartridgeDataCurrentDevice = new CartridgeData();
        /// <summary>
        /// Looked up during the upload with keys of the form Identifier_value to show a readable
        /// text for table-coded registers.
        /// </summary>
        private readonly ExtendedResourceManager resourceManagerRanges = I18N.GetLocalResourceManager("Resources.RangesText");
        /// <summary>
        /// Built once in the constructor and used for value conversion in both directions of the
        /// exchange.
        /// </summary>
        private UnitConverter _unitConverter;

        #endregion Members

        /// <summary>
        /// The view model is assigned before InitializeComponent, so the DataContext already exists
        /// while the markup is loaded.
        /// </summary>
        public CartridgeExchange(MeterViewModel meterViewModel) : base(meterViewModel, "CARTRIDGE REPLACEMENT")
        {
            ViewModel = new ViewModel.CartrigeExchangeViewModel();
            InitializeComponent();

            Title = CartridgeExchangeText.TitleCartridgeReplacement;

            // The pressure offset is taken from the meter values once, at construction;
            // Convert.ToDecimal throws here if that value cannot be converted.
            _unitConverter = new UnitConverter(Convert.ToDecimal(MeterViewModel.MeterValues[RegKey.REG_PRESSURE_OFFSET].Value));

            #region Report Button

            CarExchangeCommandToolbar.FinishFunction1ButtonHeader = CartridgeExchangeText.ToolBarReport;
            CarExchangeCommandToolbar.FinishFunction1ButtonStyle = (Style)FindResource("IconButtonReport");
            // The report button is enabled only after an upload has been started and no transfer
            // is running; see CanExecuteCreateReport.
            CarExchangeCommandToolbar.FinishFunction1 = new RelayCommand(param => {
                                                                                      CreateReport();
                                                                                  },
                                                                                    CanExecuteCreateReport);

            #endregion Report Button

            #region Schließen Button

            CarExchangeCommandToolbar.FinishFunction2ButtonHeader = CartridgeExchangeText.ToolBarClose;
            // Close is bound together with CanExecuteClose, and Close repeats the same busy check
            // itself.
            CarExchangeCommandToolbar.FinishFunction2 = new RelayCommand(param => {
                                                                                      Close();
                                                                                  },
                                                                                    CanExecuteClose);
            CarExchangeCommandToolbar.FinishFunction2ButtonStyle = (Style)FindResource("IconButtonClose");
            CarExchangeCommandToolbar.ToolbarEditVisibility = System.Windows.Visibility.Collapsed;

            #endregion Schließen Button

            // Only these four roles may open this view.
            AccessGrantedForRoles = new List<UserRole> { UserRole.ExpertUser, UserRole.ServiceLevel2, UserRole.ServiceLevel3, UserRole.ManufacturerDeviceService };
            // Created here because the upload clears it at the start and the report reads it, so
            // it must never be null.
            RegisterTransferInfos = new List<RegisterTransferInfo>();
        }

        #region Properties

        /// <summary>
        /// Always false: nothing is edited in this view, and all device writes happen inside
        /// UploadRegisters.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            get { return false; }
        }

        /// <summary>
        /// Always false for the same reason; CommitChanges below accordingly does nothing.
        /// </summary>
        public override bool ContainsWritableValues
        {
            get { return false; }
        }

        /// <summary>
        /// Reads the DataContext through a cast, so it returns null if the DataContext is ever set
        /// to another type.
        /// </summary>
        public CartrigeExchangeViewModel ViewModel
        {
            get { return DataContext as CartrigeExchangeViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Set to true and false by MeterEventHandler from read-collection events; also cleared by
        /// CartridgeExchangeOnEndOfLocalProcess.
        /// </summary>
        private bool IsDownloadProgress { get; set; }

        /// <summary>
        /// Set from write-collection events in MeterEventHandler; cleared by the end-of-process
        /// handler and at the end of a successful upload.
        /// </summary>
        private bool IsUploadProgress { get; set; }

        /// <summary>
        /// Filled during the upload with one entry per register that was prepared for writing, then
        /// consumed by CreateReport.
        /// </summary>
        private List<RegisterTransferInfo> RegisterTransferInfos { get; set; }

        #endregion Properties

        #region Methoden

        /// <summary>
        /// No-op, matching ContainsUnwrittenChanges being false.
        /// </summary>
        public override void CommitChanges()
        {
        }

        #region Download Register

        /// <summary>
        /// Download ausführbar?
        /// </summary>
        public void DownloadCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Download is blocked while any download, upload or other busy state is active.
            e.CanExecute = !IsBusy && !IsDownloadProgress && !IsUploadProgress;
        }

        public void DownloadCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // IsBusy is set on the UI thread before the worker starts, so the command disables at
            // once. It stays set until OnEndOfLocalProcess runs.
            IsBusy = true;
            DownloadStatusListBox.Items.Clear();

            // Unlike the upload thread, this one gets no culture assignment; the table it builds
            // uses an explicit de-DE locale instead.
            var thread1 = new Thread(DownloadRegisters);
            thread1.Start();
        }

        /// <summary>
        /// Shows the view with the report and message overlays hidden and always reports success.
        /// </summary>
        public override bool Start()
        {
            Visibility = System.Windows.Visibility.Visible;
            CartridgeExchangeReportScreen.Visibility = System.Windows.Visibility.Collapsed;
            CartridgeMessageScreen.Visibility = System.Windows.Visibility.Collapsed;

            return true;
        }

        #endregion Download Register

        #region Upload Register

        /// <summary>
        /// Upload ausführbar?
        /// </summary>
        public void UploadCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Upload is allowed only while the meter is not locked, in addition to the usual busy
            // checks.
            bool deviceProtected = !MeterViewModel.Meter.IsLocked;

            e.CanExecute = !IsBusy && !IsDownloadProgress && !IsUploadProgress && deviceProtected;
        }

        public void UploadCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // ready for report generation
            UploadExecuted = true;

            // Set before the file dialog and prompt, so that no other command starts in between.
            IsBusy = true;

            // clear StatusListBox
            UploadStatusListBox.Items.Clear();

            // load saved configuration data file
            DataSet dataSet = FileStorageService.Load(-1, new[] { PropConfigFileExtension });

            // When no data set comes back, the busy flag is reset and no worker thread is started.
            if (dataSet == null)
            {
                IsBusy = false;
                return;
            }

            // Question message screen 
            int result = CartridgeMessageScreen.ShowMessageScreen(CartridgeExchangeText.QuestionTransferCounters,
                                                                  MessageType.Prompt,
                                                                  Base.Resources.MessageUserCtrl.LabelYes,
                                                                  Base.Resources.MessageUserCtrl.LabelNo,
                                                                  string.Empty, string.Empty,
                                                                  null);

            // Only a result of 1 excludes the counter registers; every other result, including any
            // unexpected value, keeps them in the upload.
            bool includeCounters = result != 1;

            // The worker gets the current culture and the user's UI language, so message texts and
            // resource lookups it triggers use the same language as the UI.
            var thread1 = new Thread(() => UploadRegisters(dataSet, includeCounters))
                              {
                                  CurrentCulture = CultureInfo.CurrentCulture,
                                  CurrentUICulture = CultureInfo.CreateSpecificCulture(I18N.GetUserLanguage())
                              };
            // Runs UploadRegisters; its finally block raises OnEndOfLocalProcess to clear the busy
            // state.
            thread1.Start();
        }

        #endregion Upload Register

        #region Hilfsmethoden

        /// <summary>
        /// Closing is blocked while any transfer or busy state is active.
        /// </summary>
        private bool CanExecuteClose(object obj)
        {
            return !IsBusy && !IsDownloadProgress && !IsUploadProgress;
        }

        /// <summary>
        /// Requires UploadExecuted, which UploadCommandExecuted sets at its start. The report can
        /// therefore also be enabled after an upload that failed or was aborted.
        /// </summary>
        private bool CanExecuteCreateReport(object obj)
        {
            return !IsBusy && !IsDownloadProgress && !IsUploadProgress && UploadExecuted;
        }

        /// <summary>Flag if upload was successful for report generation</summary>
        protected bool UploadExecuted { get; set; }

        /// <summary>
        /// Runs on whatever thread raised the event, usually a worker.
        /// CommandManager.InvalidateRequerySuggested is posted to the UI dispatcher so that all
        /// CanExecute checks run again there and the buttons re-enable.
        /// </summary>
        private void CartridgeExchangeOnEndOfLocalProcess(object sender, EventArgs e)
        {
            IsUploadProgress = false;
            IsDownloadProgress = false;
            IsBusy = false;

            Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
        }

        /// <summary>
        /// Empty handler; it is attached and detached only to keep the subscription paired.
        /// </summary>
        private void CartridgeExchangeReportScreenOnCloseButton(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Ignored while busy or transferring, so a running worker cannot lose its view.
        /// </summary>
        private void Close()
        {
            if (IsBusy || IsDownloadProgress || IsUploadProgress)
            {
                return;
            }

            Visibility = System.Windows.Visibility.Hidden;
            
            // Hides the view first, then asks for navigation to home with no event arguments.
            InvokeNavigateToHome(this, null);
        }

        /// <summary>
        /// Builds the report from the old and new cartridge data and the per-register transfer list
        /// gathered by the last upload.
        /// </summary>
        private void CreateReport()
        {
            // The cartridge objects and the list are passed as the live fields, so the report
            // shows whatever the last upload left in them.
            var report = new CartridgeExchangeReport(cartridgeDataOld, cartridgeDataNew, RegisterTransferInfos);

            // Creates the report Document in WPF world. This document could be bound 
            // to the report user control
            MigraDocCore.DocumentObjectModel.Document doc = report.CreateDocument(MeterViewModel);

            // The doc set to the report user control and making it ready for display
            CartridgeExchangeReportScreen.SetDocument(doc, Domain.Frontend.DocumentPreViewer.DocumentPreviewWindow.Doctype.Report, "CartridgeExchangeReport");
            // The report overlay becomes visible only after the document has been set.
            CartridgeExchangeReportScreen.Visibility = System.Windows.Visibility.Visible;
        }

        #region Download

        /// <summary>
        /// Runs on a worker thread. Every outcome ends by raising OnEndOfLocalProcess: after the
        /// file is stored on success, or directly on an error code or exception.
        /// </summary>
        private void DownloadRegisters()
        {
            try
            {
                // Registerliste für den Download
                _exchangeKeys.Clear();
                // The five identification registers come first. The upload recognises these same
                // keys and copies them into cartridgeDataOld instead of writing them.
                _exchangeKeys.Add(RegKey.REG_DEVICE_SERIAL);
                _exchangeKeys.Add(RegKey.REG_DEVICE_TYPEKEY);
                _exchangeKeys.Add(RegKey.REG_PARAMETER_CRC_USER);
                _exchangeKeys.Add(RegKey.REG_MEROLOGY_CRC);
                _exchangeKeys.Add(RegKey.REG_FIRMWARE_CRC);

                // Adds every register of the cartridge-replacement group from the cache, except
                // the ones in UploadIgnoreList.
                _exchangeKeys.AddRange(from registerInfoSet in
                                           MeterViewModel.GetCachedRegisterInfoSetCollection(RegisterGroup.CartridgeReplacement)
                                       where (UploadIgnoreList.Contains(registerInfoSet.Identifier) == false)
                                       select registerInfoSet.Identifier);

                // Stays -1 when the serial register is not cached or carries a transition error,
                // and the file is then stored with -1.
                int serialNumber = -1;
                RegisterInfoSet registerSetSerialNumber = MeterViewModel.GetCacheValue(RegKey.REG_DEVICE_SERIAL);
                if (registerSetSerialNumber != null && registerSetSerialNumber.TransitionError == 0)
                {
                    // A serial value that Convert.ToInt32 cannot parse throws here, and the catch
                    // below ends the download.
                    serialNumber = Convert.ToInt32(registerSetSerialNumber.ActualValue);
                }

                // DataSet erzeugen 
                var ds = new DataSet();
                var dt = new DataTable();

                // Both locales are fixed, so values stored in the untyped columns are formatted
                // the same on any workstation. The upload sets the same locale on the loaded set
                // before reading it.
                ds.Locale = CultureInfo.CreateSpecificCulture("DE-de");
                dt.Locale = CultureInfo.CreateSpecificCulture("DE-de");

                // Spalten dem DataSet hinzufügen
                dt.Columns.Add(ColummnRegisterIdent);
                // Columns added without a type are string columns, so every value, unit and type
                // name is stored as text.
                dt.Columns.Add(ColumnRegisterValue);
                dt.Columns.Add(ColumnRegisterUnit);
                dt.Columns.Add(ColumnRegisterType);

                // Register lesen
                ExecutionStatus status = MeterViewModel.DownloadRegisters(_exchangeKeys);
                // Only a returned error of 0 continues to build the table; any other code is
                // traced and ends the process.
                if (status.ReturnedError == 0)
                {
                    // Nur diese übergebenen Register
                    IList<RegisterInfoSet> registerList = MeterViewModel.GetCachedRegisterInfoSetCollection(_exchangeKeys);

                    // Only the registers requested in _exchangeKeys are fetched back from the
                    // cache after the read.
                    foreach (RegisterInfoSet registerInfoSet in registerList)
                    {
                        // Datarow erzeugen
                        DataRow dataRow = dt.NewRow();
                        // The unit column always holds DeviceUnit.
                        dataRow[ColummnRegisterIdent] = registerInfoSet.Identifier;
                        dataRow[ColumnRegisterUnit] = registerInfoSet.DeviceUnit;

                        object convertedDeviceValue = registerInfoSet.ActualValue;
                        // Conversion is tried only for non-empty values of registers without a
                        // special data type. The converter is called with DisplayUnit first and
                        // DeviceUnit last, which is the reverse of the order the upload uses.
                        if ((convertedDeviceValue != null) && (Convert.ToString(convertedDeviceValue) != "") && (registerInfoSet.SpecialDatatypeFl500 == ""))
                        {

                            _unitConverter.ConvertValueByUnit(registerInfoSet.ActualValue, registerInfoSet.DisplayUnit, out convertedDeviceValue, registerInfoSet.DeviceUnit);
                            // When the converter leaves its output null, the unconverted actual
                            // value is stored instead.
                            if (convertedDeviceValue != null)
                            {
                                dataRow[ColumnRegisterValue] = convertedDeviceValue;
                            }
                            else
                            {
                                dataRow[ColumnRegisterValue] = registerInfoSet.ActualValue;
                            }
                        }
                        else
                        {
                            dataRow[ColumnRegisterValue] = registerInfoSet.ActualValue;
                        }

                        // The type column holds the special data type when one is set, otherwise
                        // DataType. The upload later passes this string to Type.GetType.
                        if (registerInfoSet.SpecialDatatypeFl500 == string.Empty)
                            dataRow[ColumnRegisterType] = registerInfoSet.DataType;
                        else
                            dataRow[ColumnRegisterType] = registerInfoSet.SpecialDatatypeFl500;

                        dt.Rows.Add(dataRow);

                        // Invoke is synchronous, so the worker waits until each row has been added
                        // to the status list before it reads the next one.
                        Dispatcher.Invoke(DispatcherPriority.Normal, new Action<DataRow>(AddDownloadStatusEntry), dataRow);
                    }

                    // The table is added to the set only after all rows are in.
                    ds.Tables.Add(dt);

                    // Storing runs on the UI thread. The current subscribers of
                    // OnEndOfLocalProcess are attached to the operation's Completed event, so the
                    // busy state clears only after the file has been written.
                    Dispatcher.BeginInvoke(new Action(
                                               () =>
                                               FileStorageService.Store(serialNumber,
                                                   PropConfigFileName,
                                                   PropConfigFileExtension, ds))).Completed +=
                        OnEndOfLocalProcess;
                }
                else
                {
                    // Error code path: the code is traced with invariant formatting and the busy
                    // state is released without storing a file.
                    Tracer.Trace(Category.Exception, "CartridgeExchange", "DownLoadRegisters",
                        "Fehler beim Download Code:" + status.ReturnedError.ToString(CultureInfo.InvariantCulture));

                    // Senden Busy Levelwechsel ok, Fehler beim Download
                    if (OnEndOfLocalProcess != null)
                    {
                        OnEndOfLocalProcess(this, new EventArgs());
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, for example from the serial conversion or from the driver, is
                // traced and ends the process the same way.
                Tracer.Trace(Category.Exception, "CartridgeExchange", "DownLoadRegisters", "Fehler beim Download:" + e.Message);

                if (OnEndOfLocalProcess != null)
                {
                    OnEndOfLocalProcess(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Called only through the dispatcher, because list box items may only be changed on the UI
        /// thread.
        /// </summary>
        private void AddDownloadStatusEntry(DataRow row)
        {
            DownloadStatusListBox.Items.Add(row);
        }

        #endregion Download Ende

        /// <summary>
        /// Behandelt Events aus dem MeterViewModel anzeigen
        /// </summary>
        /// <param name="sender">Der Auslöser</param>
        /// <param name="e">Die Parameter</param>
        private void MeterEventHandler(object sender, OnDriverEventArgs e)
        {
            // Start and end events of register collections set or clear the progress flags.
            // In-progress events and every other action fall through to default, which updates the
            // progress bars.
            switch (e.EventAction)
            {
                case EventActions.WriteRegisterCollection when e.EventActionResult != EventActionResults.InProgress:
                    // A Start result sets the flag. Any other result except InProgress clears it,
                    // and the UI then resets and hides the upload bar.
                    IsUploadProgress = (e.EventActionResult == EventActionResults.Start);
                    if (IsUploadProgress == false)
                    {
                        Dispatcher.BeginInvoke(new Action(() => {
                                                              ViewModel.UploadStep = 0;
                                                              ViewModel.UploadVisibility = System.Windows.Visibility.Hidden;
                                                          }));
                    }
                    break;
                case EventActions.ReadRegisterCollection when e.EventActionResult != EventActionResults.InProgress:
                    // Same pattern for reads: a Start result shows download progress, and any
                    // other final result resets and hides the bar.
                    IsDownloadProgress = (e.EventActionResult == EventActionResults.Start);
                    if (IsDownloadProgress == false)
                    {
                        Dispatcher.BeginInvoke(new Action(() => {
                                                              ViewModel.DownloadStep = 0;
                                                              ViewModel.DownloadVisibility = System.Windows.Visibility.Hidden;
                                                          }));
                    }
                    break;

                default:
                    // Progress is a percentage; for example step 3 of 12 gives (int)(100 × 0.25) =
                    // 25. Updates are skipped while TotalSteps is 0, so no division by zero
                    // reaches the bar.
                    if (IsDownloadProgress)
                    {
                        ActionStatus progress = MeterViewModel.GetMeterActionStatus();
                        if (progress.TotalSteps != 0)
                        {
                            // A local copy is captured by the lambda, which runs later on the UI
                            // thread.
                            ActionStatus progress1 = progress;
                            Dispatcher.BeginInvoke(new Action(() => {
                                                                  ViewModel.DownloadStep = (int)(100 * ((float)progress1.CurrentStep / (float)progress1.TotalSteps));
                                                                  ViewModel.DownloadVisibility = System.Windows.Visibility.Visible;
                                                              }));
                        }
                    }

                    if (IsUploadProgress)
                    {
                        ActionStatus progress = MeterViewModel.GetMeterActionStatus();
                        if (progress.TotalSteps != 0)
                        {
                            // Same percentage computation for the upload bar.
                            ActionStatus progress1 = progress;
                            Dispatcher.BeginInvoke(new Action(() => {
                                                                  ViewModel.UploadStep = (int)(100 * ((float)progress1.CurrentStep / (float)progress1.TotalSteps));
                                                                  ViewModel.UploadVisibility = System.Windows.Visibility.Visible;
                                                              }));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Public enum with a single member, ErrorOnUpload.
        /// </summary>
        public enum CarExErrors
        {
            ErrorOnUpload
        }

        /// <summary>
        /// Callable from the worker thread. Off the UI thread it posts itself to the dispatcher and
        /// returns at once, so the worker does not wait for the dialog.
        /// </summary>
        private void ShowUploadResultMessageScreen(bool uploadSuccessful, bool requiresRestart)
        {
            if (!CheckAccess())
            {
                // uploadSuccessful is passed as the invoke argument, while requiresRestart is
                // captured by the lambda; both values reach the UI-thread call.
                Dispatcher.BeginInvoke(new Action<bool>(uploadSuccessful1 => ShowUploadResultMessageScreen(uploadSuccessful1, requiresRestart)), new object[] { uploadSuccessful });
                return;
            }

            // The dialog holds the busy state; each branch clears it again after its message
            // screen returns.
            IsBusy = true;

            if (uploadSuccessful)
            {
                CartridgeMessageScreen.Visibility = System.Windows.Visibility.Visible;

                if (requiresRestart == true)
                {
                    // Offers a restart and a cancel button; only a result of 0 restarts the
                    // application.
                    int result1 = CartridgeMessageScreen.ShowMessageScreen(CartridgeExchangeText.MsgUploadSuccessful + Environment.NewLine +
                                                            CartridgeExchangeText.DialogMessageRequiresRestart, MessageType.Prompt, CartridgeExchangeText.DialogButtonRestart, null, CartridgeExchangeText.DialogButtonCancel, "", null);
                    if (result1 == 0)
                    {
                        RestartApplication();
                    }
                }
                else
                {
                    // Without a unit change, only a confirmation is shown.
                    CartridgeMessageScreen.ShowMessageScreen(CartridgeExchangeText.MsgUploadSuccessful, MessageType.Information, "OK", "", "", "", null);
                }

                IsBusy = false;
            }
            else
            {
                // On failure the new cartridge data is marked invalid, so the report can tell it
                // apart from a successful exchange.
                CartridgeMessageScreen.ShowMessageScreen(CartridgeExchangeText.MsgUploadError, MessageType.Error, "OK", "", "", "", null);
                cartridgeDataNew.IsValid = false;

                IsBusy = false;
                Tracer.Trace(Category.Exception, "CartridgeExchange", "UpLoadRegisters", "Fehler beim Upload");
            }
        }

        /// <summary>
        /// Disposes the application settings service first, then starts a new instance and closes
        /// the current main window.
        /// </summary>
        private void RestartApplication()
        {
            AppSettingsService.Dispose();

            System.Windows.Forms.Application.Restart();

            // muß aufgerufen werden, sonst kommt das Platten Icon bei eDoc wenn die Mascke geschlossen wird, eigentlich reicht das Close aus
            Process.GetCurrentProcess().CloseMainWindow();
        }

        #region Upload

        /// <summary>
        /// Runs on the worker thread started by UploadCommandExecuted. The finally block always
        /// raises OnEndOfLocalProcess, including after early returns and exceptions.
        /// </summary>
        private void UploadRegisters(DataSet dataSet, bool? includeCounters)
        {
            // RegisterTransferInfos is emptied so that the report and status list show only this
            // upload.
            IsBusy = true;
            RegisterTransferInfos.Clear();

            // Stays null until the unit registers have been written and read back.
            MeterUnits backupMeterUnits = null;

            // Identification keys; matching rows from the file fill cartridgeDataOld and are
            // excluded from writing.
            string registerSerialNr = RegKey.REG_DEVICE_SERIAL;
            string registerTypeKey = RegKey.REG_DEVICE_TYPEKEY;
            string registerParameterCrcUser = RegKey.REG_PARAMETER_CRC_USER;
            string registerMeterologyCrc = RegKey.REG_MEROLOGY_CRC;
            string registerFirmwareCrc = RegKey.REG_FIRMWARE_CRC;

            // Register mit den Geräteinformationen
            var imp_registerList = new List<string>
                                       {
                                           registerSerialNr,
                                           registerTypeKey,
                                           registerParameterCrcUser,
                                           registerMeterologyCrc,
                                           registerFirmwareCrc
                                       };

            // Id's für die Register, die nicht hochgeladen werden dürfen
            var registerCounters = new List<string>
                                       {
                                           RegKey.REG_COUNTER_VB,
                                           RegKey.REG_COUNTER_VBS,
                                           RegKey.REG_COUNTER_VBT,
                                           RegKey.REG_COUNTER_VM,
                                           RegKey.REG_COUNTER_VMS,
                                           RegKey.REG_COUNTER_VREVERSE,
                                           RegKey.REG_COUNTER_RESOLUTION_BASE,
                                           RegKey.REG_COUNTER_RESOLUTION_MEAS,
                                           RegKey.REG_COUNTER_DIGITS
                                       };

            // The current units are captured before anything is written, for the restart decision
            // at the end.
            try
            {
                // Meter-Units für den Vergleich nach dem Upload
                cartridgeDataCurrentDevice.MeterUnits = new MeterUnits((MeterUnits.UnitSystem)Convert.ToInt32((MeterViewModel.MeterValues[RegKey.REG_UNITSYSTEM].Value)), 
                                                                          (MeterUnits.EnergyUnits)Convert.ToInt32(MeterViewModel.MeterValues[RegKey.REG_EVC_UNIT_ENERGY].Value),
                                                                          (MeterUnits.PressureUnits)Convert.ToInt32(MeterViewModel.MeterValues[RegKey.REG_PRESSURE_UNIT].Value),
                                                                          (MeterUnits.TemperatureUnits)Convert.ToInt32(MeterViewModel.MeterValues[RegKey.REG_TEMPERATURE_UNIT].Value));

                // Meter-Units sichern, wird zum Schluss verglichen, ob eine Änderung der Temperatur bzw. Druck dazu geführt hat, dass man im Applikationsmenu die MDE öffnen muss
                RegisterInfoSet cacheValueMeterBackup = MeterViewModel.GetCacheValue(RegKey.REG_DEVICE_SERIAL);
                if (cacheValueMeterBackup != null && cacheValueMeterBackup.TransitionError == 0)
                {
                    int serialNumberBackupMeter = Convert.ToInt32(cacheValueMeterBackup.ActualValue);
                }

                ExecutionStatus status;

                // Sicherstellen, dass die Kartusche im Konfigmode ist.
                bool repeat;
                // Repeats the switch to maintenance mode until it succeeds. When the user answers
                // the error with result 0, the loop ends and the upload continues without checking
                // the status again.
                do
                {
                    // Meterconfigmode starten -> Device in Mode 19
                    status = (MeterViewModel).ExecuteMeterCommand(DeviceCommand.ChangeToMaintenanceMode);
                    if (status.ReturnedError != 0)
                    {
                        repeat = true;

                        int result = CartridgeMessageScreen.ShowMessageScreen(CartridgeExchangeText.MsgNoConfigurationMode,
                                                              MessageType.Error,
                                                              CartridgeExchangeText.btOk,
                                                              CartridgeExchangeText.btNo,
                                                              string.Empty, string.Empty,
                                                              null);

                        if (result == 0)
                        {
                            repeat = false;
                        }
                    }
                    else
                    {
                        repeat = false;
                    }
                } while (repeat == true);

                // A null data set shows the failure message, and the new cartridge data is then
                // still read back below.
                if (dataSet != null)
                {
                    // Uses the same fixed locale the download used when it built the table.
                    dataSet.Locale = CultureInfo.CreateSpecificCulture("DE-de");
                    dataSet.Tables[0].Locale = CultureInfo.CreateSpecificCulture("DE-de");

                    // Units are written before all other registers because the other values depend
                    // on the units that are active.
                    var initUnitRegisters = new List<object[]>();

                    // Zuerst sind die Units an der Reihe, da die Unit einen weiteren Einfluss auf die anderen zu schreibenden Register hat
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        // Only the energy, pressure and temperature unit rows are collected here;
                        // all rows, these included, are considered again in the second pass.
                        if (row[ColummnRegisterIdent].ToString() == RegKey.REG_EVC_UNIT_ENERGY ||
                            row[ColummnRegisterIdent].ToString() == RegKey.REG_PRESSURE_UNIT ||
                            row[ColummnRegisterIdent].ToString() == RegKey.REG_TEMPERATURE_UNIT)
                        {
                            initUnitRegisters.Add(new[] { row[ColummnRegisterIdent], row[ColumnRegisterValue] });
                        }
                    }

                    // WriteValues takes pairs of register key and value and reports overall
                    // success as a bool.
                    bool writeResult = (MeterViewModel).WriteValues(initUnitRegisters);

                    if (writeResult)
                    {
                        // The units are read back from the device rather than taken from the file,
                        // so they reflect what the meter actually accepted.
                        backupMeterUnits = new MeterUnits((MeterUnits.UnitSystem)Convert.ToInt32(MeterViewModel.GetActualValueFromDevice(RegKey.REG_UNITSYSTEM)),
                                                                        (MeterUnits.EnergyUnits)Convert.ToInt32(MeterViewModel.GetActualValueFromDevice(RegKey.REG_EVC_UNIT_ENERGY)),
                                                                        (MeterUnits.PressureUnits)Convert.ToInt32(MeterViewModel.GetActualValueFromDevice(RegKey.REG_PRESSURE_UNIT)),
                                                                        (MeterUnits.TemperatureUnits)Convert.ToInt32(MeterViewModel.GetActualValueFromDevice(RegKey.REG_TEMPERATURE_UNIT)));
                    }
                    else
                    {
                        // Beim initialisieren der Unit gab es einen Fehler, Datei schreiben fehlgeschlagen
                        ShowUploadResultMessageScreen(false, false);
                        // When the unit write fails, the meter returns to operation mode and the
                        // upload stops. The finally block still raises the end event.
                        MeterViewModel.ExecuteMeterCommand(DeviceCommand.ChangeToOperationMode);

                        return;
                    }

                    // Pairs of key and converted value for the main write.
                    var dataInfoSetList = new List<object[]>();
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        object registerKey = row[ColummnRegisterIdent];

                        // Counter registers are skipped unless includeCounters is true; a null
                        // value counts as false.
                        if ((includeCounters ?? false) || !registerCounters.Contains(registerKey.ToString()))
                        {
                            object value = "0";
                            // A DBNull value becomes the string "0". Otherwise the stored type
                            // name is resolved with Type.GetType and the stored text is converted
                            // to that type.
                            value = System.DBNull.Value != row[ColumnRegisterValue] ? TypeConversion.ConvertStringToObject(Type.GetType((string)row[ColumnRegisterType]), (string)row[ColumnRegisterValue]) : "0";

                            // Die Registerliste muss ausgewertet werden, ob bestimmte Geräteinformationen übereinstimmen.
                            if (imp_registerList.Contains((string)registerKey))
                            {
                                // The CRC values go through Convert.ToInt32, so a non-numeric
                                // value throws and the catch block ends the upload.
                                if ((string)registerKey == registerSerialNr)
                                {
                                    cartridgeDataOld.SerialNumber = value.ToString();
                                }
                                else if ((string)registerKey == registerTypeKey)
                                {
                                    cartridgeDataOld.TypeKey = value.ToString();
                                }
                                else if ((string)registerKey == registerParameterCrcUser)
                                {
                                    cartridgeDataOld.UserParameterCRC = Convert.ToInt32(value);
                                }
                                else if ((string)registerKey == registerMeterologyCrc)
                                {
                                    cartridgeDataOld.MetrologyCRC = Convert.ToInt32(value);
                                }
                                else if ((string)registerKey == registerFirmwareCrc)
                                {
                                    cartridgeDataOld.FirmwareCRC = Convert.ToInt32(value);
                                }
                            }
                            else
                            {
                                // Übergabe muss wieder umgerechnet werden in das device Unit
                                RegisterInfoSet cacheValue = MeterViewModel.GetCacheValue((string)registerKey);

                                // Keys the cache does not know are dropped entirely: they are
                                // neither written nor listed in the report.
                                if (cacheValue != null)
                                {
                                    // The cached register gets the units just written, so its
                                    // DisplayUnit and DeviceUnit match the device before the value
                                    // is converted.
                                    cacheValue.SetUnits(backupMeterUnits);

                                    object cnvValue = null;
                                    // Conversion also requires a non-empty DisplayUnit; here
                                    // DeviceUnit is passed first and DisplayUnit last.
                                    if ((value != null) && (Convert.ToString(value) != "") && (cacheValue.SpecialDatatypeFl500 == "") &&
                                        string.IsNullOrEmpty(cacheValue.DisplayUnit) == false
                                         )
                                    {
                                        _unitConverter.ConvertValueByUnit(value, cacheValue.DeviceUnit, out cnvValue,
                                                                          cacheValue.DisplayUnit);
                                    }

                                    // The value is always written as a string: the converted one
                                    // when available, otherwise the original.
                                    value = cnvValue != null ? Convert.ToString(cnvValue) : Convert.ToString(value);

                                    // Liste zum schreiben anlegen
                                    dataInfoSetList.Add(new[] { registerKey, value });

                                    // The display text starts as the raw value; registers with
                                    // editor numbers first try the range text resource.
                                    string transferStatus = Convert.ToString(value);
                                    // ggf. Tabellen Lookup
                                    if (cacheValue.EditorNumbers != null && cacheValue.EditorNumbers.Any() &&
                                        cacheValue.EditorNumbers[0] != null)
                                    {
                                        // For example, a register with identifier ABC and value 2
                                        // is looked up under the key ABC_2; when no text is found,
                                        // the raw value is shown.
                                        var keyTable = cacheValue.Identifier + "_" + value;

                                        var transferText = resourceManagerRanges.GetString(keyTable);
                                        transferStatus = !string.IsNullOrEmpty(transferText)
                                                             ? transferText
                                                             : Convert.ToString(value);
                                    }

                                    // alle in eine Liste für die Anzeige
                                    var registerTransferInfo = new RegisterTransferInfo
                                                                   {
                                                                       Key = registerKey.ToString(),
                                                                       Description = cacheValue.Description,
                                                                       Value = transferStatus,
                                                                       TransferSuccessful = true,
                                                                       Unit = cacheValue.DisplayUnit
                                                                   };

                                    // Each entry starts as successful and is marked failed only
                                    // after a failed write, in the check below.
                                    RegisterTransferInfos.Add(registerTransferInfo);

                                    // Synchronous, so the status list fills in the same order as
                                    // the entries are prepared.
                                    Dispatcher.Invoke(new Action<RegisterTransferInfo>(AddUploadStatusEntry), registerTransferInfo);
                                }
                            }
                        }
                    }

                    // With nothing to write, the meter returns to operation mode without a result
                    // message, and cartridgeDataNew is left unchanged.
                    if (dataInfoSetList.Count == 0)
                    {
                        MeterViewModel.ExecuteMeterCommand(DeviceCommand.ChangeToOperationMode);
                        return;
                    }

                    // A false result does not say which register failed; the loop below works that
                    // out per key.
                    bool isWritten = (MeterViewModel).WriteValues(dataInfoSetList);

                    // Eine einfache Funktion die prüft ob der Schreibvorgang erfolgreich abgeschlossen wurde
                    if (isWritten == false)
                    {
                        // Werte durchgehen
                        foreach (RegisterTransferInfo registerTransferInfo in RegisterTransferInfos.Distinct())
                        {
                            // Each listed key is checked for a transition error in the cache after
                            // the write.
                            string key = registerTransferInfo.Key;

                            // Only keys that were found in the cache were listed earlier, so this
                            // lookup targets registers the cache already held.
                            if ((MeterViewModel).GetCacheValue(key).TransitionError != 0)
                            {
                                string keyCopy = key;
                                var singleRegisterTransferInfo = RegisterTransferInfos.Single(x => x.Key == keyCopy);
                                // Marks the single entry for this key as failed; the report and
                                // status list then show which registers did not transfer.
                                singleRegisterTransferInfo.TransferSuccessful = false;
                            }
                        }
                    }

                    // Für den Fall, dass man ein Neugerät verwendet, kann das 
                    // verglichen werden ob der Restart Dialog erscheinen muss
                    bool requireRestart = (cartridgeDataCurrentDevice.MeterUnits.EnergyUnit != backupMeterUnits.EnergyUnit ||
                                           cartridgeDataCurrentDevice.MeterUnits.LcdRegion != backupMeterUnits.LcdRegion ||
                                           cartridgeDataCurrentDevice.MeterUnits.DeviceUnitSystem != backupMeterUnits.DeviceUnitSystem ||
                                           cartridgeDataCurrentDevice.MeterUnits.TemperatureUnit != backupMeterUnits.TemperatureUnit ||
                                           cartridgeDataCurrentDevice.MeterUnits.PressureUnit != backupMeterUnits.PressureUnit);

                    // A restart is offered when any of the five unit properties differs between
                    // the units before the upload and the units read back after writing, for
                    // example when only the pressure unit changed.
                    ShowUploadResultMessageScreen(isWritten, requireRestart);
                }
                else
                {
                    // Fehler das Dateisystem konnte nicht gelesen werden
                    ShowUploadResultMessageScreen(false, false);
                }

                // Unit ist geschrieben
                IsUploadProgress = false;
                // Cleared here so the dialog and commands are released; the end-of-process handler
                // clears the same flags again.
                IsBusy = false;

                // Geräteinformationen der Kartusche nach dem Upload lesen
                MeterViewModel.MeterOnChanged -= MeterEventHandler;

                // MeterEventHandler is detached during this read, so the read events neither set
                // IsDownloadProgress nor show the download bar.
                MeterViewModel.DownloadRegisters(imp_registerList);

                MeterViewModel.MeterOnChanged += MeterEventHandler;

                // These values are read from MeterValues after the read above, and they describe
                // the cartridge now in the meter.
                cartridgeDataNew.SerialNumber = (MeterViewModel.MeterValues[RegKey.REG_DEVICE_SERIAL].Value).ToString();
                cartridgeDataNew.TypeKey = (MeterViewModel.MeterValues[RegKey.REG_DEVICE_TYPEKEY].Value).ToString();
                cartridgeDataNew.UserParameterCRC = Convert.ToInt32(
                    MeterViewModel.MeterValues[RegKey.REG_PARAMETER_CRC_USER].Value);
                cartridgeDataNew.MetrologyCRC = Convert.ToInt32(
                    MeterViewModel.MeterValues[RegKey.REG_MEROLOGY_CRC].Value);
                cartridgeDataNew.FirmwareCRC = Convert.ToInt32(
                    MeterViewModel.MeterValues[RegKey.REG_FIRMWARE_CRC].Value);

                // On success, config mode is left only after the new cartridge's identification and
                // CRCs have been read for the report.
                MeterViewModel.ExecuteMeterCommand(DeviceCommand.ChangeToOperationMode);

                // Set only once all identification values have been read; a conversion error above
                // leaves the previous IsValid value.
                cartridgeDataNew.IsValid = true;
            }
            catch (Exception e)
            {
                // Exceptions are only traced; the meter is returned to operation mode, and no
                // result message is shown on this path.
                Tracer.Trace(Category.Exception, "CartridgeExchange", "UpLoadRegisters", "Fehler beim Upload:" + e.Message);
                MeterViewModel.ExecuteMeterCommand(DeviceCommand.ChangeToOperationMode);
            }
            finally
            {
                // Senden Busy Levelwechsel
                if (OnEndOfLocalProcess != null)
                {
                    // Always runs, so the flags and command states are released on every path out
                    // of the upload.
                    OnEndOfLocalProcess(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Die Status-Infos müssen im Dispatcher angehängt werden
        /// </summary>
        private void AddUploadStatusEntry(RegisterTransferInfo row)
        {
            // Runs only on the UI thread through Dispatcher.Invoke from the upload worker.
            UploadStatusListBox.Items.Add(row);
        }

        #endregion Upload Ende

        /// <summary>
        /// Resets the overlays and progress bars and attaches the three handlers that
        /// UserStoryUnLoaded detaches again.
        /// </summary>
        private void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            Visibility = System.Windows.Visibility.Visible;
            // Assigns the current view model back to the DataContext, which it already holds.
            DataContext = ViewModel;
            CartridgeExchangeReportScreen.Visibility = System.Windows.Visibility.Hidden;
            ViewModel.DownloadVisibility = System.Windows.Visibility.Hidden;
            ViewModel.UploadVisibility = System.Windows.Visibility.Hidden;

            OnEndOfLocalProcess += CartridgeExchangeOnEndOfLocalProcess;
            // From here on, driver events drive the progress flags and bars.
            MeterViewModel.MeterOnChanged += MeterEventHandler;
            CartridgeExchangeReportScreen.OnCloseButton += CartridgeExchangeReportScreenOnCloseButton;
        }

        private void UserStoryUnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaches the same three handlers, so no driver event or end signal reaches a view
            // that is not loaded.
            OnEndOfLocalProcess -= CartridgeExchangeOnEndOfLocalProcess;
            MeterViewModel.MeterOnChanged -= MeterEventHandler;
            CartridgeExchangeReportScreen.OnCloseButton -= CartridgeExchangeReportScreenOnCloseButton;

            // Leaves the view unblocked and hides any open message screen for the next visit.
            IsBusy = false;
            CartridgeMessageScreen.Visibility = System.Windows.Visibility.Hidden;
        }

        #endregion Hilfsmethoden

        #endregion Methoden
    }
}
