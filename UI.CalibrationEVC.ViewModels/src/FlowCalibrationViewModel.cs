namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using NORVATEC.WPFUserControlLibrary.Charts;
    using Norvatec.FlowGate500.Domain.Math;
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Domain.BusinessLogic.UnitConversion;
    using Norvatec.FlowGate500.Driver.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;
    using Norvatec.FlowGate500.UserInterface.Session;

    /// <summary>
    /// ViewModel of the flow Calibration
    /// </summary>
    public sealed class FlowCalibrationViewModel : ViewModelContainerBase, IDataErrorInfo
    {
        /// <summary>
        /// The data provider
        /// </summary>
        private readonly DataProvider dataProvider;

        /// <summary>
        /// The meter, whose measured values are displayed.
        /// </summary>
        private readonly IMeter meter;

        /// <summary>
        /// The register identifiers recorded by the diagnosis.
        /// </summary>
        private readonly List<string> diagnosisValues;

        private AdjustmentMethod adjustmentMethod;
        private bool areCalibrationPointsValid;
        private int axisXMaximum;
        private int axisXMinimum;
        private int axisXSteps;
        private System.Collections.ObjectModel.ObservableCollection<PointSerie> calibrationPointSeries;
        private CalibrationStatus calibrationStatus;
        private System.Windows.Input.ICommand changeCalibrationModeCommand;
        private string colQActualCaption;
        private object deviceCc0;
        private object deviceCcMinus1;
        private object deviceCcMinus2;
        private object deviceCcPlus1;
        private object deviceCcPlus2;
        private readonly BackgroundWorker diagnosticBkGndWorker;
        private string flowRateFormatted;
        private string flowRateLimitFormattedHi;
        private string flowRateLimitFormattedLo;
        private ValueInfo flowrateLimitHigh;
        private ValueInfo flowrateLimitLow;
        private string formulaCoefficientAsLeft;
        private string formulaCoefficientsAsFound;
        private Visibility gridVisibility;
        private bool isHardwareLockOpen;
        private string lastCoefficientsAsFoundPolynomial;
        private Visibility manualCalibrationVisibility;
        private System.Collections.ObjectModel.ObservableCollection<CalibrationMasterLogEntry> masterlog;
        private ValueInfo qWarningMax;
        private ValueInfo qWarningMin;
        private ValueInfo qmax;
        private double qmaxGraph;
        private ValueInfo qmin;
        private double qminGraph;
        private string userCcFormulaAsFound;
        private string userCcFormulaAsLeft;
        private PointsTable verificationPointsTable;
        private PointSerie volumeFlowLimitHi;
        private PointSerie volumeFlowLimitLow;
        private bool useVirtualQmin;
        private ValueInfo userCcMinus1;
        private ValueInfo userCcMinus2;
        private ValueInfo userCc0;
        private ValueInfo userCcPlus1;
        private ValueInfo userCcPlus2;

        /// <summary>
        /// The point series of the curve AS FOUND
        /// </summary>
        private readonly PointSerie chartCalibrationSeriesAsFound = new PointSerie("AsFound", 1, System.Windows.Media.Colors.Red);

        /// <summary>
        /// The point series of the curve AS LEFT
        /// </summary>
        private readonly PointSerie chartCalibrationSeriesAsLeft = new PointSerie("AsLeft", 1, System.Windows.Media.Colors.Green);

        /// <summary>
        /// Registers in this list are refreshed continuously by the data provider. The read-once
        /// list below holds the limits and coefficients, which are read a single time.
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string> {
                                                              RegKey.REG_PASSWORD_USER_1,
                                                              RegKey.REG_GASVELOCITY,
                                                              RegKey.REG_SPEEDOFSOUND,
                                                              RegKey.REG_MEASURESTATUS,
                                                              RegKey.REG_FLOW_TEMP,
                                                              RegKey.REG_FLOW_PRESS,
                                                              RegKey.REG_FLOWRATE_ACTUAL,
                                                              RegKey.REG_DIGITALIO_FAKTOR_AKT,
                                                              RegKey.REG_PRESSURE_AKT,
                                                              RegKey.REG_TEMPERATURE_AKT,
                                                              RegKey.REG_SYS_STATUS_DETAIL, RegKey.REG_SYS_STATUS_FLOW };

        /// <summary>
        /// The register values that need to be read only once.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string> {
                                                              RegKey.REG_LIMIT_FLOW_LO,
                                                              RegKey.REG_LIMIT_FLOW_HI,
                                                              RegKey.REG_FLOW_WRN_LIMIT_LO,
                                                              RegKey.REG_FLOW_WRN_LIMIT_HI,
                                                              RegKey.REG_CC_USER_0,
                                                              RegKey.REG_CC_USER_1,
                                                              RegKey.REG_CC_USER_2,
                                                              RegKey.REG_CC_USER_3,
                                                              RegKey.REG_CC_USER_4 };

        private IList<AdjustmentMethod> availableAdjustmentMethods = new List<AdjustmentMethod>
                                                                             {
                                                                                 Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels.AdjustmentMethod.PolynomialConstant,
                                                                                 Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels.AdjustmentMethod.Polynomial3Terms,
                                                                                 Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels.AdjustmentMethod.Polynomial5Terms,
                                                                                 Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels.AdjustmentMethod.Manually
                                                                             };

        private string buttonToggleChartContent = CalibrationText.ButtonToggleViewChart;
        private string calibrationButtonText = CalibrationText.buttonCalibrationModeStart;
        private PointsTable calibrationPointsTable = new PointsTable(PointsTable.PointTableType.Calibration, 0, 7, 0F, 1000F, false);
        private Visibility chartVisibility = Visibility.Collapsed;
        private int dataGridCalibrationPointsSelectedIndex = -1;
        private int dataGridVerificationSelectedIndex = -1;
        private Visibility diagnosticVisibility = Visibility.Collapsed;
        private readonly System.Collections.ObjectModel.ObservableCollection<PointSerie> intermediateCalibrationPointSeries = new System.Collections.ObjectModel.ObservableCollection<PointSerie>();
        private int minCalibrationPointsNumber = 7;
        private int minVerificationPointsNumber = 2;
        private readonly UnitConverter unitConverter = new UnitConverter();
        private System.Collections.ObjectModel.ObservableCollection<PointSerie> volumeFlowRateLimits = new System.Collections.ObjectModel.ObservableCollection<PointSerie>();

        private readonly IList<ValueInfo> writeValues = new List<ValueInfo>();

        public FlowCalibrationViewModel()
        {
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
            this.meter = this.dataProvider.GetMeter();

            this.FillDataObjects();

            this.ChartVisibility = Visibility.Collapsed;
            this.GridVisibility = Visibility.Visible;

            this.ManualCalibrationVisibility = Visibility.Collapsed;

            var newColor = System.Windows.Media.Color.FromRgb(43, 84, 119);
            // The readonly AsFound series from the field initializer is replaced here in the
            // constructor by one with a different colour and marker size. This must happen before
            // it is added to the chart collection.
            this.chartCalibrationSeriesAsFound = new PointSerie("AsFound", 0, newColor, 4, newColor);
            this.intermediateCalibrationPointSeries.Add(this.chartCalibrationSeriesAsFound);
            this.intermediateCalibrationPointSeries.Add(this.chartCalibrationSeriesAsLeft);
            this.CalibrationPointSeries = this.intermediateCalibrationPointSeries;

            // The point tables span the wider of the two ranges: the lower of Qmin and the low
            // warning limit up to the higher of Qmax and the high warning limit. Example: Qmin 10,
            // warning 12, Qmax 100, warning 95 gives 10..100.
            float qmin = (Convert.ToSingle(this.Qmin.Value) > Convert.ToSingle(this.QWarningMin.Value)) ? Convert.ToSingle(this.QWarningMin.Value) : Convert.ToSingle(this.Qmin.Value);
            float qmax = (Convert.ToSingle(this.Qmax.Value) > Convert.ToSingle(this.QWarningMax.Value)) ? Convert.ToSingle(this.Qmax.Value) : Convert.ToSingle(this.QWarningMax.Value);

            // This replaces the placeholder table from the field initializer, now sized to the
            // minimum point count of the default method and to the flow range.
            this.calibrationPointsTable = new PointsTable(PointsTable.PointTableType.Calibration, this.MinCalibrationPointsNumber, this.MinCalibrationPointsNumber, qmin, qmax, false);

            this.calibrationPointsTable.Initializing();
            this.calibrationPointsTable.SortPointRows();
            this.calibrationPointsTable.Columns[this.calibrationPointsTable.ColumnNameQact].Caption = CalibrationText.ColQactCaption + this.Qmin.Unit;
            this.CalibrationPointsTable = this.calibrationPointsTable;
            // The row handler is attached only after the table has been initialised and sorted.
            // Building the table therefore does not start a calculation.
            this.CalibrationPointsTable.RowChanged += this.CalibrationPointsTableRowChanged;

            this.verificationPointsTable = new PointsTable(PointsTable.PointTableType.Verification, this.MinVerificationPointsNumber, this.MinVerificationPointsNumber, qmin, qmax, false);
            this.verificationPointsTable.Initializing();
            this.verificationPointsTable.SortPointRows();
            this.verificationPointsTable.Columns[this.verificationPointsTable.ColumnNameQact].Caption = CalibrationText.ColQactCaption + this.Qmin.Unit;
            this.VerificationPointsTable = this.verificationPointsTable;

            this.ActivateCalibrationModeCommand = new RelayCommand(this.ActivateCalibrationModeExecuted, this.CanActivateCalibrationMode);
            this.DeactivateCalibrationModeCommand = new RelayCommand(this.DeactivateCalibrationModeExecuted, this.CanDeactivateCalibrationMode);
            this.CalibrationAddRow = new RelayCommand(this.CalibrationAddRowExecuted, this.CanCalibrationAddRow);
            this.CalibrationRemoveRow = new RelayCommand(this.CalibrationRemoveRowExecuted, this.CanCalibrationRemoveRow);
            this.CalibrationRemoveAllRows = new RelayCommand(this.CalibrationRemoveAllRowsExecuted, this.CanCalibrationRemoveAllRows);
            this.VerificationAddRow = new RelayCommand(this.VerificationAddRowExecuted, this.CanVerificationAddRow);
            this.VerificationRemoveRow = new RelayCommand(this.VerificationRemoveRowExecuted, this.CanVerificationRemoveRow);
            this.VerificationRemoveAllRows = new RelayCommand(this.VerificationRemoveAllRowsExecuted, this.CanVerificationRemoveAllRows);

            // The starting status follows the meter's actual mode. Through the CalibrationStatus
            // setter this also picks the toggle command and the selected grid.
            this.CalibrationStatus = this.IsMeterCalibrationModeOn() ? CalibrationStatus.Calibration : CalibrationStatus.Verification;

            this.ToggleChartView = new RelayCommand(this.ToggleChartViewExecuted, this.CanToggleChartViewExecuted);
            this.AdjustCalibration = new RelayCommand(this.AdjustCalibrationExecuted, this.CanAdjustCalibration);

            this.ColQactCaption = CalibrationText.ColQactCaption + " " + this.Qmin.Unit;

            this.adjustmentMethod = AdjustmentMethod.Polynomial5Terms;
            this.DataGridCalibrationPointsSelectedIndex = -1;
            this.DataGridVerificationSelectedIndex = -1;

            //PT100
            this.diagnosisValues = this.InitiateDiagnosisTable();

            this.diagnosticBkGndWorker = new BackgroundWorker();
            this.diagnosticBkGndWorker.DoWork += this.DiagnosisDoWork;
            this.diagnosticBkGndWorker.RunWorkerCompleted += this.DiagnosisCompleted;
            this.diagnosticBkGndWorker.WorkerSupportsCancellation = true;
            this.diagnosticBkGndWorker.WorkerReportsProgress = true;
            this.diagnosticBkGndWorker.ProgressChanged += this.diagnosticBkGndWorker_ProgressChanged;
        }

        /// <summary>
        /// Event occurs, when the requester wants to enter or exit the calibration mode of the device.
        /// </summary>
        public event EventHandler<ModeChangeTrialEventArgs> CalibrationModeChangeTrial;

        /// <summary>
        /// Event occurs after transmitting the correction coefficients.
        /// </summary>
        public event EventHandler<CoefficientsTransmissionEventArgs> CoefficientsTransmission;

        /// <summary>
        /// Event occurs, when the requester wants to enter or exit the configuration mode of the device.
        /// </summary>
        public event EventHandler<ModeChangeTrialEventArgs> ConfigModeChangeTrial;

        public RelayCommand ActivateCalibrationModeCommand { get; private set; }

        /// <summary>
        /// Gets or sets the adjust correction command.
        /// </summary>
        /// <value>The adjust correction command.</value>
        public RelayCommand AdjustCalibration { get; set; }

        public AdjustmentMethod AdjustmentMethod
        {
            get
            {
                return this.adjustmentMethod;
            }

            set
            {
                this.adjustmentMethod = value;
                // Notifications go out for both "AdjustMethod" and "AdjustmentMethod", plus the
                // derived IsNotManualCalibration.
                this.OnPropertyChanged("AdjustMethod");
                this.OnPropertyChanged("AdjustmentMethod");
                this.OnPropertyChanged("IsNotManualCalibration");

                bool manual = this.adjustmentMethod == AdjustmentMethod.Manually;
                this.ManualCalibrationVisibility = manual ? Visibility.Visible : Visibility.Collapsed;

                this.ChartVisibility = Visibility.Collapsed;
                this.GridVisibility = manual ? Visibility.Collapsed : Visibility.Visible;
                this.ButtonToggleChartContent = CalibrationText.ButtonToggleViewChart;

                // In manual mode the point table and chart series are emptied and no calculation
                // runs. The coefficients come from the operator instead.
                if (manual)
                {
                    this.CalibrationPointsTable.Rows.Clear();
                    this.CalibrationPointSeries.Clear();
                    return;
                }

                // Method order matters: the table is first resized to the method's minimum point
                // count, then refitted, then the verification points are recomputed from the new
                // deviation-left values.
                this.AdaptCalibrationPointsTable(this.adjustmentMethod);
                this.CalculateCoefficients(this.adjustmentMethod);
                this.CalculateVerificationPoints();
            }
        }

        public bool UseVirtualQmin
        {
            get
            {
                return this.useVirtualQmin;
            }

            set
            {
                this.useVirtualQmin = value;
                // Turning the option off removes the virtual row before the recalculation below,
                // so the fit no longer sees it.
                if (!value)
                {
                    this.RemoveVirtualMeasPoint();
                }

                this.OnPropertyChanged("UseVirtualQmin");
                this.CalculateCoefficients(this.adjustmentMethod);
            }
        }

        private void RemoveVirtualMeasPoint()
        {
            // Rows are deleted from the end backwards so that the indices still to be visited stay
            // valid.
            for (int i = this.CalibrationPointsTable.Rows.Count - 1; i >= 0; --i)
            {
                if (this.CalibrationPointsTable.Rows[i] != null && this.CalibrationPointsTable.Rows[i]["Source"].Equals("automated"))
                {
                    this.CalibrationPointsTable.DeletePointRow(i);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [calibration points valid].
        /// </summary>
        /// <value><c>true</c> if [calibration points valid]; otherwise, <c>false</c>.</value>
        public bool AreCalibrationPointsValid
        {
            get
            {
                return this.areCalibrationPointsValid;
            }

            private set
            {
                if (value.Equals(this.areCalibrationPointsValid))
                {
                    return;
                }

                this.areCalibrationPointsValid = value;
                this.OnPropertyChanged("AreCalibrationPointsValid");
            }
        }

        public IList<AdjustmentMethod> AvailableAdjustmentMethods
        {
            get
            {
                return this.availableAdjustmentMethods;
            }

            set
            {
                this.availableAdjustmentMethods = value;
                this.OnPropertyChanged("AvailableAdjustMethods");
            }
        }

        /// <summary>
        /// Gets or sets the X-Axis maximum.
        /// </summary>
        /// <value>The axis X maximum.</value>
        public int AxisXMaximum
        {
            get
            {
                return this.axisXMaximum;
            }

            set
            {
                if (value == this.axisXMaximum)
                {
                    return;
                }

                this.axisXMaximum = value;
                this.OnPropertyChanged("AxisXMaximum");
            }
        }

        /// <summary>
        /// Gets or sets the X-Axis minimum.
        /// </summary>
        /// <value>The axis X minimum.</value>
        public int AxisXMinimum
        {
            get
            {
                return this.axisXMinimum;
            }

            set
            {
                if (value == this.axisXMinimum)
                {
                    return;
                }

                this.axisXMinimum = value;
                this.OnPropertyChanged("AxisXMinimum");
            }
        }

        /// <summary>
        /// Gets or sets the X-Axis steps.
        /// </summary>
        /// <value>The axis X steps.</value>
        public int AxisXSteps
        {
            get
            {
                return this.axisXSteps;
            }

            set
            {
                if (value == this.axisXSteps)
                {
                    return;
                }

                this.axisXSteps = value;
                this.OnPropertyChanged("AxisXSteps");
            }
        }

        /// <summary>
        /// Gets or sets the button toggle chart content.
        /// </summary>
        /// <value>The button toggle chart content.</value>
        public string ButtonToggleChartContent
        {
            get
            {
                return this.buttonToggleChartContent;
            }

            set
            {
                this.buttonToggleChartContent = value;
                this.OnPropertyChanged("ButtonToggleChartContent");
            }
        }

        public RelayCommand CalibrationAddRow { get; set; }

        /// <summary>
        /// Gets or sets the calibration mode button text.
        /// </summary>
        /// <value>The calibration mode button text.</value>
        public string CalibrationButtonText
        {
            get
            {
                return this.calibrationButtonText;
            }

            set
            {
                this.calibrationButtonText = value;
                this.OnPropertyChanged("CalibrationButtonText");
            }
        }

        /// <summary>
        /// Gets or sets the calibration point series that are displayed on the charts.
        /// </summary>
        /// <value>The calibration point series.</value>
        public System.Collections.ObjectModel.ObservableCollection<PointSerie> CalibrationPointSeries
        {
            get
            {
                return this.calibrationPointSeries;
            }

            set
            {
                this.calibrationPointSeries = value;
                this.OnPropertyChanged("CalibrationPointSeries");
            }
        }

        public PointsTable CalibrationPointsTable
        {
            get
            {
                return this.calibrationPointsTable;
            }

            set
            {
                this.calibrationPointsTable = value;
                this.OnPropertyChanged("CalibrationPointsTable");
            }
        }

        public RelayCommand CalibrationRemoveAllRows { get; set; }

        public RelayCommand CalibrationRemoveRow { get; set; }

        public CalibrationStatus CalibrationStatus
        {
            get
            {
                return this.calibrationStatus;
            }

            set
            {
                this.calibrationStatus = value;
                // The single toggle command points at deactivate while in calibration and at
                // activate otherwise.
                this.ChangeCalibrationModeCommand = this.calibrationStatus == CalibrationStatus.Calibration ? this.DeactivateCalibrationModeCommand : this.ActivateCalibrationModeCommand;

                // A new reset command is created on every status change. Bindings must therefore
                // watch this property and not keep a copy.
                this.ResetCoefficientsCommand = new RelayCommand(this.ResetCoefficientsExecuted, this.CanResetCoefficients);
                this.UpdateDataGridIndexSelection();
                this.OnPropertyChanged("CalibrationStatus");
            }
        }

        /// <summary>
        /// Indicates if a row could be added to the table
        /// </summary>
        public bool CanAddRow
        {
            get
            {
                if (this.DataGridVerificationSelectedIndex != -1 || this.DataGridCalibrationPointsSelectedIndex != -1)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Indicates if a row could be removed from the table
        /// </summary>
        public bool CanRemoveRow
        {
            get
            {
                // A verification row can be removed while more than one row remains. A calibration
                // row only while the table stays above the method's minimum.
                if (this.VerificationPointsTable.Rows.Count > 1 && this.DataGridVerificationSelectedIndex != -1)
                {
                    return true;
                }

                if (this.CalibrationPointsTable.Rows.Count > this.MinCalibrationPointsNumber && this.DataGridCalibrationPointsSelectedIndex != -1)
                {
                    return true;
                }

                return false;
            }
        }

        public System.Windows.Input.ICommand ChangeCalibrationModeCommand
        {
            get
            {
                return this.changeCalibrationModeCommand;
            }

            set
            {
                if (Equals(value, this.changeCalibrationModeCommand))
                {
                    return;
                }

                this.changeCalibrationModeCommand = value;
                this.OnPropertyChanged("ChangeCalibrationModeCommand");
            }
        }

        /// <summary>
        /// Gets or sets the chart visibility.
        /// </summary>
        /// <value>The chart visibility.</value>
        public Visibility ChartVisibility
        {
            get
            {
                return this.chartVisibility;
            }

            set
            {
                this.chartVisibility = value;
                this.OnPropertyChanged("ChartVisibility");
            }
        }

        public string ColQactCaption
        {
            get
            {
                return this.colQActualCaption;
            }

            set
            {
                this.colQActualCaption = value;
                this.OnPropertyChanged("ColQactCaption");
            }
        }

        public override bool ContainsUnwrittenChanges
        {
            get
            {
                // This view reports no pending changes, so the container never asks it to commit
                // on leaving.
                return false;
            }
        }

        public override bool ContainsWritableValues
        {
            get
            {
                // Writable values are processed elsewhere
                return false;
            }
        }

        /// <summary>
        /// Lost focus from the calibration table.
        /// </summary>
        public RoutedEvent DataGridCalibrationLostFocus { get; set; }

        /// <summary>
        /// Gets or sets the selected index of the DataGrid table CalibrationPoints
        /// </summary>
        public int DataGridCalibrationPointsSelectedIndex
        {
            get
            {
                return this.dataGridCalibrationPointsSelectedIndex;
            }

            set
            {
                this.dataGridCalibrationPointsSelectedIndex = value;
                this.OnPropertyChanged("DataGridCalibrationPointsSelectedIndex");
            }
        }

        /// <summary>
        /// Gets or sets the selected index of the DataGrid table Verification
        /// </summary>
        public int DataGridVerificationSelectedIndex
        {
            get
            {
                return this.dataGridVerificationSelectedIndex;
            }

            set
            {
                this.dataGridVerificationSelectedIndex = value;
                this.OnPropertyChanged("DataGridVerificationSelectedIndex");
            }
        }

        public RelayCommand DeactivateCalibrationModeCommand { get; set; }

        /// <summary>
        /// Gets the device CC0.
        /// </summary>
        /// <value>The device CC0.</value>
        public object DeviceCC0
        {
            get
            {
                return this.deviceCc0;
            }

            set
            {
                if (this.deviceCc0 != value)
                {
                    this.deviceCc0 = value;
                    this.OnPropertyChanged("DeviceCC0");
                }
            }
        }

        /// <summary>
        /// Gets the device CC-1.
        /// </summary>
        /// <value>The device CC-1.</value>
        public object DeviceCCMinus1
        {
            get
            {
                return this.deviceCcMinus1;
            }

            set
            {
                if (this.deviceCcMinus1 != value)
                {
                    this.deviceCcMinus1 = value;
                    this.OnPropertyChanged("DeviceCCMinus1");
                }
            }
        }

        /// <summary>
        /// Gets the device CC-2.
        /// </summary>
        /// <value>The device CC-2.</value>
        public object DeviceCCMinus2
        {
            get
            {
                return this.deviceCcMinus2;
            }

            set
            {
                if (this.deviceCcMinus2 != value)
                {
                    this.deviceCcMinus2 = value;
                    this.OnPropertyChanged("DeviceCCMinus2");
                }
            }
        }

        /// <summary>
        /// Gets the device CC+1.
        /// </summary>
        /// <value>The device CC+1.</value>
        public object DeviceCCPlus1
        {
            get
            {
                return this.deviceCcPlus1;
            }

            set
            {
                if (this.deviceCcPlus1 != value)
                {
                    this.deviceCcPlus1 = value;
                    this.OnPropertyChanged("DeviceCCPlus1");
                }
            }
        }

        /// <summary>
        /// Gets the device CC+2.
        /// </summary>
        /// <value>The device CC+2.</value>
        public object DeviceCCPlus2
        {
            get
            {
                return this.deviceCcPlus2;
            }

            set
            {
                if (this.deviceCcPlus2 != value)
                {
                    this.deviceCcPlus2 = value;
                    this.OnPropertyChanged("DeviceCCPlus2");
                }
            }
        }

        public DataTable DiagnosisTable { get; set; }

        public Visibility DiagnosticVisibility
        {
            get
            {
                return this.diagnosticVisibility;
            }

            set
            {
                this.diagnosticVisibility = value;
                this.OnPropertyChanged("DiagnosticVisibility");
            }
        }

        public string Error
        {
            get
            {
                Console.WriteLine("Error Handling");
                return "Ok?";
            }
        }

        /// <summary>
        /// Gets or sets the flow rate.
        /// </summary>
        /// <value>The flow rate.</value>
        public ValueInfo FlowRate { get; set; }

        public string FlowRateFormatted
        {
            get
            {
                return this.flowRateFormatted;
            }

            set
            {
                this.flowRateFormatted = value;
                this.OnPropertyChanged("FlowRateFormatted");
            }
        }

        public string FlowRateLimitFormattedHi
        {
            get
            {
                return this.flowRateLimitFormattedHi;
            }

            set
            {
                this.flowRateLimitFormattedHi = value;
                this.OnPropertyChanged("FlowRateLimitFormattedHi");
            }
        }

        public string FlowRateLimitFormattedLo
        {
            get
            {
                return this.flowRateLimitFormattedLo;
            }

            set
            {
                this.flowRateLimitFormattedLo = value;
                this.OnPropertyChanged("FlowRateLimitFormattedLo");
            }
        }

        public MeterOperationState FlowStatusSummary { get; set; }

        /// <summary>
        /// Gets or sets the flowrate high limit.
        /// The value object represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The flow high limit.</value>
        public ValueInfo FlowrateLimitHigh
        {
            get
            {
                return this.flowrateLimitHigh;
            }

            set
            {
                if (Equals(value, this.flowrateLimitHigh))
                {
                    return;
                }

                this.flowrateLimitHigh = value;
                this.OnPropertyChanged("FlowrateLimitHigh");
            }
        }

        /// <summary>
        /// Gets or sets the flowrate low limit.
        /// The value object represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The flow low limit.</value>
        public ValueInfo FlowrateLimitLow
        {
            get
            {
                return this.flowrateLimitLow;
            }

            set
            {
                if (Equals(value, this.flowrateLimitLow))
                {
                    return;
                }

                this.flowrateLimitLow = value;
                this.OnPropertyChanged("FlowrateLimitLow");
            }
        }

        public string FormulaCoefficientAsLeft
        {
            get
            {
                return this.formulaCoefficientAsLeft;
            }

            set
            {
                this.formulaCoefficientAsLeft = value;
                this.OnPropertyChanged("FormulaCoefficientsAsLeft");
            }
        }

        public string FormulaCoefficientsAsFound
        {
            get
            {
                return this.formulaCoefficientsAsFound;
            }

            set
            {
                this.formulaCoefficientsAsFound = value;
                this.OnPropertyChanged("FormulaCoefficientsAsFound");
            }
        }

        public float Fwme { get; set; }

        /// <summary>
        /// Gets or sets the grid visibility.
        /// </summary>
        /// <value>The grid visibility.</value>
        public Visibility GridVisibility
        {
            get
            {
                return this.gridVisibility;
            }

            set
            {
                this.gridVisibility = value;
                this.OnPropertyChanged("GridVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the impulse factor.
        /// The value object represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// The visibility of the value is controlled by the creator (=CalibrationView). If a value was not initialized the value is not part of the ui.
        /// </summary>
        /// <value>The impulse factor.</value>
        public ValueInfo ImpulseFactor { get; set; }

        public bool IsBusy { get; set; }

        public bool IsEVC { get; set; }

        public bool IsHardwareLockOpen
        {
            get
            {
                return this.isHardwareLockOpen;
            }

            set
            {
                if (value.Equals(this.isHardwareLockOpen))
                {
                    return;
                }

                this.isHardwareLockOpen = value;
                this.OnPropertyChanged("IsHardwareLockOpen");
            }
        }

        public bool IsNotManualCalibration
        {
            get
            {
                return this.adjustmentMethod != AdjustmentMethod.Manually;
            }
        }

        public string LastCoefficientsAsFoundPolynomial
        {
            get
            {
                return this.lastCoefficientsAsFoundPolynomial;
            }

            private set
            {
                if (this.lastCoefficientsAsFoundPolynomial != value)
                {
                    this.lastCoefficientsAsFoundPolynomial = value;
                    this.OnPropertyChanged("LastCoefficientsAsFoundPolynomial");
                }
            }
        }

        public Visibility ManualCalibrationVisibility
        {
            get
            {
                return this.manualCalibrationVisibility;
            }

            set
            {
                this.manualCalibrationVisibility = value;
                this.OnPropertyChanged("ManualCalibrationVisibility");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<CalibrationMasterLogEntry> Masterlog
        {
            get
            {
                return this.masterlog;
            }

            set
            {
                this.masterlog = value;
                this.OnPropertyChanged("Masterlog");
            }
        }

        public int MinCalibrationPointsNumber
        {
            get
            {
                return this.minCalibrationPointsNumber;
            }

            set
            {
                this.minCalibrationPointsNumber = value;
                this.OnPropertyChanged("MinCalibrationPointsNumber");
            }
        }

        public int MinVerificationPointsNumber
        {
            get
            {
                return this.minVerificationPointsNumber;
            }

            set
            {
                this.minVerificationPointsNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the pressure.
        /// The value object represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The pressure.</value>
        public ValueInfo Pressure { get; set; }

        /// <summary>
        /// Gets or sets the Q warning maximum.
        /// The value object represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The Q warning maximum.</value>
        public ValueInfo QWarningMax
        {
            get
            {
                return this.qWarningMax;
            }

            set
            {
                this.qWarningMax = value;

                // QmaxGraph follows whichever of Qmax or QWarningMax was set last. FillDataObjects
                // sets the warning limits after the flow limits, so the graph shows the warning
                // values. Each setter reads .Value, so assigning null throws.
                this.QmaxGraph = Convert.ToDouble(this.qWarningMax.Value);
            }
        }

        /// <summary>
        /// Gets or sets the Q warning minimum.
        /// The object object represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The Q warning minimum.</value>
        public ValueInfo QWarningMin
        {
            get
            {
                return this.qWarningMin;
            }

            set
            {
                this.qWarningMin = value;
                // As with QmaxGraph, QminGraph follows whichever of Qmin and QWarningMin was
                // assigned last.
                this.QminGraph = Convert.ToDouble(this.qWarningMin.Value);
            }
        }

        /// <summary>
        /// Gets or sets the Qmax.
        /// The value object represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The Q maximum.</value>
        public ValueInfo Qmax
        {
            get
            {
                return this.qmax;
            }

            set
            {
                this.qmax = value;

                this.QmaxGraph = Convert.ToDouble(this.qmax.Value);
            }
        }

        public double QmaxGraph
        {
            get
            {
                return this.qmaxGraph;
            }

            set
            {
                this.qmaxGraph = value;
                this.OnPropertyChanged("QmaxGraph");
            }
        }

        /// <summary>
        /// Gets or sets the Qmin.
        /// The value object represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The Qmin.</value>
        public ValueInfo Qmin
        {
            get
            {
                return this.qmin;
            }

            set
            {
                this.qmin = value;
                this.QminGraph = Convert.ToDouble(this.qmin.Value);
            }
        }

        public double QminGraph
        {
            get
            {
                return this.qminGraph;
            }

            set
            {
                this.qminGraph = value;
                this.OnPropertyChanged("QminGraph");
            }
        }

        public System.Windows.Input.ICommand ResetCoefficientsCommand { get; set; }

        /// <summary>
        /// Gets or sets the speed of sound.
        /// The value object represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// The visibility of the value is controlled by the creator (=CalibrationView). If a value was not initialized the value is not part of the ui.
        /// </summary>
        /// <value>The speed of sound.</value>
        public ValueInfo SpeedOfSound { get; set; }

        /// <summary>
        /// Gets or sets the temperature.
        /// The value object represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The temperature.</value>
        public ValueInfo Temperature { get; set; }

        /// <summary>
        /// Gets or sets the toggle chart view command.
        /// </summary>
        /// <value>The toggle chart view command.</value>
        public RelayCommand ToggleChartView { get; set; }

        public string UserCcFormulaAsFound
        {
            get
            {
                return this.userCcFormulaAsFound;
            }

            set
            {
                this.userCcFormulaAsFound = value;
                this.OnPropertyChanged("UserCcFormulaAsFound");
            }
        }

        public string UserCcFormulaAsLeft
        {
            get
            {
                return this.userCcFormulaAsLeft;
            }

            set
            {
                this.userCcFormulaAsLeft = value;
                this.OnPropertyChanged("UserCcFormulaAsLeft");
            }
        }

        /// <summary>
        /// Gets or sets the User CC-1.
        /// The object value represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The CC-1.</value>
        public ValueInfo UserCcMinus1
        {
            get
            {
                return this.userCcMinus1;
            }

            set
            {
                this.userCcMinus1 = value;
                this.OnPropertyChanged("UserCcMinus1");
            }
        }

        /// <summary>
        /// Gets or sets the User CC-2.
        /// The object value represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The CC-2.</value>
        public ValueInfo UserCcMinus2
        {
            get
            {
                return this.userCcMinus2;
            }

            set
            {
                this.userCcMinus2 = value;
                this.OnPropertyChanged("UserCcMinus2");
            }
        }

        /// <summary>
        /// Gets or sets the User CC0.
        /// The object value represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The CC0.</value>
        public ValueInfo UserCc0
        {
            get
            {
                return this.userCc0;
            }

            set
            {
                this.userCc0 = value;
                this.OnPropertyChanged("UserCc0");
            }
        }

        /// <summary>
        /// Gets or sets the UserCC+1.
        /// The object value represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The CC+1.</value>
        public ValueInfo UserCcPlus1
        {
            get
            {
                return this.userCcPlus1;
            }

            set
            {
                this.userCcPlus1 = value;
                this.OnPropertyChanged("UserCcPlus1");
            }
        }

        /// <summary>
        /// Gets or sets the User CC+2.
        /// The object value represents the meters register information (formatted and raw).
        /// The value object indicates whether the value is initialized (but not if it is valid).
        /// </summary>
        /// <value>The CC+2.</value>
        public ValueInfo UserCcPlus2
        {
            get
            {
                return this.userCcPlus2;
            }

            set
            {
                this.userCcPlus2 = value;
                this.OnPropertyChanged("UserCcPlus2");
            }
        }

        public RelayCommand VerificationAddRow { get; set; }

        public PointsTable VerificationPointsTable
        {
            get
            {
                return this.verificationPointsTable;
            }

            set
            {
                this.verificationPointsTable = value;
                this.OnPropertyChanged("VerificationPointsTable");
            }
        }

        public RelayCommand VerificationRemoveAllRows { get; set; }

        public RelayCommand VerificationRemoveRow { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<PointSerie> VolumeFlowRateLimits
        {
            get
            {
                return this.volumeFlowRateLimits;
            }
            set
            {
                this.volumeFlowRateLimits = value;
                this.OnPropertyChanged("VolumeFlowRateLimits");
            }
        }

        public bool AdjustIsLocked { get; private set; }

        private bool IsAdjusted { get; set; }

        private bool LastTransitionResult { get; set; }

        private ValueInfo SysStatusDetail { get; set; }

        private ValueInfo SysStatusFlow { get; set; }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Col1Calib":
                        return string.Empty;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// CC Reset is only allowed, if CC-0 is writable.
        /// There must be the possibility to write the CC-Value.
        /// </summary>
        public bool CanResetCoefficients(object o)
        {
            if (this.IsBusy)
            {
                return false;
            }

            // Reset needs a writable CC0 and an unlocked meter, and is refused while another
            // operation holds IsBusy.
            return this.UserCc0.IsWritable && !this.meter.IsLocked;
        }

        public override void CommitChanges()
        {
            // Committing writes the current UserCc values without changing the meter mode or
            // checking the result.
            this.WriteCoefficients();
        }

        /// <summary>
        /// Deletes a row from the table
        /// </summary>
        public void DeleteRow()
        {
            if (this.DataGridCalibrationPointsSelectedIndex != -1 && this.CalibrationPointsTable.Rows.Count > 0)
            {
                this.CalibrationPointsTable.DeletePointRow(this.DataGridCalibrationPointsSelectedIndex);
                // After a delete, the selection moves to the last remaining row. With an empty
                // table it becomes -1.
                this.DataGridCalibrationPointsSelectedIndex = this.CalibrationPointsTable.Rows.Count - 1;
                this.UpdateCalibrationPointSerie(this.AdjustmentMethod);
            }

            if (this.DataGridVerificationSelectedIndex != -1 && this.VerificationPointsTable.Rows.Count > 0)
            {
                this.VerificationPointsTable.DeletePointRow(this.DataGridVerificationSelectedIndex);
                this.DataGridVerificationSelectedIndex = this.VerificationPointsTable.Rows.Count - 1;
            }
        }

        public bool ExitCalibrationMode()
        {
            // Diagnostics are stopped before the mode change. TryChangeCalibrationMode then starts
            // them again.
            this.StopFlowCalibration();
            bool on = false;
            return this.TryChangeCalibrationMode(on);
        }

        public void PasteCalibrationPointsData(int targetColumn, int targetRow, List<string[]> clipboardData)
        {
            if (targetColumn != 1)
            {
                return;
            }

            // Only pastes into column 1 with one or two values per line are accepted. The width of
            // the first line sets how many columns are copied for every line.
            if (clipboardData == null || clipboardData.Count == 0 || clipboardData[0].Length > 2)
            {
                return;
            }

            // IsBusy suppresses the per-cell RowChanged recalculation during the paste. One
            // recalculation runs at the end instead.
            this.IsBusy = true;

            // we need to add some lines to fit the table to the clipboard data
            while (clipboardData.Count > this.CalibrationPointsTable.Rows.Count - targetRow)
            {
                this.CalibrationPointsTable.AttachNewPointRow();
            }

            for (int indexFrom = 0; indexFrom < clipboardData.Count; indexFrom++)
            {
                for (int dataIndex = 0; dataIndex < clipboardData[0].Length; dataIndex++)
                {
                    this.CalibrationPointsTable.Rows[targetRow + indexFrom][targetColumn + dataIndex] = clipboardData[indexFrom][dataIndex];
                }
            }

            this.IsBusy = false;
            this.CalibrationPointsTableRowChanged(this.CalibrationPointsTable, null);
        }

        public void ResetCoefficientsExecuted(object obj)
        {
            // Reset writes zeros to all five coefficients. It then recalculates from the table
            // against the refreshed device values and unlocks the adjust command.
            this.UserCc0.Value = 0F;
            this.UserCcPlus1.Value = 0F;
            this.UserCcPlus2.Value = 0F;
            this.UserCcMinus1.Value = 0F;
            this.UserCcMinus2.Value = 0F;

            this.WriteCoefficients();
            this.CalculateCoefficients(this.AdjustmentMethod);
            this.AdjustIsLocked = false;
        }

        public void RetryChangeCalibrationMode(bool toCalibrationModeOn)
        {
            this.TryChangeCalibrationMode(toCalibrationModeOn);
        }

        public void RetryChangeMeterOperationMode(bool toConfigModeOn)
        {
            this.TrySetMaintenanceMode(toConfigModeOn);
        }

        public override void StartDataBinding(string userStoryName)
        {
            this.dataProvider.StartDataBinding(userStoryName);
        }

        public void StartFlowCalibration()
        {
            this.StartDiagnose();
            this.DiagnosticVisibility = Visibility.Visible;
        }

        public void StopFlowCalibration()
        {
            this.DiagnosticVisibility = Visibility.Collapsed;
            this.StopDiagnose();
        }

        public void UndoActivateCalibrationMode()
        {
            this.StopFlowCalibration();
            this.DeactivateCalibrationModeCommand.Execute(null);
        }

        /// <summary>
        /// Calculates the coefficients from the given calibration points.
        /// </summary>
        /// <param name="polynomialType">The polynomial type.</param>
        /// <returns>0 on success, otherwise an error code indicating why the calculation failed.</returns>
        private int CalculateCoefficients(AdjustmentMethod polynomialType)
        {
            // Code 6 means the table did not pass validation. In that case nothing is computed,
            // and neither the coefficients nor the chart change.
            if (!this.CalibrationPointsTable.ValidateCalibrationPoints())
            {
                return 6;
            }

            int ret;
            var poly = new PolynomialCoefficients();

            // do not show error messages in the poly calculator because they are not handled with the 
            // correct code 1 to 3 below so the shown error messages are misleading
            poly.ShowErrorMessages = false;

            // get current UnitSystem to check for different units
            bool b_IsUnitSystemMetric = this.meter.IsUnitSystemMetric;

            // preprocessing of the values that can be used within the point tables
            foreach (DataRow row in this.CalibrationPointsTable.Rows)
            {
                // Rows without a Source get tagged: "user" if Qact is positive, "empty" otherwise.
                // Rows that already carry a Source, such as the "automated" Qmin point, keep it.
                if (Convert.ToSingle(row[this.CalibrationPointsTable.ColumnNameQact]) > 0)
                {
                    if (Convert.IsDBNull(row["Source"]))
                    {
                        row["Source"] = "user";
                    }
                }
                else
                {
                    if (Convert.IsDBNull(row["Source"]))
                    {
                        row["Source"] = "empty";
                    }
                }
            }

            // The virtual Qmin point is added or refreshed before the table is read. That way it
            // takes part in the fit like any measured row.
            if (this.UseVirtualQmin)
            {
                if (this.ExistsVirtualMeasPointAtQMin())
                {
                    this.UpdateVirtualMeasPointAtQMin();
                }
                else
                {
                    this.AddVirtualMeasPointAtQMin();
                }
            }

            // Setup service routine altogether with polynomial algorithm
            SetupCoefficients(polynomialType, out float[] coeff, out int coeffNum);

            int measNum = this.CalibrationPointsTable.Rows.Count;
            // The arrays get one extra slot. Index 0 is a fixed (0, 0) anchor, and the table rows
            // fill indices 1..measNum.
            var measPoints = new float[measNum + 1];
            var measDeviation = new float[measNum + 1];

            float mutSum = 0;
            float flwMutSum = 0;

            // Initial Values of the calibration point array, point 0 is set to zero
            int numPoints = 1;
            measPoints[0] = 0;
            measDeviation[0] = 0;

            // sort table to get again the lowest Qact at the first row (the virtual Qmin point and the
            // verification take their deviation from it)
            this.CalibrationPointsTable.AutoSort = true;
            this.CalibrationPointsTable.SortPointRows();

            // The loop walks the sorted table from the last row to the first, so the rows fill
            // measPoints[1..] in reverse table order.
            for (int i = this.CalibrationPointsTable.Rows.Count - 1; i >= 0; i--)
            {
                DataRow row = this.CalibrationPointsTable.Rows[i];
                float actCalibPoint = Convert.ToSingle(row[this.CalibrationPointsTable.ColumnNameQact]);
                float deviation = Convert.ToSingle(row[this.CalibrationPointsTable.ColumnNameDeviation]);

                // the user can select metric or inch units. in case of inch we need to remain the correction coefficients with m³/h
                // remembering: qInt calibrated in m³/h without CC, but CC´s are uncalibrated
                if (!b_IsUnitSystemMetric)
                {
                    // convert only if needed and we remain with m³/h
                    this.unitConverter.ConvertValueByUnit(actCalibPoint, "ft³/h", out object convertedValue, "m³/h", false);
                    if (convertedValue != null)
                    {
                        actCalibPoint = Convert.ToSingle(convertedValue);
                    }
                }

                // we need to calculate QmInt with CC=100 anyway!
                float qInternal = this.CalcQintNewton(actCalibPoint);

                // set Qint (only view purpose)
                row[this.CalibrationPointsTable.ColumnNameQIntern] = qInternal;

                // calculate result
                float qOust = actCalibPoint / ((deviation / 100) + 1);
                float returnDeviation = ((qInternal / qOust) - 1) * 100;

                measPoints[numPoints] = qInternal;
                measDeviation[numPoints++] = returnDeviation;
                // The running sums weight each row's deviation by its internal flow. They are only
                // used for the constant method below.
                mutSum += qInternal;
                flwMutSum += (deviation * qInternal);
            }

            if (this.adjustmentMethod == AdjustmentMethod.PolynomialConstant)
            {
                // Fwme is the flow-weighted mean deviation, Σ(dev·qInt) / Σ(qInt). Example:
                // deviations 2 % at 100 and 1 % at 300 give (200 + 300) / 400 = 1.25 %, so
                // coeff[2] = 1 / 1.0125 ≈ 0.9877. If every internal flow sums to 0, this divides
                // by zero and the NaN/Infinity check below catches it.
                this.Fwme = flwMutSum / mutSum;
                coeff[2] = 1 / (this.Fwme / 100 + 1);
                ret = 0;
            }
            else
            {
                // The polynomial fit only runs for the term methods. It gets the point arrays, the
                // count, the coefficient flags from SetupCoefficients, the number of terms and a
                // tolerance of 1e-4. Its return value becomes the result unless the checks below
                // replace it.
                ret = poly.Calculate(measPoints, measDeviation, measNum, coeff, coeffNum, 1e-4F, 0.0F, 0);
            }

            // Any NaN coefficient turns the result into 4 and any infinite one into 5, whatever
            // the fit returned. The first bad value found decides. Callers only proceed on 0.
            foreach (float n in coeff)
            {
                if (float.IsNaN(n))
                {
                    ret = 4;
                    break;
                }

                if (float.IsInfinity(n))
                {
                    ret = 5;
                    break;
                }
            }

            float deviationLeft = 0;

            for (int i = 0; i < this.CalibrationPointsTable.Rows.Count; i++)
            {
                DataRow row = this.CalibrationPointsTable.Rows[i];

                float actCalibPoint = Convert.ToSingle(row[this.CalibrationPointsTable.ColumnNameQact]);

                // the user can select metric or inch units. in case of inch we need to remain the correction coefficients with m³/h
                // remembering: qInt calibrated in m³/h without CC, but CC´s are uncalibrated
                if (!b_IsUnitSystemMetric)
                {
                    // convert only if needed and we remain with m³/h
                    this.unitConverter.ConvertValueByUnit(actCalibPoint, "ft³/h", out object convertedValue, "m³/h", false);
                    if (convertedValue != null)
                    {
                        actCalibPoint = Convert.ToSingle(convertedValue);
                    }
                }

                float qMut = Convert.ToSingle(row[this.CalibrationPointsTable.ColumnNameQIntern]);
                // On a row with Qact 0 no new value is computed. Because deviationLeft is declared
                // outside the loop, such a row gets the value of the previous row, or 0 if it is
                // the first.
                bool zeroRow = Math.Abs(actCalibPoint - 0F) < float.Epsilon;

                float deviation = Convert.ToSingle(row[this.CalibrationPointsTable.ColumnNameDeviation]);

                if (!zeroRow)
                {
                    switch (this.AdjustmentMethod)
                    {
                        case AdjustmentMethod.PolynomialConstant:
                            {
                                // Constant method: applies the single factor coeff[2] to the
                                // reference flow. Example: deviation 2 % at Qact 100 with coeff[2]
                                // = 0.9877 gives 102 · 0.9877 ≈ 100.75, so deviationLeft ≈ 0.75 %.
                                float qOustAdjusted = ((100 + deviation) / 100) * actCalibPoint;
                                float qIntAdjusted = coeff[2] * qOustAdjusted;
                                deviationLeft = ((qIntAdjusted / actCalibPoint) - 1) * 100;
                                break;
                            }

                        case AdjustmentMethod.Polynomial3Terms:
                        case AdjustmentMethod.Polynomial4Terms:
                        case AdjustmentMethod.Polynomial5Terms:
                            {
                                // Evaluates the fitted correction at the internal flow. coeff[1]
                                // multiplies q², coeff[2] q, coeff[3] is the constant, coeff[4]
                                // divides by q and coeff[5] by q². This matches the order
                                // CopyCalculatedResultsToCoefficients writes into
                                // UserCcPlus2..UserCcMinus2.
                                float tmpResult = (coeff[1] * qMut * qMut) + (coeff[2] * qMut) + coeff[3] + (coeff[4] / qMut) + (coeff[5] / (qMut * qMut));
                                row[this.CalibrationPointsTable.ColumnNameEIntern] = tmpResult;

                                // Removes the fitted correction from the internal flow and
                                // compares the result with the reference flow. This gives the
                                // deviation expected after the adjustment.
                                float qIntAdjusted = qMut / ((tmpResult / 100) + 1);
                                float qOustAdjusted = actCalibPoint / ((deviation / 100) + 1);
                                float result = ((qIntAdjusted / qOustAdjusted) - 1) * 100;
                                deviationLeft = result;

                                break;
                            }
                    }
                }

                row[this.CalibrationPointsTable.ColumnNameDeviationLeft] = deviationLeft;
            }

            // The coefficients are copied, and the chart is redrawn, even when the result is 4 or
            // 5. Only the callers decide on the return value.
            this.CopyCalculatedResultsToCoefficients(polynomialType, coeff);

            this.UpdateCalibrationPointSerie(this.adjustmentMethod);

            return ret;
        }

        private static void SetupCoefficients(AdjustmentMethod polynomialType, out float[] coeff, out int coeffNum)
        {
            // Entries 1..5 act as flags telling the fit which terms to use, with 1 meaning "fit
            // this term". Entry 0 is always 0. For PolynomialConstant and Manually nothing is
            // flagged and coeffNum stays 0; the constant method fills coeff[2] itself afterwards.
            var tCoeff = new float[6];
            coeff = tCoeff;
            coeffNum = 0;

            switch (polynomialType)
            {
                // Three terms: q, the constant and 1/q. Four terms adds q². Five terms adds 1/q².
                case AdjustmentMethod.Polynomial3Terms:
                    coeffNum = 4;
                    coeff[0] = 0;
                    coeff[1] = 0;
                    coeff[2] = 1;
                    coeff[3] = 1;
                    coeff[4] = 1;
                    coeff[5] = 0;

                    break;
                case AdjustmentMethod.Polynomial4Terms:
                    coeffNum = 4;
                    coeff[0] = 0;
                    coeff[1] = 1;
                    coeff[2] = 1;
                    coeff[3] = 1;
                    coeff[4] = 1;
                    coeff[5] = 0;

                    break;
                case AdjustmentMethod.Polynomial5Terms:
                    coeffNum = 5;
                    coeff[0] = 0;
                    coeff[1] = 1;
                    coeff[2] = 1;
                    coeff[3] = 1;
                    coeff[4] = 1;
                    coeff[5] = 1;

                    break;
            }
        }

        private void AddVirtualMeasPointAtQMin()
        {
            this.CalibrationPointsTable.AutoSort = true;
            this.CalibrationPointsTable.SortPointRows();

            // Picks the first row in sorted order that was entered by the user or has no Source.
            // Its deviation is copied to the virtual row at Qmin. This throws if no such row
            // exists.
            var calibRow = this.CalibrationPointsTable.Rows.Cast<DataRow>()
            .First(row => row["Source"].Equals("user") || string.IsNullOrEmpty(row["Source"].ToString()));

            float measPoint = Convert.ToSingle(calibRow[this.calibrationPointsTable.ColumnNameQact]);
            float qmin = Convert.ToSingle(this.qmin.Value);

            // The virtual point is only added when the selected measured point lies more than 5 %
            // above Qmin. Example: with Qmin 10, a point must exceed 10.5. Otherwise the measured
            // point already covers Qmin.
            bool measPointAboveQmin = (measPoint > qmin + (qmin * 0.05F));

            if (!measPointAboveQmin)
            {
                return; 
            }

            DataRow virtualRow = this.CalibrationPointsTable.NewRow();

            virtualRow[this.CalibrationPointsTable.ColumnNameQact] = qmin;
            virtualRow[this.calibrationPointsTable.ColumnNameDeviation] = calibRow[this.calibrationPointsTable.ColumnNameDeviation];
            // The "automated" tag is how the virtual row is found again, refreshed or removed. The
            // other helpers match on this exact string.
            virtualRow["Source"] = "automated";

            this.CalibrationPointsTable.Rows.Add(virtualRow);
            this.CalibrationPointsTable.SortPointRows();
        }

        private void UpdateVirtualMeasPointAtQMin()
        {
            if (!this.ExistsVirtualMeasPointAtQMin())
            {
                return;
            }

            this.CalibrationPointsTable.AutoSort = true;
            this.CalibrationPointsTable.SortPointRows();

            DataRow virtualRow = this.CalibrationPointsTable.Rows.Cast<DataRow>()
            .First(row => row["Source"].Equals("automated"));

            var calibRow = this.CalibrationPointsTable.Rows.Cast<DataRow>()
            .First(row => row["Source"].Equals("user") || string.IsNullOrEmpty(row["Source"].ToString()));

            float measPoint = Convert.ToSingle(calibRow[this.calibrationPointsTable.ColumnNameQact]);
            float qmin = Convert.ToSingle(this.qmin.Value);

            bool measPointAboveQmin = (measPoint > qmin + (qmin * 0.05F));

            // If the measured point has moved to within 5 % of Qmin, the existing virtual row is
            // removed instead of refreshed.
            if (!measPointAboveQmin)
            {
                this.calibrationPointsTable.Rows.Remove(virtualRow);
                return;
            }

            // The virtual row follows the current Qmin and the current deviation of the selected
            // measured row on every recalculation.
            virtualRow[this.CalibrationPointsTable.ColumnNameQact] = this.Qmin.Value;
            virtualRow[this.CalibrationPointsTable.ColumnNameDeviation] = calibRow[this.CalibrationPointsTable.ColumnNameDeviation];
        }

        private bool ExistsVirtualMeasPointAtQMin()
        {
            return this.CalibrationPointsTable.Rows.Cast<DataRow>()
            .Any(row => (row != null) && row["Source"] != null && row["Source"].Equals("automated"));
        }

        /// <summary>
        /// Calculates the verification points
        /// <remarks>
        /// The function must be called after the coefficients are adopted and written to the device
        /// </remarks>
        /// </summary>
        private void CalculateVerificationPoints()
        {
            // The handler is detached while expected deviations are written. Otherwise each cell
            // write would raise RowChanged and re-enter this method. It is attached again at the
            // end.
            this.VerificationPointsTable.RowChanged -= this.VerificationPointsTableRowChanged;

            // row loop
            for (int row = 0; row < this.VerificationPointsTable.Rows.Count; row++)
            {
                DataRow dataRow = this.VerificationPointsTable.Rows[row];
                if (dataRow[this.VerificationPointsTable.ColumnNameQact] != DBNull.Value)
                {
                    var tmpQact = Convert.ToSingle(dataRow[this.VerificationPointsTable.ColumnNameQact]);

                    if (Math.Abs(tmpQact - 0F) < float.Epsilon)
                    {
                        continue;
                    }

                    float returnDeviation = 0;

                    // When the calibration table is invalid, the method returns from inside the
                    // loop. Rows not reached keep their old values, and the handler is not
                    // attached again on this path.
                    if (!this.CalibrationPointsTable.ValidateCalibrationPoints())
                    {
                        return;
                    }

                    // the verification row value is between the minimum and maximum of the calibration point
                    if (tmpQact < Convert.ToSingle(this.qmin.Value) || tmpQact > Convert.ToSingle(this.qmax.Value))
                    {
                        dataRow[this.VerificationPointsTable.ColumnNameExpectedDeviation] = float.NaN;
                    }
                    else
                    {
                        // The virtual Qmin row is added to a copy, so the calibration table and
                        // its grid stay unchanged. It takes the deviations of the copy's first
                        // row.
                        DataTable calccalibPointsRow = this.CalibrationPointsTable.Copy();
                        bool doInterpolate = false;

                        // take value at Qmin into the calculation. The verification points only calculated with interpolation
                        // until Qmin and not till 5% below Qmin
                        DataRow virtualRow = calccalibPointsRow.NewRow();
                        virtualRow[this.CalibrationPointsTable.ColumnNameQact] = Convert.ToSingle(this.qmin.Value);
                        virtualRow[this.calibrationPointsTable.ColumnNameDeviation] = calccalibPointsRow.Rows[0][this.calibrationPointsTable.ColumnNameDeviation];
                        virtualRow[this.calibrationPointsTable.ColumnNameDeviationLeft] = calccalibPointsRow.Rows[0][this.calibrationPointsTable.ColumnNameDeviationLeft];
                        calccalibPointsRow.Rows.Add(virtualRow);

                        // check different Qact of calibration points for coincidence with the given verification point
                        foreach (DataRow calcRow in calccalibPointsRow.Rows)
                        {
                            float qAct1 = Convert.ToSingle(calcRow[this.CalibrationPointsTable.ColumnNameQact]);
                            var deviationLeft = Convert.ToSingle(calcRow[this.CalibrationPointsTable.ColumnNameDeviationLeft]);

                            // row with same Qact value - take same deviation values as well
                            if (tmpQact >= qAct1 - (qAct1 * 0.05F) && tmpQact <= qAct1 + (qAct1 * 0.05F))
                            {
                                returnDeviation = deviationLeft;
                                doInterpolate = true;
                            }
                        }

                        if (!doInterpolate)
                        {
                            // interpolation between following calibration point rows
                            float iQAct1 = 0;
                            float iQAct2 = 0;
                            float iDeviationLeft1 = 0;
                            float iDeviationLeft2 = 0;

                            // To interpolate we have to find the closest Qint values:
                            // Find the values for the verification point, located beneath (iQAct1 / iDeviation1) and above (iQAct2 / iDeviation2)
                            foreach (DataRow calcRow in calccalibPointsRow.Rows)
                            {
                                float qAct = Convert.ToSingle(calcRow[this.CalibrationPointsTable.ColumnNameQact]);
                                var deviationLeft = Convert.ToSingle(calcRow[this.CalibrationPointsTable.ColumnNameDeviationLeft]);

                                // row is below the verification value and the previous is not the best
                                if (qAct <= tmpQact && qAct >= iQAct1)
                                {
                                    iQAct1 = qAct;
                                    iDeviationLeft1 = deviationLeft;
                                }

                                // row is above the verification value and the next is not the best (smaller)
                                if (qAct >= tmpQact)
                                {
                                    // Keeps the smallest Qact at or above the verification point
                                    // as the upper support point. A value of 0 means "not yet
                                    // set", so the first candidate is always taken.
                                    if (!(Math.Abs(iQAct2) > float.Epsilon) || !(iQAct2 < qAct))
                                    {
                                        iQAct2 = qAct;
                                        iDeviationLeft2 = deviationLeft;
                                    }
                                }
                            }

                            // calculate the straight line between both values, read the expected deviation at the verification point value
                            float m1 = (iDeviationLeft2 - iDeviationLeft1) / (iQAct2 - iQAct1);
                            float m2 = iDeviationLeft1 - (m1 * iQAct1);

                            returnDeviation = (m1 * tmpQact) + m2;
                            doInterpolate = true;
                        }

                        float? cellValue = returnDeviation;
                        dataRow[this.VerificationPointsTable.ColumnNameExpectedDeviation] = cellValue;
                    }
                }
            }

            this.VerificationPointsTable.RowChanged += this.VerificationPointsTableRowChanged;
            this.OnPropertyChanged("VerificationPointsTable");
        }

        private void OnCoefficientsTransmission(CoefficientsTransmissionEventArgs e)
        {
            EventHandler<CoefficientsTransmissionEventArgs> handler = this.CoefficientsTransmission;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnCalibrationModeChangeTrial(ModeChangeTrialEventArgs e)
        {
            EventHandler<ModeChangeTrialEventArgs> handler = this.CalibrationModeChangeTrial;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnConfigModeChangeTrial(ModeChangeTrialEventArgs e)
        {
            EventHandler<ModeChangeTrialEventArgs> handler = this.ConfigModeChangeTrial;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void ActivateCalibrationModeExecuted(object o)
        {
            bool on = true;
            this.TryChangeCalibrationMode(on);
        }

        private void AdaptCalibrationPointsTable(AdjustmentMethod adjustMethod)
        {
            this.MinCalibrationPointsNumber = GetMinimumNumberOfCalibrationPoints(adjustMethod);
            // The table's own minimum is kept in step, so validation and the empty-row fill use
            // the same count as the remove-row check.
            this.CalibrationPointsTable.MinimumPoints = this.MinCalibrationPointsNumber;

            // Is the calibration table valid?
            this.AreCalibrationPointsValid = this.CalibrationPointsTable.ValidateCalibrationPoints();

            // Completing the table with empty rows is done after validation, so the added rows do
            // not affect the validity flag.
            this.CalibrationPointsTable.CompleteTableWithEmptyRows();
        }

        private void AddCalibrationTableRow()
        {
            if (this.DataGridCalibrationPointsSelectedIndex >= 0)
            {
                // attach next line to selected one
                this.CalibrationPointsTable.AddPointRow(this.DataGridCalibrationPointsSelectedIndex, true);
            }
            else
            {
                // no line in datagrid selected add it at the end
                this.calibrationPointsTable.AddPointRow(this.calibrationPointsTable.Rows.Count, true);
            }
        }

        private void AddVerificationTableRow()
        {
            if (this.DataGridVerificationSelectedIndex != -1 && this.VerificationPointsTable.Rows.Count > 0)
            {
                this.VerificationPointsTable.AddPointRow(this.DataGridVerificationSelectedIndex, true);
                this.DataGridVerificationSelectedIndex = this.VerificationPointsTable.Rows.Count - 1;
            }
            else
            {
                // no line in datagrid selected add it at the end
                this.verificationPointsTable.AddPointRow(this.verificationPointsTable.Rows.Count, true);
            }
        }

        private void AdjustCalibrationExecuted(object obj)
        {
            if (this.IsBusy)
            {
                return; // reentrance not allowed
            }

            this.IsBusy = true;
            bool ret;

            // Is the meter set into the 2130 mode
            bool on = true;
            // The meter must be in maintenance mode before writing. If entering it fails, no
            // coefficients are calculated or written, and ConfigModeChangeTrial has already
            // reported the failure.
            ret = this.TrySetMaintenanceMode(on);
            if (ret)
            {
                // calculate the coefficients
                int resultAdjust = 0;

                // In manual mode the operator-entered UserCc values are written as they are, and
                // the result is treated as 0.
                if (this.AdjustmentMethod != AdjustmentMethod.Manually)
                {
                    resultAdjust = this.CalculateCoefficients(this.AdjustmentMethod);
                }

                // Any non-zero calculation result is reported as FailedWithInvalidParameters, and
                // nothing is sent to the meter.
                if (resultAdjust == 0)
                {
                    // now write the coefficients back to device
                    if (this.CanWriteCoefficients())
                    {
                        this.WriteCoefficients();

                        // still waiting for the transition to be finished. 
                        // After successful write the next transition does not need to be written to Device.
                        if (this.LastTransitionResult)
                        {
                            this.OnCoefficientsTransmission(new CoefficientsTransmissionEventArgs { Result = TransmissionResult.Succeeded });
                            this.FinishCalibrationPointsCalculation();
                        }
                        else
                        {
                            this.OnCoefficientsTransmission(new CoefficientsTransmissionEventArgs { Result = TransmissionResult.Failed });
                        }
                    }
                    else
                    {
                        this.OnCoefficientsTransmission(new CoefficientsTransmissionEventArgs { Result = TransmissionResult.Aborted });
                    }
                }
                else
                {
                    this.OnCoefficientsTransmission(new CoefficientsTransmissionEventArgs { Result = TransmissionResult.FailedWithInvalidParameters });
                }
            }

            this.IsBusy = false;
            // After any attempt the adjust command stays locked until the next change of the
            // calibration table or a coefficient reset clears AdjustIsLocked. This holds for
            // success and failure alike.
            this.AdjustIsLocked = true;
        }

        /// <summary>
        /// QInt calculation implemented with the Newton Raphson algorithm
        /// </summary>
        /// <param name="qMut">The q mut.</param>
        /// <returns>Calculated flow rate</returns>
        private float CalcQintNewton(float qMut)
        {
            // The coefficients come from the DeviceCC* values read back from the device, not from
            // the UserCc* values being edited. So the internal flow is always computed against
            // what the meter applies right now.
            float c0 = Convert.ToSingle(this.DeviceCCMinus2);
            float c1 = Convert.ToSingle(this.DeviceCCMinus1);
            float c2 = Convert.ToSingle(this.DeviceCC0);
            float c3 = Convert.ToSingle(this.DeviceCCPlus1);
            float c4 = Convert.ToSingle(this.DeviceCCPlus2);

            float qInternal = qMut;

            // Solves qInternal / (1 + f(qInternal) / 100) = qMut for qInternal by Newton-Raphson.
            // Here f(q) = c4·q² + c3·q + c2 + c1/q + c0/q², built from the coefficients currently
            // in the device. Example: with only c2 = 1 set, f is 1 everywhere, so qMut = 100 gives
            // qInternal = 101 (101 / 1.01 = 100). At most 10 steps are taken, and the step has to
            // drop below 1e-5 before the result is accepted.
            for (int i = 0; i < 10; i++)
            {
                float rightHandSideF = (c4 * qInternal * qInternal) + (c3 * qInternal) + c2 + (c1 / qInternal) + (c0 / (qInternal * qInternal));
                float rightHandSideFDevi = (-2 * c0 / (qInternal * qInternal * qInternal)) - (c1 / (qInternal * qInternal)) + c3 + (2 * c4 * qInternal);
                // fct is the residual of the equation above. fctDevi is its derivative by the
                // quotient rule, using rightHandSideFDevi = f'(q). If qInternal reaches 0, the
                // c1/q and c0/q² terms divide by zero.
                float fct = (qInternal / (rightHandSideF / 100 + 1)) - qMut;
                float fctDevi = ((rightHandSideF / 100) + 1 - (qInternal * rightHandSideFDevi / 100)) / (((rightHandSideF / 100) + 1) * ((rightHandSideF / 100) + 1));
                float qInternalDevi = fct / fctDevi;
                qInternal -= qInternalDevi;

                if (Math.Abs(qInternalDevi) < 1e-5)
                {
                    return qInternal;
                }
            }

            // If the iteration does not settle within 10 steps, the measured flow is returned
            // unchanged. Callers therefore get qMut itself, not an error.
            return qMut;
        }

        private void CalibrationAddRowExecuted(object obj)
        {
            this.AddCalibrationTableRow();
        }

        /// <summary>
        /// Calibration points data changed
        /// </summary>
        private void CalibrationPointsTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // IsBusy also blocks this handler during a paste, adjust or mode change. Those paths
            // call it or recalculate explicitly when needed.
            if (this.IsBusy)
            {
                return;
            }

            this.IsBusy = true;

            // the event is only called if the values in one row are changed. while the function calculate
            // coefficients is running the values of the table change automatic by itself, so we need to
            // remove CalibrationPointsTableRowChanged
            this.CalibrationPointsTable.RowChanged -= this.CalibrationPointsTableRowChanged;

            var calibTable = (PointsTable)sender;
            this.AreCalibrationPointsValid = calibTable.ValidateCalibrationPoints();

            if (this.AreCalibrationPointsValid)
            {
                // auto calculated cc Values
                int resultAdjust = this.CalculateCoefficients(this.AdjustmentMethod);

                if (resultAdjust == 0)
                {
                    // The as-left formula and verification points are refreshed only after a clean
                    // calculation. The chart is redrawn either way.
                    this.UserCcFormulaAsLeft = this.CreateUserCcPolynomial();
                    this.CalculateVerificationPoints();
                }
            }

            // add event again
            this.CalibrationPointsTable.RowChanged += this.CalibrationPointsTableRowChanged;

            this.UpdateCalibrationPointSerie(this.AdjustmentMethod);

            // Any edit of the calibration points allows another adjustment.
            this.AdjustIsLocked = false;

            this.IsBusy = false;
        }

        private void CalibrationRemoveAllRowsExecuted(object obj)
        {
            this.CalibrationPointsTable.Rows.Clear();
            this.UpdateCalibrationPointSerie(this.AdjustmentMethod);
        }

        private void CalibrationRemoveRowExecuted(object obj)
        {
            int tmpDataGridIndex = this.DataGridCalibrationPointsSelectedIndex;

            this.CalibrationPointsTable.DeletePointRow(this.DataGridCalibrationPointsSelectedIndex);

            // After deleting, the selection stays on the same index unless that index now lies
            // past the end. Then it moves back by one.
            if (tmpDataGridIndex >= this.calibrationPointsTable.Rows.Count)
            {
                this.DataGridCalibrationPointsSelectedIndex = tmpDataGridIndex - 1;
            }
            else
            {
                this.DataGridCalibrationPointsSelectedIndex = tmpDataGridIndex;
            }

            this.AdaptCalibrationPointsTable(this.adjustmentMethod);

            this.UpdateCalibrationPointSerie(this.AdjustmentMethod);
        }

        private bool CanActivateCalibrationMode(object o)
        {
            return !this.IsBusy && this.CalibrationStatus == CalibrationStatus.Verification;
        }

        private bool CanAdjustCalibration(object obj)
        {
            // Adjusting needs an unlocked adjust, the hardware lock switch open, and either manual
            // mode or a valid point table.
            return !this.AdjustIsLocked && this.IsHardwareLockOpen && (this.AdjustmentMethod == AdjustmentMethod.Manually || this.AreCalibrationPointsValid);
        }

        private bool CanCalibrationAddRow(object obj)
        {
            return true;
        }

        private bool CanCalibrationRemoveAllRows(object obj)
        {
            if (this.CalibrationPointsTable.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        private bool CanCalibrationRemoveRow(object obj)
        {
            if (this.CalibrationPointsTable.Rows.Count > this.MinCalibrationPointsNumber && this.DataGridCalibrationPointsSelectedIndex > -1)
            {
                return true;
            }

            return false;
        }

        private bool CanDeactivateCalibrationMode(object o)
        {
            return !this.IsBusy && this.CalibrationStatus == CalibrationStatus.Calibration;
        }

        private bool CanToggleChartViewExecuted(object obj)
        {
            return this.AdjustmentMethod != AdjustmentMethod.Manually;
        }

        private bool CanVerificationAddRow(object obj)
        {
            return true;
        }

        private bool CanVerificationRemoveAllRows(object obj)
        {
            if (this.VerificationPointsTable.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        private bool CanVerificationRemoveRow(object obj)
        {
            if (this.VerificationPointsTable.Rows.Count >= 1 && this.DataGridVerificationSelectedIndex != -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the coefficient transmission is allowable.
        /// Allowable means:
        /// 1. There might be no lock
        /// 2. After the transition is not an active error
        /// </summary>
        /// <returns>Transmit assessment result</returns>
        private bool CanWriteCoefficients()
        {
            // Writing needs an unlocked meter in configuration mode, which is what
            // TrySetMaintenanceMode(true) requests, or in calibration mode, which lies within it.
            var canWriteCoefficients = !this.meter.Status.IsLocked && (this.meter.Mode == MeterMode.Configuration || this.meter.Mode == MeterMode.Calibration);
            return canWriteCoefficients;
        }

        private void CopyCalculatedResultsToCoefficients(AdjustmentMethod polytype, float[] coeff)
        {
            // Fit slots map to registers in reverse: coeff[5]→CC-2, coeff[4]→CC-1, coeff[3]→CC0,
            // coeff[2]→CC+1, coeff[1]→CC+2. Terms a method does not fit are written as 0.
            if (polytype == AdjustmentMethod.Polynomial5Terms)
            {
                this.UserCcMinus2.Value = coeff[5];
                this.UserCcMinus1.Value = coeff[4];
                this.UserCc0.Value = coeff[3];
                this.UserCcPlus1.Value = coeff[2];
                this.UserCcPlus2.Value = coeff[1];
            }

            if (polytype == AdjustmentMethod.Polynomial4Terms)
            {
                this.UserCcMinus2.Value = 0F;
                this.UserCcMinus1.Value = coeff[4];
                this.UserCc0.Value = coeff[3];
                this.UserCcPlus1.Value = coeff[2];
                this.UserCcPlus2.Value = coeff[1];
            }

            if (polytype == AdjustmentMethod.Polynomial3Terms)
            {
                this.UserCcMinus2.Value = 0F;
                this.UserCcMinus1.Value = coeff[4];
                this.UserCc0.Value = coeff[3];
                this.UserCcPlus1.Value = coeff[2];
                this.UserCcPlus2.Value = 0.0;
            }

            if (polytype == AdjustmentMethod.PolynomialConstant)
            {
                this.UserCcMinus2.Value = 0F;
                this.UserCcMinus1.Value = 0F;
                // The constant method stores its single factor in CC0. This is the same value
                // CalculateCoefficients put in coeff[2].
                this.UserCc0.Value = coeff[2];
                this.UserCcPlus1.Value = 0F;
                this.UserCcPlus2.Value = 0F;
            }

            this.UserCcFormulaAsLeft = this.CreateUserCcPolynomial();
        }

        private string CreateUserCcPolynomial()
        {
            string formatedCc = PolynomialFormatter.FormatCCPolynomial(
                Convert.ToSingle(this.UserCcPlus2.Value),
                Convert.ToSingle(this.UserCcPlus1.Value),
                Convert.ToSingle(this.UserCc0.Value),
                Convert.ToSingle(this.UserCcMinus1.Value),
                Convert.ToSingle(this.UserCcMinus2.Value));

            return formatedCc;
        }

        private void DeactivateCalibrationModeExecuted(object o)
        {
            bool on = false;
            this.TryChangeCalibrationMode(on);
        }

        private void DiagnosisCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void DiagnosisDoWork(object sender, DoWorkEventArgs e)
        {
            // A do-while records at least one row per start and then one every 5 seconds.
            // Cancellation is only noticed after the sleep, so stopping can take up to 5 seconds.
            do
            {
                DataRow newEntry = this.RecordFlow(this.diagnosisValues);
                // Rows are added through the dispatcher because DiagnosisTable is bound to the UI.
                // Invoke blocks the worker until the row has been added.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action<DataRow>)this.NewEntryToMasterLog, newEntry);
                System.Threading.Thread.Sleep(5000);
            }
            while (!this.diagnosticBkGndWorker.CancellationPending);
        }

        /// <summary>
        /// Fills the data objects needed for the calibration view
        /// </summary>
        private void FillDataObjects()
        {
            this.IsEVC = UserSession.ConnectedMeter.IsEVC;

            // read the value once, only for formatting purpose
            this.ImpulseFactor = this.dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_FAKTOR_AKT, false, false);
            this.FlowRate = this.dataProvider.GetMeterValue(RegKey.REG_FLOWRATE_ACTUAL, false, false);
            this.Pressure = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_AKT, false, false);
            this.Temperature = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_AKT, false, false);
            this.SpeedOfSound = this.dataProvider.GetMeterValue(RegKey.REG_SPEEDOFSOUND, false, false);

            // setup of the flow rate warning border
            this.Qmin = this.dataProvider.GetMeterValue(RegKey.REG_LIMIT_FLOW_LO, false, false);
            this.Qmax = this.dataProvider.GetMeterValue(RegKey.REG_LIMIT_FLOW_HI, false, false);
            this.QWarningMin = this.dataProvider.GetMeterValue(RegKey.REG_FLOW_WRN_LIMIT_LO, false, false);
            this.QWarningMax = this.dataProvider.GetMeterValue(RegKey.REG_FLOW_WRN_LIMIT_HI, false, false);

            // setup of all correction coefficient values
            this.UserCcMinus2 = this.dataProvider.GetMeterValue(RegKey.REG_CC_USER_0, false, false);
            this.UserCcMinus1 = this.dataProvider.GetMeterValue(RegKey.REG_CC_USER_1, false, false);
            this.UserCc0 = this.dataProvider.GetMeterValue(RegKey.REG_CC_USER_2, false, false);
            this.UserCcPlus1 = this.dataProvider.GetMeterValue(RegKey.REG_CC_USER_3, false, false);
            this.UserCcPlus2 = this.dataProvider.GetMeterValue(RegKey.REG_CC_USER_4, false, false);
            this.LastCoefficientsAsFoundPolynomial = this.CreateUserCcPolynomial();

            // writeValues holds the same ValueInfo objects as the UserCc properties. Changing a
            // UserCc value therefore changes what WriteCoefficients sends. Replacing a UserCc
            // object later would leave the old one in this list.
            this.writeValues.Add(this.UserCcMinus2);
            this.writeValues.Add(this.UserCcMinus1);
            this.writeValues.Add(this.UserCc0);
            this.writeValues.Add(this.UserCcPlus1);
            this.writeValues.Add(this.UserCcPlus2);

            this.UserCcFormulaAsFound = this.CreateUserCcPolynomial();
            this.UserCcFormulaAsLeft = this.CreateUserCcPolynomial();

            // initial status value
            this.SysStatusDetail = this.dataProvider.GetMeterValue(RegKey.REG_SYS_STATUS_DETAIL, false, false);
            // The handler is called once by hand so that IsHardwareLockOpen is correct before the
            // first change notification arrives.
            this.OnCurrentStatusChanged(this.SysStatusDetail, new PropertyChangedEventArgs("Value"));
            this.SysStatusDetail.PropertyChanged += this.OnCurrentStatusChanged;

            // get system flow status and initialize all flow leds with this status
            this.SysStatusFlow = this.dataProvider.GetMeterValue(RegKey.REG_SYS_STATUS_FLOW, false, false);
            this.FlowStatusSummary = this.GetFlowStatusSummary(this.SysStatusFlow);
            this.SysStatusFlow.PropertyChanged += (sender, args) =>
            {
                this.FlowStatusSummary = this.GetFlowStatusSummary(this.SysStatusFlow);
                this.OnPropertyChanged("FlowStatusSummary");
            };

            // The cached values are only an initial fill. They are overwritten by the direct
            // device read right after.
            this.DeviceCCMinus2 = this.UserCcMinus2.Value;
            this.DeviceCCMinus1 = this.UserCcMinus1.Value;
            this.DeviceCC0 = this.UserCc0.Value;
            this.DeviceCCPlus1 = this.UserCcPlus1.Value;
            this.DeviceCCPlus2 = this.UserCcPlus2.Value;

            this.ReadCorrectionCoefficientsFromDevice();

            float qmin = Convert.ToSingle(this.Qmin.Value);
            float qmax = Convert.ToSingle(this.Qmax.Value);
            this.AxisXSteps = 10;
            // The chart axis extends 20 % of the flow range beyond both limits, and the lower
            // bound is clamped at 0. Example: Qmin 10, Qmax 110 gives an extension of 20, axis
            // 0..130. Convert.ToInt32 rounds to the nearest whole number.
            float qChartExtension = (qmax - qmin) * 0.2F;
            this.AxisXMinimum = Convert.ToInt32((qmin - qChartExtension > 0) ? qmin - qChartExtension : 0);
            this.AxisXMaximum = Convert.ToInt32(qmax + qChartExtension);

            // chart maximum and minim values
            this.VolumeFlowRateLimits = new System.Collections.ObjectModel.ObservableCollection<PointSerie>();
            this.volumeFlowLimitLow = new PointSerie(CalibrationText.ChartQmin, 1, System.Windows.Media.Colors.DarkOrange);
            this.volumeFlowLimitLow.Clear();
            this.volumeFlowLimitLow.Add(new System.Windows.Point(qmin, 0));
            this.VolumeFlowRateLimits.Add(this.volumeFlowLimitLow);

            this.volumeFlowLimitHi = new PointSerie(CalibrationText.ChartQmax, 1, System.Windows.Media.Colors.DarkOrange);
            this.volumeFlowLimitHi.Clear();
            this.volumeFlowLimitHi.Add(new System.Windows.Point(qmax, 0));
            this.VolumeFlowRateLimits.Add(this.volumeFlowLimitHi);

            this.masterlog = new System.Collections.ObjectModel.ObservableCollection<CalibrationMasterLogEntry>();

            this.AdjustIsLocked = false;
        }

        private void FinishCalibrationPointsCalculation()
        {
            // Finishing is skipped when the last write failed. The as-found formula then keeps
            // showing the previous coefficients.
            if (this.LastTransitionResult)
            {
                this.CalculateVerificationPoints();

                this.CalibrationPointsTable.AutoSort = true;
                this.CalibrationPointsTable.SortPointRows();
                // AutoSort is only switched on for this one sort and then off again, so later
                // edits keep their row positions.
                this.CalibrationPointsTable.AutoSort = false;

                this.IsAdjusted = true;
                this.UserCcFormulaAsFound = this.CreateUserCcPolynomial();
            }
        }

        private MeterOperationState GetFlowStatusSummary(ValueInfo sysStatusFlow)
        {
            MeterOperationState result = 0;

            // A null register or an unreadable status leaves the summary at 0, which is none of
            // Ok, Warning or Error.
            if (sysStatusFlow != null)
            {
                IFlowStatus tmp_sysStatusFlow = StatusBitRegisterHelper.GetFlowStatus(sysStatusFlow.Value);
                if (tmp_sysStatusFlow != null)
                {
                    if (tmp_sysStatusFlow.ContainsAnyError)
                    {
                        result = MeterOperationState.Error;
                    }
                    else if (tmp_sysStatusFlow.ContainsAnyWarning)
                    {
                        result = MeterOperationState.Warning;
                    }
                    else
                    {
                        result = MeterOperationState.Ok;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Minimum point counts: 7 for five terms, 6 for four, 5 for three terms and the constant
        /// method. Manually and any other method get -1.
        /// </summary>
        private static int GetMinimumNumberOfCalibrationPoints(AdjustmentMethod method)
        {
            switch (method)
            {
                case AdjustmentMethod.Polynomial5Terms:
                    return 7;
                case AdjustmentMethod.Polynomial4Terms:
                    return 6;
                case AdjustmentMethod.Polynomial3Terms:
                case AdjustmentMethod.PolynomialConstant:
                    return 5;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Adds the special diagnosis columns to the datatable.
        /// The remaining columns are filled from the meter info cache.
        /// </summary>
        private List<string> InitiateDiagnosisTable()
        {
            // Get all values since last flow.
            // Attention: This assumes, that all diagnostic information is located after flow in the eeprom
            // Fetch all data after flow rate actual in the cache
            var infoCollection = this.dataProvider.GetMeter().GetCachedRegisterInfoSetCollection(RegisterGroup.MeasureValues);

            var registerIdsForRecord = new List<string>();
            int diagnosticOffset = -1;

            // This following loop assumes, that the collection is ordered by address in the eeprom
            foreach (RegisterInfoSet registerInfo in infoCollection)
            {
                // Let's avoid the flow actual and we want to include the flow actual into our diagnostics
                if ((registerInfo.Identifier == RegKey.REG_FLOWRATE_ACTUAL) && (diagnosticOffset <= 0))
                {
                    // the offset of flw actual is 2
                    diagnosticOffset = 2;
                }

                // register info has been found
                if ((diagnosticOffset >= 0) && (diagnosticOffset <= 166))
                {
                    diagnosticOffset += registerInfo.RegisterSize;
                    registerIdsForRecord.Add(registerInfo.Identifier);
                }
            }

            // Create columns for the diagnostics.
            // Timestamp is always first.
            this.DiagnosisTable = new DataTable();
            this.DiagnosisTable.Columns.Add("DateTimeStamp");

            RegisterInfoSet info;

            foreach (var identifier in registerIdsForRecord)
            {
                info = this.meter.GetCacheValue(identifier);
                // Column names are the identifier plus the current unit. Their order must match
                // the values RecordFlow writes by position.
                this.DiagnosisTable.Columns.Add(info.Identifier + "[" + info.CurrentUnit + "]");
            }

            // Set up PT100 background jobs
            this.dataProvider.GetMeter().StartInitReadTemporarilyValues("Calibration");
            this.dataProvider.GetMeter().SetupReadTemporarilyValues("Calibration", registerIdsForRecord);
            this.dataProvider.GetMeter().EndInitReadTemporarilyValues("Calibration");
            return registerIdsForRecord;
        }

        private bool IsMeterCalibrationModeOn()
        {
            RegisterInfoSet regInfoSet = this.meter.GetCacheValue(RegKey.REG_SYS_STATUS_DETAIL);
            // The CalibrationModeError status bit is what tells this view whether the meter is in
            // calibration mode.
            bool calibrationMode = StatusBitRegisterHelper.GetCurrentStatus(regInfoSet.ActualValue).CalibrationModeError;

            return calibrationMode;
        }

        private void NewEntryToMasterLog(DataRow obj)
        {
            this.DiagnosisTable.Rows.Add(obj);
        }

        private void OnCurrentStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.SysStatusDetail != null)
            {
                CurrentStatusContract currentStatus = StatusBitRegisterHelper.GetCurrentStatus(this.SysStatusDetail.Value);
                if (currentStatus != null)
                {
                    this.IsHardwareLockOpen = currentStatus.HardwareLockOpenInfo;
                }
            }
        }

        /// <summary>
        /// Read correction coefficients from device and update the caches.
        /// </summary>
        private void ReadCorrectionCoefficientsFromDevice()
        {
            this.DeviceCCMinus2 = this.meter.GetActualValueFromDevice(RegKey.REG_CC_USER_0);
            this.DeviceCCMinus1 = this.meter.GetActualValueFromDevice(RegKey.REG_CC_USER_1);
            this.DeviceCC0 = this.meter.GetActualValueFromDevice(RegKey.REG_CC_USER_2);
            this.DeviceCCPlus1 = this.meter.GetActualValueFromDevice(RegKey.REG_CC_USER_3);
            this.DeviceCCPlus2 = this.meter.GetActualValueFromDevice(RegKey.REG_CC_USER_4);
        }

        private DataRow RecordFlow(IEnumerable<string> registerIdsForRecord)
        {
            DataRow newRow = this.DiagnosisTable.NewRow();

            int offset = 0;

            if (this.dataProvider == null || this.dataProvider.GetMeter() == null)
            {
                return null;
            }

            // Timestamp always first.
            newRow[offset++] = this.dataProvider.GetMeter().GetCacheMeterDateTime();
            foreach (string identifier in registerIdsForRecord)
            {
                newRow[offset++] = this.dataProvider.GetMeter().GetCacheValue(identifier).ActualValue;
            }

            return newRow;
        }

        /// <summary>
        /// Fetches a continous list of diagnostic data.
        /// </summary>
        /// <remarks>This function should be called after InitiateDiagnosisTable</remarks>
        private void StartDiagnose()
        {
            if (this.diagnosticBkGndWorker != null && !this.diagnosticBkGndWorker.IsBusy)
            {
                this.diagnosticBkGndWorker.RunWorkerAsync();
            }
        }

        private void StopDiagnose()
        {
            if (this.diagnosticBkGndWorker != null)
            {
                // CancelAsync only sets CancellationPending. The worker ends on its next loop
                // check.
                this.diagnosticBkGndWorker.CancelAsync();
            }
        }

        private void ToggleChartViewExecuted(object obj)
        {
            if (this.GridVisibility == Visibility.Visible)
            {
                this.GridVisibility = Visibility.Collapsed;
                this.ChartVisibility = Visibility.Visible;
                this.ButtonToggleChartContent = CalibrationText.ButtonToggleViewGrid;
            }
            else
            {
                this.GridVisibility = Visibility.Visible;
                this.ChartVisibility = Visibility.Collapsed;
                this.ButtonToggleChartContent = CalibrationText.ButtonToggleViewChart;
            }
        }

        /// <summary>
        /// Requests the meter to enter or exit the calibration mode. For safty script the calibration mode on and off should be executed every time the user open or exit the
        /// calibration view or the view´s tab.
        /// </summary>
        /// <param name="on">true indicates calibration mode start; false indicates calibration mode exit</param>
        /// <returns>successful result flag of phase change</returns>
        private bool TryChangeCalibrationMode(bool on)
        {
            this.IsAdjusted = false;
            this.IsBusy = true;

            // is there any change?
            bool prevCalibrationModeOn = this.IsMeterCalibrationModeOn();
            // A mode request is only sent when the wanted state differs from the current one. If
            // no change is needed, the call counts as a success.
            bool anyChange = on ^ prevCalibrationModeOn;

            bool ret = !anyChange || this.meter.SetCalibrationMode(on);

            if (ret)
            {
                // The status, and with it the mode toggle command, changes only if the meter
                // accepted the request or no request was needed.
                this.CalibrationStatus = on ? CalibrationStatus.Calibration : CalibrationStatus.Verification;
            }

            // Diagnostic recording is started whatever the outcome, including when calibration
            // mode is switched off. The worker's IsBusy check prevents a second start.
            this.StartFlowCalibration();

            this.IsBusy = false;

            // raised last, so that the view's answer (retry, undo, start or stop the flow calibration) decides
            if (anyChange)
            {
                this.OnCalibrationModeChangeTrial(new ModeChangeTrialEventArgs { IsChangeSucceeded = ret, ToModeOn = on });
            }

            return ret;
        }

        /// <summary>
        /// Requests the meter to enter or exit the configuration mode. If the meter is already in the requested mode it returns successfully
        /// without requesting the meter.
        /// </summary>
        /// <param name="on">True indicates configuration mode, otherwise device mode</param>
        /// <returns>True indicates success</returns>
        private bool TrySetMaintenanceMode(bool on)
        {
            bool success = false;

            var prevCfgMode = this.meter.Mode == MeterMode.Configuration || this.meter.Mode == MeterMode.Calibration;
            // As with calibration mode, the meter is only asked when the state differs. The event
            // is raised only for an actual request, so the view can report a failed transition.
            var anyChange = on ^ prevCfgMode;

            if (anyChange)
            {
                success = this.meter.SetConfigMode(on);

                // raise event where the view may bring up a messagebox to inform the user in case of unsuccessful mode enter transition
                this.OnConfigModeChangeTrial(new ModeChangeTrialEventArgs { IsChangeSucceeded = success, ToModeOn = on });
            }

            if (anyChange)
            {
                return success;
            }

            // no change: this is success as well
            return true;
        }

        private void UpdateCalibrationPointSerie(AdjustmentMethod adjustmethod)
        {
            bool b_IsUnitSystemMetric = this.meter.IsUnitSystemMetric;

            this.intermediateCalibrationPointSeries.Clear();
            this.chartCalibrationSeriesAsLeft.Clear();
            this.chartCalibrationSeriesAsFound.Clear();
            // The as-found series always starts at the origin, followed by the filled table rows.
            this.chartCalibrationSeriesAsFound.Add(new System.Windows.Point(0, 0));

            foreach (DataRow row in this.CalibrationPointsTable.FilledRows)
            {
                var newPoint = new System.Windows.Point(Convert.ToDouble(row[this.CalibrationPointsTable.ColumnNameQact]), Convert.ToDouble(row[this.CalibrationPointsTable.ColumnNameDeviation]));
                this.chartCalibrationSeriesAsFound.Add(newPoint);
            }

            this.intermediateCalibrationPointSeries.Add(this.chartCalibrationSeriesAsFound);

            // The as-left curve is only drawn for a valid table. Otherwise only the as-found
            // points are shown.
            if (this.AreCalibrationPointsValid)
            {
                // Here c0 is CC+2 and c4 is CC-2, the reverse of the naming in CalcQintNewton. The
                // formula below is written to match this order.
                double c0 = Convert.ToDouble(this.UserCcPlus2.Value);
                double c1 = Convert.ToDouble(this.UserCcPlus1.Value);
                double c2 = Convert.ToDouble(this.UserCc0.Value);
                double c3 = Convert.ToDouble(this.UserCcMinus1.Value);
                double c4 = Convert.ToDouble(this.UserCcMinus2.Value);

                double qMin = Convert.ToDouble(this.Qmin.Value);
                double qMax = Convert.ToDouble(this.Qmax.Value);

                // calc virt point for using in forward extrapolation
                for (double qVirt = qMin; qVirt < qMax; qVirt += (Math.Abs(qMax - qMin) / 200))
                {
                    double curResult;
                    double u_virt = qVirt;

                    // the user can select metric or inch units. in case of inch we need to remain the correction coefficients with m³/h
                    // remembering: qInt calibrated in m³/h without CC, but CC´s are uncalibrated
                    if (!b_IsUnitSystemMetric)
                    {
                        // convert only if needed and we remain with m³/h
                        this.unitConverter.ConvertValueByUnit(u_virt, "ft³/h", out object convertedValue, "m³/h", false);
                        if (convertedValue != null)
                        {
                            u_virt = Convert.ToSingle(convertedValue);
                        }
                    }

                    // skip the point to avoid a division by zero
                    if (Math.Abs(u_virt) < float.Epsilon)
                    {
                        continue;
                    }

                    if (adjustmethod == AdjustmentMethod.PolynomialConstant)
                    {
                        // For the constant method the curve is flat at (1/CC0 − 1)·100. Example:
                        // CC0 = 0.9877 gives about 1.25 %.
                        curResult = (1/c2 - 1) * 100;                    
                    }
                    else
                    {
                        curResult = (c0 * u_virt * u_virt) + (c1 * u_virt) + c2 + (c3 / u_virt) + (c4 / (u_virt * u_virt));
                    }

                    // Plotted values are clamped to ±10 % so that the terms in 1/q and 1/q² near
                    // zero flow do not stretch the chart axis.
                    if (curResult > 10)
                    {
                        curResult = 10;
                    }

                    if (curResult < -10)
                    {
                        curResult = -10;
                    }

                    Point curr3Value = new Point(qVirt, curResult);
                    this.chartCalibrationSeriesAsLeft.Add(curr3Value);
                }

                this.intermediateCalibrationPointSeries.Add(this.chartCalibrationSeriesAsLeft);
            }

            this.CalibrationPointSeries = this.intermediateCalibrationPointSeries;
        }

        private void UpdateDataGridIndexSelection()
        {
            switch (this.CalibrationStatus)
            {
                // Entering calibration selects the first calibration row. Verification selects the
                // first verification row and clears the calibration selection.
                case CalibrationStatus.Calibration:
                    this.DataGridCalibrationPointsSelectedIndex = 0;
                    this.DataGridVerificationSelectedIndex = -1;
                    break;
                case CalibrationStatus.Verification:
                    this.DataGridCalibrationPointsSelectedIndex = -1;
                    this.DataGridVerificationSelectedIndex = 0;
                    break;
            }
        }

        private void VerificationAddRowExecuted(object obj)
        {
            this.AddVerificationTableRow();
        }

        /// <summary>
        /// Verification points table row changed event - recalculates the verification points
        /// </summary>
        private void VerificationPointsTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            this.CalculateVerificationPoints();
        }

        private void VerificationRemoveAllRowsExecuted(object obj)
        {
            this.VerificationPointsTable.Rows.Clear();
        }

        private void VerificationRemoveRowExecuted(object obj)
        {
            int tmpDataGridIndex = this.DataGridVerificationSelectedIndex;
            this.VerificationPointsTable.DeletePointRow(tmpDataGridIndex);

            if (tmpDataGridIndex >= this.VerificationPointsTable.Rows.Count)
            {
                this.DataGridVerificationSelectedIndex = tmpDataGridIndex - 1;
            }
            else
            {
                this.DataGridVerificationSelectedIndex = tmpDataGridIndex;
            }
        }

        /// <summary>
        /// Writes the coefficients and receives the new device values updating the caches.
        /// </summary>
        /// <remarks>Updates LastTransitionResult</remarks>
        private void WriteCoefficients()
        {
            this.LastTransitionResult = false;

            foreach (ValueInfo valueInfo in this.writeValues)
            {
                // Each ValueInfo is saved before the write, so the keys sent by WriteValues carry
                // the new values.
                valueInfo.Save();
            }

            // valueInfoList is not empty, there are at least the 5 coefficients available
            this.LastTransitionResult = this.meter.WriteValues(this.writeValues.Where(x => x.IsValueInfoAvailable).Select(x => x.Key).ToList());

            // Reading back refreshes the DeviceCC* values. The next CalcQintNewton call then works
            // against what the meter actually accepted.
            this.ReadCorrectionCoefficientsFromDevice();
        }

        private void diagnosticBkGndWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
    }
}
