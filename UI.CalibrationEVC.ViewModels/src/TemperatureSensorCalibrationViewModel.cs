#region Imports

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

using NORVATEC.WPFUserControlLibrary.Charts;

#endregion

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    ///     ViewModel for calibration of temperature sensor.
    /// </summary>
    public class TemperatureSensorCalibrationViewModel : ViewModelContainerBase
    {
        private const string SeriesCorrectionCurve = "SeriesCorrectionCurve";
        private const string SeriesNameAsFound = "AsFound";

        private readonly DataProvider dataProvider;
        private readonly object measurementLock = new object();
        private readonly IEnumerable<string> readContinuousKeys;
        private readonly IEnumerable<string> readOnceKeys;

        private ObservableCollection<PointSerie> calibrationPointSeries;

        private ObservableCollection<CalibrationPoint> calibrationPoints;
        private int calibrationPointsSelectedIndex;
        private ObservableCollection<Point> correctionCurvePoints;
        private Measurement currentMeasurement;
        private CalibrationPoint recordingCalibrationPoint;
        private int axisXMaximum;
        private int axisXMinimum;
        private int axisXSteps;
        private IMeter meter;
        private PointSerie pointSeriesCorrectionCurve;
        private PointSerie pointSeriesDeviationAsFound;
        private Timer recordTimer;
        private ObservableCollection<PointSerie> temperatureWarnings = new ObservableCollection<PointSerie>();
        private ValueInfo temperatureAdjustFactor;
        private object temperatureAdjustFactorInDevice;
        private ValueInfo temperatureAdjustOffset;
        private object temperatureAdjustOffsetInDevice;
        private ValueInfo temperatureLimitHigh;
        private PointSerie temperatureTrendWrnLimitHi;
        private PointSerie temperatureTrendWrnLimitLow;
        private ValueInfo temperatureLimitLow;
        private ValueInfo temperatureSensorSerialNumber;
        private ValueInfo temperatureSensorType;

        private ObservableCollection<PointSerie> intermediateCalibrationPointSeries =
            new ObservableCollection<PointSerie>();

        public TemperatureSensorCalibrationViewModel()
        {
            #region Precondition

            // In the designer no device is reached, so every field stays unset.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            #endregion

            readOnceKeys = new List<string>
                               {
                                   RegKey.REG_TEMPERATURE_TRIM_SPAN, RegKey.REG_TEMPERATURE_TRIM_OFFSET,
                                   RegKey.REG_TEMPERATURE_SENSORTYPE, RegKey.REG_TEMPERATURE_SERIAL,
                                   RegKey.REG_TEMPERATURE_MEASRANGE_LO, RegKey.REG_TEMPERATURE_MEASRANGE_HI
                               };
            // Only the current temperature is read continuously. The trims, sensor data and range
            // limits are read once.
            readContinuousKeys = new List<string>
                                     {
                                         RegKey.REG_TEMPERATURE_AKT
                                     };
            dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);
            meter = dataProvider.GetMeter();

            // The limits and trims must be loaded before points can be added, because every
            // collection change validates against them.
            FillDataObjects();

            CalibrationPoints = new ObservableCollection<CalibrationPoint>();
            CalibrationPoints.CollectionChanged += CalibrationPointsOnCollectionChanged;

            // The series must exist before the first point is added, since both the update and the
            // clear paths use them.
            CreateCalibrationPointSeries();

            Adjust = new RelayCommand(AdjustExecuted, AdjustCanExecute);
            SetFactoryDefault = new RelayCommand(SetFactoryDefaultExecuted, SetFactoryDefaultCanExecute);
            ClearRows = new RelayCommand(RemoveAllRowsExecuted, RemoveAllRowsCanExecute);
            RemoveSelectedRow = new RelayCommand(RemoveSelectedRowExecuted, RemoveSelectedRowCanExecute);
        }

        #region events

        /// <summary>
        ///     Occurs when a measurement has updated.
        /// </summary>
        public event EventHandler MeasurementUpdated;

        #endregion

        #region properties

        /// <summary>
        ///     Gets or sets the adjust command.
        /// </summary>
        /// <value>
        ///     The adjust command.
        /// </value>
        public ICommand Adjust { get; set; }

        /// <summary>
        ///     Gets or sets the temperature warnings.
        /// </summary>
        /// <value>
        ///     The temperature warnings.
        /// </value>
        public ObservableCollection<PointSerie> TemperatureWarnings
        {
            get { return temperatureWarnings; }
            set
            {
                temperatureWarnings = value;
                OnPropertyChanged("TemperatureWarnings");
            }
        }

        /// <summary>
        ///     Gets or sets the axis X maximum.
        /// </summary>
        /// <value>
        ///     The axis X maximum.
        /// </value>
        public int AxisXMaximum
        {
            get { return axisXMaximum; }
            set
            {
                if (value == axisXMaximum) return;
                axisXMaximum = value;
                OnPropertyChanged("AxisXMaximum");
            }
        }

        /// <summary>
        ///     Gets or sets the axis X minimum.
        /// </summary>
        /// <value>
        ///     The axis X minimum.
        /// </value>
        public int AxisXMinimum
        {
            get { return axisXMinimum; }
            set
            {
                if (value == axisXMinimum) return;
                axisXMinimum = value;
                OnPropertyChanged("AxisXMinimum");
            }
        }

        /// <summary>
        ///     Gets or sets the axis X steps.
        /// </summary>
        /// <value>
        ///     The axis X steps.
        /// </value>
        public int AxisXSteps
        {
            get { return axisXSteps; }
            set
            {
                if (value == axisXSteps) return;
                axisXSteps = value;
                OnPropertyChanged("AxisXSteps");
            }
        }

        /// <summary>
        ///     Gets or sets the calibration point series.
        /// </summary>
        /// <value>
        ///     The calibration point series.
        /// </value>
        public ObservableCollection<PointSerie> CalibrationPointSeries
        {
            get { return calibrationPointSeries; }

            set
            {
                if (Equals(value, calibrationPointSeries)) return;
                calibrationPointSeries = value;
                OnPropertyChanged("CalibrationPointSeries");
            }
        }

        /// <summary>
        ///     Gets or sets the calibration points.
        /// </summary>
        /// <value>
        ///     The calibration points.
        /// </value>
        public ObservableCollection<CalibrationPoint> CalibrationPoints
        {
            get { return calibrationPoints; }
            set
            {
                if (Equals(value, calibrationPoints)) return;
                calibrationPoints = value;
                OnPropertyChanged("CalibrationPoints");
            }
        }

        /// <summary>
        ///     Gets or sets the calibration points selected index.
        /// </summary>
        /// <value>
        ///     The calibration points selected index.
        /// </value>
        public int CalibrationPointsSelectedIndex
        {
            get { return calibrationPointsSelectedIndex; }
            set
            {
                if (value == calibrationPointsSelectedIndex) return;
                calibrationPointsSelectedIndex = value;
                OnPropertyChanged("CalibrationPointsSelectedIndex");
            }
        }

        /// <summary>
        ///     Gets or sets the clear rows.
        /// </summary>
        /// <value>
        ///     The clear rows.
        /// </value>
        public ICommand ClearRows { get; set; }

        /// <summary>
        ///     Gets a value indicating whether [contains unwritten changes].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [contains unwritten changes]; otherwise, <c>false</c>.
        /// </value>
        public override bool ContainsUnwrittenChanges
        {
            // Always false. The trims are written by the Adjust and factory-default commands, and
            // CommitChanges does nothing.
            get { return false; }
        }

        /// <summary>
        ///     Gets a value indicating whether [contains writable values].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [contains writable values]; otherwise, <c>false</c>.
        /// </value>
        public override bool ContainsWritableValues
        {
            get { return false; }
        }

        /// <summary>
        ///     Gets or sets the correction curve points.
        /// </summary>
        /// <value>
        ///     The correction curve points.
        /// </value>
        public ObservableCollection<Point> CorrectionCurvePoints
        {
            get { return correctionCurvePoints; }
            set
            {
                if (Equals(value, correctionCurvePoints)) return;
                correctionCurvePoints = value;
                OnPropertyChanged("CorrectionCurvePoints");
            }
        }

        /// <summary>
        ///     Gets or sets the correction polynomial.
        /// </summary>
        /// <value>
        ///     The correction polynomial.
        /// </value>
        public LinearPolynomial CorrectionPolynomial { get; set; }

        /// <summary>
        ///     Gets or sets the current measurement.
        /// </summary>
        /// <value>
        ///     The current measurement.
        /// </value>
        public Measurement CurrentMeasurement
        {
            // The getter creates a measurement on first access without raising PropertyChanged, so
            // it never returns null.
            get { return currentMeasurement ?? (currentMeasurement = new Measurement()); }
            set
            {
                if (Equals(value, currentMeasurement)) return;
                currentMeasurement = value;
                OnPropertyChanged("CurrentMeasurement");
            }
        }

        /// <summary>
        ///     Gets or sets the point series correction curve.
        /// </summary>
        /// <value>
        ///     The point series correction curve.
        /// </value>
        public PointSerie PointSeriesCorrectionCurve
        {
            get { return pointSeriesCorrectionCurve; }
            set
            {
                if (Equals(value, pointSeriesCorrectionCurve)) return;
                pointSeriesCorrectionCurve = value;
                OnPropertyChanged("PointSeriesCorrectionCurve");
            }
        }

        /// <summary>
        ///     Gets or sets the point series deviation as found.
        /// </summary>
        /// <value>
        ///     The point series deviation as found.
        /// </value>
        public PointSerie PointSeriesDeviationAsFound
        {
            get { return pointSeriesDeviationAsFound; }
            set
            {
                if (Equals(value, pointSeriesDeviationAsFound)) return;
                pointSeriesDeviationAsFound = value;
                OnPropertyChanged("PointSeriesDeviationAsFound");
            }
        }

        /// <summary>
        ///     Gets or sets the record timer.
        /// </summary>
        /// <value>
        ///     The record timer.
        /// </value>
        public Timer RecordTimer
        {
            get { return recordTimer; }
            set
            {
                if (Equals(value, recordTimer)) return;
                recordTimer = value;
                OnPropertyChanged("RecordTimer");
            }
        }

        /// <summary>
        ///     Gets or sets the remove selected row.
        /// </summary>
        /// <value>
        ///     The remove selected row.
        /// </value>
        public ICommand RemoveSelectedRow { get; set; }

        /// <summary>
        ///     Gets or sets the set factory default.
        /// </summary>
        /// <value>
        ///     The set factory default.
        /// </value>
        public ICommand SetFactoryDefault { get; set; }

        /// <summary>
        ///     Gets or sets the temperature.
        /// </summary>
        /// <value>
        ///     The temperature.
        /// </value>
        public ValueInfo Temperature { get; set; }

        /// <summary>
        ///     Gets or sets the temperature adjust factor.
        /// </summary>
        /// <value>
        ///     The temperature adjust factor.
        /// </value>
        public ValueInfo TemperatureAdjustFactor
        {
            get { return temperatureAdjustFactor; }
            set
            {
                if (Equals(value, temperatureAdjustFactor)) return;


                temperatureAdjustFactor = value;
                OnPropertyChanged("TemperatureAdjustFactor");
            }
        }

        /// <summary>
        ///     Gets or sets the temperature adjust factor in device.
        /// </summary>
        /// <value>
        ///     The temperature adjust factor in device.
        /// </value>
        public object TemperatureAdjustFactorInDevice
        {
            get { return temperatureAdjustFactorInDevice; }
            set
            {
                if (Equals(value, temperatureAdjustFactorInDevice)) return;
                temperatureAdjustFactorInDevice = value;
                OnPropertyChanged("TemperatureAdjustFactorInDevice");
            }
        }

        /// <summary>
        ///     Gets or sets the temperature adjust offset.
        /// </summary>
        /// <value>
        ///     The temperature adjust offset.
        /// </value>
        public ValueInfo TemperatureAdjustOffset
        {
            get { return temperatureAdjustOffset; }
            set
            {
                if (Equals(value, temperatureAdjustOffset)) return;
                temperatureAdjustOffset = value;
                OnPropertyChanged("TemperatureAdjustOffset");
            }
        }

        /// <summary>
        ///     Gets or sets the temperature adjust offset in device.
        /// </summary>
        /// <value>
        ///     The temperature adjust offset in device.
        /// </value>
        public object TemperatureAdjustOffsetInDevice
        {
            get { return temperatureAdjustOffsetInDevice; }
            set
            {
                if (Equals(value, temperatureAdjustOffsetInDevice)) return;
                temperatureAdjustOffsetInDevice = value;
                OnPropertyChanged("TemperatureAdjustOffsetInDevice");
            }
        }

        /// <summary>
        ///     Gets or sets the temperature limit high.
        /// </summary>
        /// <value>
        ///     The temperature limit high.
        /// </value>
        public ValueInfo TemperatureLimitHigh
        {
            get { return temperatureLimitHigh; }
            set
            {
                if (Equals(value, temperatureLimitHigh)) return;
                temperatureLimitHigh = value;
                OnPropertyChanged("TemperatureLimitHigh");
            }
        }

        /// <summary>
        ///     Gets or sets the temperature limit low.
        /// </summary>
        /// <value>
        ///     The temperature limit low.
        /// </value>
        public ValueInfo TemperatureLimitLow
        {
            get { return temperatureLimitLow; }
            set
            {
                if (Equals(value, temperatureLimitLow)) return;
                temperatureLimitLow = value;
                OnPropertyChanged("TemperatureLimitLow");
            }
        }

        /// <summary>
        ///     Gets or sets the temperature sensor serial no.
        /// </summary>
        /// <value>
        ///     The temperature sensor serial no.
        /// </value>
        public ValueInfo TemperatureSensorSerialNumber
        {
            get { return temperatureSensorSerialNumber; }
            set
            {
                if (Equals(value, temperatureSensorSerialNumber)) return;
                temperatureSensorSerialNumber = value;
                OnPropertyChanged("TemperatureSensorSerialNumber");
            }
        }

        /// <summary>
        ///     Gets or sets the type of the temperature sensor.
        /// </summary>
        /// <value>
        ///     The type of the temperature sensor.
        /// </value>
        public ValueInfo TemperatureSensorType
        {
            get { return temperatureSensorType; }
            set
            {
                if (Equals(value, temperatureSensorType)) return;
                temperatureSensorType = value;
                OnPropertyChanged("TemperatureSensorType");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Commits the changes.
        /// </summary>
        public override void CommitChanges()
        {
        }

        /// <summary>
        ///     Records the single value.
        /// </summary>
        public void RecordSingleValue()
        {
            var measurement = new Measurement();
            // Convert.ToSingle turns a null value into 0, so a missing reading is recorded as 0.
            measurement.AttachRecord(Convert.ToSingle(Temperature.Value));
            measurement.Interval = CalibrationText.LabelPoint;
            // Point numbers are 1-based and taken from the count before the point is added.
            int newPointNumber = CalibrationPoints.Count + 1;

            var calibrationPoint = new CalibrationPoint
            {
                PointNumber = newPointNumber,
                Measurement = measurement
            };

            // The handler is attached before the Add, because the Add itself triggers a
            // recalculation.
            calibrationPoint.PropertyChanged += CalibrationPointOnPropertyChanged;

            CalibrationPoints.Add(calibrationPoint);
        }

        /// <summary>
        ///     Records the start.
        /// </summary>
        public void RecordStart()
        {
            // Create Calibration Point
            var calibrationPoint = new CalibrationPoint();
            recordingCalibrationPoint = calibrationPoint;
            calibrationPoint.Measurement = CurrentMeasurement;

            CurrentMeasurement.Begin = DateTime.Now;

            calibrationPoint.PropertyChanged += CalibrationPointOnPropertyChanged;

            CalibrationPoints.Add(calibrationPoint);

            CurrentMeasurement.Begin = DateTime.Now;

            var callback = new TimerCallback(AttachNewRecordToCurrentMeasurement);
            // System.Threading.Timer callbacks run on a thread-pool thread, first at once and then
            // every 200 ms. Records are attached and MeasurementUpdated is raised on that thread,
            // not the UI thread.
            RecordTimer = new Timer(callback, CurrentMeasurement, 0, 200);
        }

        /// <summary>
        ///     Records the stop.
        /// </summary>
        public void RecordStop()
        {
            // stop record timer
            if (RecordTimer != null)
            {
                // Change(-1, -1) stops further callbacks before disposal. A callback that is
                // already running may still attach one more record.
                RecordTimer.Change(-1, -1);
                RecordTimer.Dispose();
            }

            // Uses the point added by RecordStart, wherever it now sits in the collection.
            CalibrationPoint calibrationPoint = recordingCalibrationPoint;

            // The clone gives the point a snapshot that no later timer tick can extend. Clearing
            // CurrentMeasurement makes the getter create a fresh one for the next recording.
            IMeasurement newMeasurement;
            lock (measurementLock)
            {
                newMeasurement = (IMeasurement)CurrentMeasurement.Clone();

                CurrentMeasurement = null;
            }

            // When the point was removed during the run, only the run itself is ended.
            if (!CalibrationPoints.Contains(calibrationPoint))
                return;

            calibrationPoint.Measurement = newMeasurement;
            // The 1-based position of the point in the collection.
            calibrationPoint.PointNumber = CalibrationPoints.IndexOf(calibrationPoint) + 1;
        }

        /// <summary>
        ///     Removes all rows can execute.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public bool RemoveAllRowsCanExecute(object obj)
        {
            return CalibrationPoints.Count != 0;
        }

        /// <summary>
        ///     Removes all rows executed.
        /// </summary>
        /// <param name="o">The o.</param>
        public void RemoveAllRowsExecuted(object o)
        {
            CalibrationPoints.Clear();
        }

        /// <summary>
        ///     Removes the selected row can execute.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns></returns>
        public bool RemoveSelectedRowCanExecute(object o)
        {
            bool isIndexGreaterOrEqualZero = CalibrationPointsSelectedIndex >= 0;
            // The command is enabled only while the index lies between 0 and Count - 1. An index
            // of -1, meaning no selection, disables it.
            bool isLastIndex = CalibrationPointsSelectedIndex + 1 <= CalibrationPoints.Count;
            return isIndexGreaterOrEqualZero && isLastIndex;
        }

        /// <summary>
        ///     Removes the selected row executed.
        /// </summary>
        /// <param name="o">The o.</param>
        public void RemoveSelectedRowExecuted(object o)
        {
            int removeRow = CalibrationPointsSelectedIndex;
            CalibrationPoints.RemoveAt(removeRow);
            // The selection stays at the same index while a row still exists there. When the last
            // row is removed, the index is not changed here.
            if (CalibrationPoints.Count != 0 && removeRow + 1 <= CalibrationPoints.Count)
                CalibrationPointsSelectedIndex = removeRow;
        }

        /// <summary>
        ///     Start Data Binding for given user user story.
        /// </summary>
        /// <param name="userStoryName">Name of the user story.</param>
        public override void StartDataBinding(string userStoryName)
        {
            // The base binding is started before the data provider's.
            base.StartDataBinding(userStoryName);

            dataProvider.StartDataBinding(userStoryName);
        }

        /// <summary>
        ///     Writes the adjust values.
        /// </summary>
        public void WriteAdjustValues()
        {
            var trims = new List<ValueInfo>
                            {
                                TemperatureAdjustFactor, TemperatureAdjustOffset
                            };

            foreach (ValueInfo trim in trims)
                trim.Save();

            // Each ValueInfo is saved first, and only then are the keys sent to the meter in one
            // call.
            meter.WriteValues(trims.Select(x => x.Key).ToList());
        }

        /// <summary>
        ///     Raises the <see cref="E:MeasurementUpdated" /> event.
        /// </summary>
        protected virtual void OnMeasurementUpdated()
        {
            // The handler is copied to a local variable so that an unsubscribe from another thread
            // between the check and the call cannot cause a null call.
            EventHandler handler = MeasurementUpdated;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private bool AdjustCanExecute(object o)
        {
            bool isValidCalibrationPointList = ValidateCalibrationPoints();
            // Adjust is enabled only when the same checks as the recalculation pass and both
            // computed trims are valid. The trims are checked here against their register limits;
            // no input binding asks them, so IsValidValue alone would stay false.
            bool isValidTrimValues = string.IsNullOrEmpty(TemperatureAdjustFactor["Value"]) && string.IsNullOrEmpty(TemperatureAdjustOffset["Value"]);

            return isValidCalibrationPointList && isValidTrimValues;
        }

        private void AdjustExecuted(object o)
        {
            WriteAdjustValues();

            // The trims are read back after writing, so the baseline for the next calculation is
            // what the device actually holds. The float cast throws if the device returns a
            // different boxed type.
            TemperatureAdjustFactorInDevice =
                (float)meter.GetActualValueFromDevice(RegKey.REG_TEMPERATURE_TRIM_SPAN);
            TemperatureAdjustOffsetInDevice =
                (float)meter.GetActualValueFromDevice(RegKey.REG_TEMPERATURE_TRIM_OFFSET);
        }

        private void AttachNewRecordToCurrentMeasurement(object state)
        {
            float sensorValue = GetActualTemperatureFromDevice();

            lock (measurementLock)
            {
                if (!ReferenceEquals(state, currentMeasurement)) return;

                CurrentMeasurement.AttachRecord(sensorValue);
            }

            OnMeasurementUpdated();
        }

        private void CalculateCorrectionPolynomial()
        {
            // We can only calculate with float, because our flow computer can present the values with float.
            // When double is used the results is very different from floating point unit (FPU) of the device.
            LinearPolynomial deviationPolynomial = CalibrationCalculator.GetLinearPolynomial(CalibrationPoints);
            // The offset and factor read from the device are the baseline, not
            // TemperatureAdjustOffset and TemperatureAdjustFactor. Those two are overwritten below
            // with each result, so using them would feed every recalculation its own previous
            // output.
            float currentOffset = Convert.ToSingle(TemperatureAdjustOffsetInDevice);
            float currenFactor = Convert.ToSingle(temperatureAdjustFactorInDevice);
            var currentPolynomial = new LinearPolynomial(currentOffset, currenFactor);

            deviationPolynomial.Recalibrate(currentPolynomial);

            CorrectionPolynomial = deviationPolynomial;

            // Assigning Value inside the ValueInfo bypasses this class's setter, so the change is
            // announced explicitly to refresh the bindings.
            TemperatureAdjustOffset.Value = deviationPolynomial.Offset;
            OnPropertyChanged("TemperatureAdjustOffset");
            TemperatureAdjustFactor.Value = deviationPolynomial.Factor;
            OnPropertyChanged("TemperatureAdjustFactor");
        }

        private void CalculateDeviationCurvePoints(LinearPolynomial polynomial)
        {
            CorrectionCurvePoints = new ObservableCollection<Point>();
            // The curve has one point per whole unit from AxisXMinimum up to, but not including,
            // AxisXMaximum. With an axis from -28 to 68 that gives 96 points.
            for (int x = AxisXMinimum; x < AxisXMaximum; x++)
            {
                // The chart's x values are taken to be in the unit of the high range limit, and
                // are converted to Kelvin before the polynomial is applied.
                string inputUnit = TemperatureLimitHigh.Unit;
                var temperatureSensorValueInKelvin =
                    CalibrationCalculator.ConvertTemperatureValueToKelvin(x, inputUnit);
                // The result is narrowed to float so the curve follows the device's
                // single-precision arithmetic, as in CalculateCorrectionPolynomial.
                float floatValue = Convert.ToSingle(polynomial.F(temperatureSensorValueInKelvin));
                double deviationInPercent = CalibrationCalculator.DeviationInPercent(
                    temperatureSensorValueInKelvin, floatValue);
                var toAdd = new Point(x, deviationInPercent);
                CorrectionCurvePoints.Add(toAdd);
            }
        }

        private void CalculateDeviationsAsFound()
        {
            foreach (CalibrationPoint calibrationPoint in CalibrationPoints)
            {
                // calculate deviation holding gas temperature in kelvin and converted according chart unit.
                float pulsesPerSecond = calibrationPoint.Measurement.Result;
                var referenceHoldingTimePulses = Convert.ToSingle(calibrationPoint.ReferenceValue);
                string format = TemperatureLimitHigh.Unit;
                // The measured result and the reference are both converted from the range unit to
                // Kelvin. Percentages are then taken on an absolute scale rather than on one that
                // crosses zero.
                float pulsesPerSecondAsKelvin =
                    CalibrationCalculator.ConvertTemperatureValueToKelvin(
                        pulsesPerSecond, format);
                float referenceHoldingTimeInKelvin =
                    CalibrationCalculator.ConvertTemperatureValueToKelvin(
                        referenceHoldingTimePulses, format);
                float deviation = CalibrationCalculator.DeviationInPercent(
                    pulsesPerSecondAsKelvin, referenceHoldingTimeInKelvin);
                calibrationPoint.Deviation = deviation;
            }
        }

        private void CalibrationPointOnPropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            // Only edits to the reference value or the measurement start a recalculation. Other
            // property changes are filtered out, including the Deviation written during the
            // recalculation, so the update cannot restart itself.
            if (e.PropertyName == "ReferenceValue" || e.PropertyName == "Measurement")
                UpdateCalibrationResults();
        }

        private void CalibrationPointsOnCollectionChanged(object sender,
                                                          NotifyCollectionChangedEventArgs e)
        {
            UpdateCalibrationResults();
        }

        private void ClearCalibrationResults()
        {
            TemperatureAdjustFactor.Value = null;
            OnPropertyChanged("TemperatureAdjustFactor");
            TemperatureAdjustOffset.Value = null;
            OnPropertyChanged("TemperatureAdjustOffset");
            // The shared series collection is emptied, so the chart shows nothing until a valid
            // set of points is rebuilt.
            CalibrationPointSeries.Clear();
        }

        private void CreateCalibrationPointSeries()
        {
            // Both series are built once and put into the collection that CalibrationPointSeries
            // exposes. Later updates reuse these same instances.
            Color color = Color.FromRgb(43, 84, 119);
            pointSeriesDeviationAsFound = new PointSerie(SeriesNameAsFound, 1,
                                                               color, 4, color);
            intermediateCalibrationPointSeries.Add(PointSeriesDeviationAsFound);

            Color colorCorrection = Colors.Green;
            PointSeriesCorrectionCurve = new PointSerie(SeriesCorrectionCurve, 1,
                                                              colorCorrection, 1,
                                                              colorCorrection);
            intermediateCalibrationPointSeries.Add(PointSeriesCorrectionCurve);

            CalibrationPointSeries = intermediateCalibrationPointSeries;
        }

        private void FillDataObjects()
        {
            // Get trims from device.
            TemperatureAdjustFactor = dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_TRIM_SPAN);
            TemperatureAdjustOffset = dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_TRIM_OFFSET);

            // Get nameplate values from device.
            TemperatureSensorType = dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_SENSORTYPE);
            TemperatureSensorSerialNumber = dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_SERIAL);
            TemperatureLimitLow = dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_MEASRANGE_LO);
            TemperatureLimitHigh = dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_MEASRANGE_HI);

            // Get current values
            Temperature = dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_AKT);

            // Copy trim values to separate value in order to not destroy the results during spanning.
            TemperatureAdjustFactorInDevice = TemperatureAdjustFactor.Value;
            TemperatureAdjustOffsetInDevice = TemperatureAdjustOffset.Value;

            // Initialize chart data that depend on nameplate values. 
            var minimumTemperatureLimit = (float)TemperatureLimitLow.Value;
            var maximumTemperatureLimit = (float)TemperatureLimitHigh.Value;
            AxisXSteps = 10;
            // A tenth of the measuring range is added as a margin on each side of the chart. For
            // limits of -20 and 60 the margin is 8, so the axis runs from -28 to 68.
            float maximumAxisX = (maximumTemperatureLimit - minimumTemperatureLimit) * 0.1f;

            // If the high limit is not above the low limit, the axis limits and the warning lines
            // are left unset.
            if(maximumAxisX > 0)
            {
                // Convert.ToInt16 rounds to the nearest even integer and throws OverflowException
                // outside the short range. For limits of 0 and 25 the margin is 2.5, giving -2 and
                // 28.
                AxisXMinimum = Convert.ToInt16(minimumTemperatureLimit - maximumAxisX);
                AxisXMaximum = Convert.ToInt16(maximumTemperatureLimit + maximumAxisX);

                TemperatureWarnings = new ObservableCollection<PointSerie>();

                // Each warning series holds a single point at y = 0 on its limit, which marks that
                // limit on the chart.
                temperatureTrendWrnLimitLow = new PointSerie(CalibrationText.ChartTmin, 1, Colors.DarkOrange);
                temperatureTrendWrnLimitLow.Clear();
                temperatureTrendWrnLimitLow.Add(new Point(minimumTemperatureLimit, 0));
                TemperatureWarnings.Add(temperatureTrendWrnLimitLow);

                temperatureTrendWrnLimitHi = new PointSerie(CalibrationText.ChartTmax, 1, Colors.DarkOrange);
                temperatureTrendWrnLimitHi.Clear();
                temperatureTrendWrnLimitHi.Add(new Point(maximumTemperatureLimit, 0));
                TemperatureWarnings.Add(temperatureTrendWrnLimitHi);
            }
        }

        private float GetActualTemperatureFromDevice()
        {
            return (float)meter.GetActualValueFromDevice(RegKey.REG_TEMPERATURE_AKT);
        }

        private bool SetFactoryDefaultCanExecute(object o)
        {
            // Factory defaults can only be restored while the meter is unlocked and in calibration
            // mode.
            bool isMeterNotLocked = !meter.IsLocked;
            bool isCorrectMeterMode = meter.Mode == MeterMode.Calibration;
            bool isCorrectUserLogin = true;

            return isCorrectMeterMode && isMeterNotLocked && isCorrectUserLogin;
        }

        private void SetFactoryDefaultExecuted(object o)
        {
            TemperatureAdjustFactor.Value = TemperatureAdjustFactor.Default;
            OnPropertyChanged("TemperatureAdjustFactor");
            TemperatureAdjustOffset.Value = TemperatureAdjustOffset.Default;
            OnPropertyChanged("TemperatureAdjustOffset");

            WriteAdjustValues();

            // These stay boxed as returned by the device, without the float cast used after
            // Adjust.
            TemperatureAdjustFactorInDevice =
                meter.GetActualValueFromDevice(RegKey.REG_TEMPERATURE_TRIM_SPAN);
            TemperatureAdjustOffsetInDevice =
                meter.GetActualValueFromDevice(RegKey.REG_TEMPERATURE_TRIM_OFFSET);

            // Clearing the points raises CollectionChanged, fails validation and runs
            // ClearCalibrationResults, which sets both adjust values to null. The defaults must
            // therefore be written and read back before this line, or null would be saved instead.
            CalibrationPoints.Clear();
            CalibrationPointSeries.Clear();
        }

        private void UpdateCalibrationPointSeries(LinearPolynomial polynomial)
        {
            // The collection, both series and CalibrationPointSeries are one set of objects,
            // reused on every update. They are emptied and refilled here rather than replaced.
            intermediateCalibrationPointSeries.Clear();
            PointSeriesDeviationAsFound.Clear();
            PointSeriesCorrectionCurve.Clear();
            // Points are sorted by measured value so that the as-found series is drawn from left
            // to right.
            foreach (CalibrationPoint calibrationPoint in CalibrationPoints.ToList().OrderBy(calibrationPoint => calibrationPoint.Measurement.Result))
            {
                var point = new Point(Convert.ToDouble(calibrationPoint.Measurement.Result),
                                             Convert.ToDouble(calibrationPoint.Deviation));
                PointSeriesDeviationAsFound.Add(point);
            }
            CalculateDeviationCurvePoints(polynomial);
            foreach (Point curve in CorrectionCurvePoints)
            {
                PointSeriesCorrectionCurve.Add(curve);
            }
            intermediateCalibrationPointSeries.Add(PointSeriesDeviationAsFound);
            intermediateCalibrationPointSeries.Add(PointSeriesCorrectionCurve);

            // This is the same instance the setter already holds, so Equals stops it from raising
            // PropertyChanged. The chart is refreshed by the Clear and Add notifications on the
            // collection itself.
            CalibrationPointSeries = intermediateCalibrationPointSeries;
        }

        private void UpdateCalibrationResults()
        {
            // The order matters. Deviations and CorrectionPolynomial must be current before the
            // chart series are rebuilt from them.
            bool isValid = ValidateCalibrationPoints();

            if (isValid)
            {
                CalculateDeviationsAsFound();
                CalculateCorrectionPolynomial();
                UpdateCalibrationPointSeries(CorrectionPolynomial);
            }
            else
            {
                ClearCalibrationResults();
            }
        }

        private bool ValidateCalibrationPoints()
        {
            // A linear fit needs at least two points.
            bool areEnoughPoints = CalibrationPoints.Count >= 2;
            if (!areEnoughPoints) return false;

            // Each point needs both a reference value and a measurement before anything is
            // calculated.
            bool areValuesSet =
                !CalibrationPoints.Any(
                    calibrationPoint =>
                    !calibrationPoint.ReferenceValue.HasValue ||
                    calibrationPoint.Measurement == null);
            if (!areValuesSet) return false;

            // Reference values must lie within the sensor's measuring range. Both limits are
            // inclusive.
            var low = Convert.ToSingle(TemperatureLimitLow.Value);
            var high = Convert.ToSingle(TemperatureLimitHigh.Value);
            bool isValues = !CalibrationPoints.Any(calibrationPoint =>
                                                   calibrationPoint.ReferenceValue < low ||
                                                   calibrationPoint.ReferenceValue > high);
            if (!isValues) return false;

            bool areReferenceValuesUnique = true;
            // Every pair is compared, so the cost grows with the square of the point count. Any
            // repeated reference value rejects the whole list.
            foreach (CalibrationPoint calibrationPoint in CalibrationPoints)
            {
                areReferenceValuesUnique =
                    !CalibrationPoints.Any(
                        otherCalibrationPoint =>
                        !ReferenceEquals(calibrationPoint, otherCalibrationPoint) &&
                        calibrationPoint.ReferenceValue.Equals(
                            otherCalibrationPoint.ReferenceValue));

                if (!areReferenceValuesUnique) break;
            }

            if (!areReferenceValuesUnique) return false;

            bool isValid = areEnoughPoints && areValuesSet && areReferenceValuesUnique && isValues;
            return isValid;
        }

        #endregion
    }
}
