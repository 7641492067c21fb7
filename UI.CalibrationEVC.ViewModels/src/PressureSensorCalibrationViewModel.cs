/*
 * Drives a pressure-sensor calibration screen: it reads the trim span, trim offset, sensor data
 * and measuring range from the meter through DataProvider, records pressure samples into a list of
 * calibration points, and derives a linear correction from them. Any change to the point list, or
 * to a point's ReferenceValue or Measurement, runs UpdateCalibrationResults. That method validates
 * the points and then either fills the as-found deviations, the new factor and offset and the
 * chart series, or clears them. Timed recording uses a System.Threading.Timer that appends samples
 * to CurrentMeasurement under measurementLock until RecordStop snapshots it. The Adjust and
 * SetFactoryDefault commands write factor and offset to the meter and read back what the device
 * now holds.
 */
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
using NORVATEC.WPFUserControlLibrary.Charts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.BusinessLogic.UnitConversion;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    public class PressureSensorCalibrationViewModel : ViewModelContainerBase
    {
        #region constructors

        public PressureSensorCalibrationViewModel()
        {
            // In the designer the constructor stops here, so no device values, collections, chart
            // series or commands are created.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            readOnceKeys = new List<string>
            {
                RegKey.REG_PRESSURE_TRIM_SPAN,
                RegKey.REG_PRESSURE_TRIM_OFFSET,
                RegKey.REG_PRESSURE_SENSORTYPE,
                RegKey.REG_PRESSURE_SERIAL,
                RegKey.REG_PRESSURE_OFFSET,
                RegKey.REG_PRESSURE_MEASRANGE_LO,
                RegKey.REG_PRESSURE_MEASRANGE_HI
            };
            // Holds only the live pressure key; Pressure, which every recording method samples, is
            // read from it.
            readContinuousKeys = new List<string>
            {
                RegKey.REG_PRESSURE_AKT
            };

            dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);

            meter = dataProvider.GetMeter();

            // Must run before any point is added: validation reads the operating range loaded
            // here, and the chart axes are set here.
            FillDataObjects();
            CalibrationPoints = new ObservableCollection<CalibrationPoint>();
            // Subscribed after the collection is created, so the empty start causes no
            // recalculation; every later add, remove or clear does.
            CalibrationPoints.CollectionChanged += CalibrationPointsOnCollectionChanged;
            // Must precede the first collection change, since ClearCalibrationResults clears
            // CalibrationPointSeries.
            CreateCalibrationPointSeries();

            Adjust = new RelayCommand(AdjustExecuted, AdjustCanExecute);
            
            SetFactoryDefault = new RelayCommand(SetFactoryDefaultExecuted, SetFactoryDefaultCanExecute);

            RemoveSelectedRow = new RelayCommand(RemoveSelectedRowExecuted, RemoveSelectedRowCanExecute);

            RemoveAllRows = new RelayCommand(RemoveAllRowsExecuted, RemoveAllRowsCanExecute);
        }

        #endregion

        #region event-handling

        /// <summary>
        /// Raised by AttachNewRecordToCurrentMeasurement on the timer's thread-pool thread, not on
        /// the UI thread.
        /// </summary>
        public event EventHandler MeasurementUpdated;

        #endregion event-handling

        #region properties

        public ICommand Adjust { get; private set; }

        /// <summary>
        /// Holds the two limit markers built in FillDataObjects; it stays the initial empty
        /// collection when the operating range is not positive.
        /// </summary>
        public ObservableCollection<PointSerie> PressureWarnings
        {
            get { return pressureWarnings; }
            set
            {
                pressureWarnings = value; 
                OnPropertyChanged("PressureWarnings");
            }
        }

        /// <summary>
        /// Set once in FillDataObjects and also the exclusive upper bound of the correction curve
        /// loop in CalculateDeviationCurvePoints.
        /// </summary>
        public int AxisXMaximum
        {
            get { return axisXMaximum; }
            set
            {
                if (value == axisXMaximum)
                    return;
                axisXMaximum = value;
                OnPropertyChanged("AxisXMaximum");
            }
        }

        /// <summary>
        /// At least 1 when the operating range is positive; otherwise it and AxisXMaximum stay 0.
        /// </summary>
        public int AxisXMinimum
        {
            get { return axisXMinimum; }
            set
            {
                if (value == axisXMinimum)
                    return;
                axisXMinimum = value;
                OnPropertyChanged("AxisXMinimum");
            }
        }

        public int AxisXSteps
        {
            get { return axisXSteps; }
            set
            {
                if (value == axisXSteps)
                    return;
                axisXSteps = value;
                OnPropertyChanged("AxisXSteps");
            }
        }

        /// <summary>
        /// After construction this always holds the same intermediateCalibrationPointSeries
        /// instance, so reassigning it hits the Equals check and raises nothing; the chart follows
        /// that collection's own change events.
        /// </summary>
        public ObservableCollection<PointSerie> CalibrationPointSeries
        {
            get { return calibrationPointSeries; }
            set
            {
                if (Equals(value, calibrationPointSeries))
                    return;
                calibrationPointSeries = value;
                OnPropertyChanged("CalibrationPointSeries");
            }
        }

        public ObservableCollection<CalibrationPoint> CalibrationPoints
        {
            get { return calibrationPoints; }
            set
            {
                if (Equals(value, calibrationPoints))
                    return;
                calibrationPoints = value;
                OnPropertyChanged("CalibrationPoints");
            }
        }

        /// <summary>
        /// -1 means no row is selected, which keeps RemoveSelectedRow disabled.
        /// </summary>
        public int CalibrationPointsSelectedIndex
        {
            get { return calibrationPointsSelectedIndex; }
            set
            {
                if (value == calibrationPointsSelectedIndex)
                    return;
                calibrationPointsSelectedIndex = value;
                OnPropertyChanged("CalibrationPointsSelectedIndex");
            }
        }

        /// <summary>
        /// Replaced by a new collection on every valid recalculation, which raises a property
        /// change each time.
        /// </summary>
        public ObservableCollection<Point> CorrectionCurvePoints
        {
            get { return correctionCurvePoints; }
            set
            {
                if (Equals(value, correctionCurvePoints))
                    return;
                correctionCurvePoints = value;
                OnPropertyChanged("CorrectionCurvePoints");
            }
        }

        /// <summary>
        /// Holds the result of the last valid point set; ClearCalibrationResults does not reset it.
        /// </summary>
        public LinearPolynomial CorrectionPolynomial { get; set; }

        /// <summary>
        /// During a timed run the recording point's Measurement is this same object, so the timer's
        /// records show up in that point.
        /// </summary>
        public Measurement CurrentMeasurement
        {
            get
            {
                // Lazily created without a property change; after RecordStop sets it to null, the
                // next read starts a fresh measurement.
                if (currentMeasurement == null)
                    currentMeasurement = new Measurement();
                return currentMeasurement;
            }
            set
            {
                if (Equals(value, currentMeasurement))
                    return;
                currentMeasurement = value;
                OnPropertyChanged("CurrentMeasurement");
            }
        }

        public IMeasurementRecorder MeasurementRecorder { get; set; }

        public PointSerie PointSeriesCorrectionCurve
        {
            get { return pointSeriesCorrectionCurve; }
            set
            {
                if (Equals(value, pointSeriesCorrectionCurve))
                    return;
                pointSeriesCorrectionCurve = value;
                OnPropertyChanged("PointSeriesCorrectionCurve");
            }
        }

        public PointSerie PointSeriesDeviationAsFound
        {
            get { return pointSeriesDeviationAsFound; }
            set
            {
                if (Equals(value, pointSeriesDeviationAsFound))
                    return;
                pointSeriesDeviationAsFound = value;
                OnPropertyChanged("PointSeriesDeviationAsFound");
            }
        }

        public ValueInfo Pressure { get; set; }

        /// <summary>
        /// CalculateCorrectionPolynomial overwrites Value with the new factor, and
        /// ClearCalibrationResults sets it to null; the meter sees it only through
        /// WriteAdjustValues.
        /// </summary>
        public ValueInfo PressureAdjustFactor
        {
            get { return pressureAdjustFactor; }
            set
            {
                pressureAdjustFactor = value;
                OnPropertyChanged("PressureAdjustFactor");
            }
        }

        /// <summary>
        /// Shows what the device holds: taken from the initial read, then re-read from the device
        /// after Adjust or SetFactoryDefault, independent of the calculated factor.
        /// </summary>
        public object PressureAdjustFactorInDevice
        {
            get { return pressureAdjustFactorInDevice; }
            set
            {
                if (Equals(value, pressureAdjustFactorInDevice))
                    return;
                pressureAdjustFactorInDevice = value;
                OnPropertyChanged("PressureAdjustFactorInDevice");
            }
        }

        public ValueInfo PressureAdjustOffset
        {
            get { return pressureAdjustOffset; }
            set
            {
                if (Equals(value, pressureAdjustOffset))
                    return;
                pressureAdjustOffset = value;
                OnPropertyChanged("PressureAdjustOffset");
            }
        }

        public object PressureAdjustOffsetInDevice
        {
            get { return pressureAdjustOffsetInDevice; }
            set
            {
                if (Equals(value, pressureAdjustOffsetInDevice))
                    return;
                pressureAdjustOffsetInDevice = value;
                OnPropertyChanged("PressureAdjustOffsetInDevice");
            }
        }

        /// <summary>
        /// Together with PressureOperationRangeLow this sets the inclusive range that every
        /// reference value must lie in, and the chart axes.
        /// </summary>
        public ValueInfo PressureOperationRangeHigh
        {
            get { return pressureOperationRangeHigh; }
            set
            {
                if (Equals(value, pressureOperationRangeHigh))
                    return;
                pressureOperationRangeHigh = value;
                OnPropertyChanged("PressureOperationRangeHigh");
            }
        }

        public ValueInfo PressureOperationRangeLow
        {
            get { return pressureOperationRangeLow; }
            set
            {
                if (Equals(value, pressureOperationRangeLow))
                    return;
                pressureOperationRangeLow = value;
                OnPropertyChanged("PressureOperationRangeLow");
            }
        }

        public ValueInfo PressureSensorSerialNumber
        {
            get { return pressureSensorSerialNumber; }
            set
            {
                if (Equals(value, pressureSensorSerialNumber))
                    return;
                pressureSensorSerialNumber = value;
                OnPropertyChanged("PressureSensorSerialNumber");
            }
        }

        public ValueInfo PressureSensorOffset
        {
            get { return pressureSensorOffset; }
            set
            {
                if (Equals(value, pressureSensorOffset))
                    return;
                pressureSensorOffset = value;
                OnPropertyChanged("PressureSensorOffset");
            }
        }

        public ValueInfo PressureSensorType
        {
            get { return pressureSensorType; }
            set
            {
                if (Equals(value, pressureSensorType))
                    return;
                pressureSensorType = value;
                OnPropertyChanged("PressureSensorType");
            }
        }

        public ICommand RemoveAllRows { get; private set; }

        public ICommand RemoveSelectedRow { get; private set; }

        public ICommand SetFactoryDefault { get; private set; }

        /// <summary>
        /// Created by RecordStart and disposed by RecordStop.
        /// </summary>
        protected Timer RecordTimer { get; set; }

        protected ValueInfo SysStatusDetail { get; set; }

        #endregion properties

        #region commands

        public void OnCalibrationPointsEditEnding()
        {
        }

        public void RecordSingleValue()
        {
            // Samples the last value held in Pressure, not a fresh device read.
            var singleValue = Convert.ToSingle(Pressure.Value);

            var measurement = new Measurement();
            measurement.AttachRecord(singleValue);
            measurement.Interval = CalibrationText.LabelPoint;

            // Numbered from the current count, e.g. three existing points give this one number 4.
            var calibrationPointNumber = CalibrationPoints.Count + 1;
            var calibrationPoint = new CalibrationPoint
            {
                PointNumber = calibrationPointNumber,
                Measurement = measurement
            };
            calibrationPoint.PropertyChanged += CalibrationPointOnPropertyChanged;
            // Add triggers a recalculation; this point has no ReferenceValue yet, so validation
            // fails and factor and offset are cleared until one is entered.
            CalibrationPoints.Add(calibrationPoint);
        }

        public void RecordStart()
        {
            // Left without a PointNumber until RecordStop assigns one.
            var calibrationPoint = new CalibrationPoint();
            recordingCalibrationPoint = calibrationPoint;
            calibrationPoint.Measurement = CurrentMeasurement;

            CurrentMeasurement.Begin = DateTime.Now;
            // Attached before the timer exists, so no other thread can touch the measurement yet.
            CurrentMeasurement.AttachRecord(Convert.ToSingle(Pressure.Value));

            calibrationPoint.PropertyChanged += CalibrationPointOnPropertyChanged;

            // Adding the point clears the calibration results, because it has no reference value
            // yet.
            CalibrationPoints.Add(calibrationPoint);

            TimerCallback timerDelegate = AttachNewRecordToCurrentMeasurement;
            // System.Threading.Timer fires on a thread-pool thread, first at once (due time 0) and
            // then every 1000 ms. So the measurement gets a second record right after the one
            // attached above. The measurement passed as state lets a late tick see that its run
            // has ended.
            RecordTimer = new Timer(timerDelegate, CurrentMeasurement, 0, 1000);

        }

        public void RecordStop()
        {
            // Uses the point added by RecordStart, wherever it now sits in the collection.
            var calibrationPoint = recordingCalibrationPoint;
            // Expects a prior RecordStart, which sets RecordTimer and recordingCalibrationPoint.
            // Timer.Dispose does not wait for a tick already running; that tick finds
            // CurrentMeasurement no longer matching and returns.
            RecordTimer.Dispose();

            IMeasurement newMeasurement;
            // Uses the same lock as the timer callback, so the clone never sees a half-attached
            // record.
            lock (measurementLock)
            {
                newMeasurement = (IMeasurement) CurrentMeasurement.Clone();
                // Nulling the field ends the run for any later tick and lets the next RecordStart
                // get a new measurement.
                CurrentMeasurement = null;
            }

            // When the point was removed during the run, only the run itself is ended.
            if (!CalibrationPoints.Contains(calibrationPoint))
                return;

            // Replaces the point's live measurement with the frozen snapshot.
            calibrationPoint.Measurement = newMeasurement;
            // Numbers the point by its position in the collection, since RecordStart gave it no
            // number.
            calibrationPoint.PointNumber = CalibrationPoints.IndexOf(calibrationPoint) + 1;
        }

        public bool RemoveAllRowsCanExecute(object o)
        {
            return CalibrationPoints.Count > 0;
        }

        public void RemoveAllRowsExecuted(object o)
        {
            CalibrationPoints.Clear();
        }

        public bool RemoveSelectedRowCanExecute(object o)
        {
            var calibrationPointsSelected = CalibrationPointsSelectedIndex >= 0;
            // Bounds check: with 3 rows, index 2 passes (3 <= 3) and index 3 fails.
            var isNotTheLastSelectedItem = CalibrationPointsSelectedIndex + 1 <= CalibrationPoints.Count;

            return calibrationPointsSelected && isNotTheLastSelectedItem;
        }

        public void RemoveSelectedRowExecuted(object o)
        {
            var index = CalibrationPointsSelectedIndex;
            CalibrationPoints.RemoveAt(index);

            // Re-selects the row that moved into the removed slot: removing index 1 of 3 leaves
            // index 1 on the former third row. Removing the last row leaves the index unassigned
            // here.
            if (CalibrationPoints.Count != 0 && (index + 1) <= CalibrationPoints.Count)
            {
                // The setter ignores an unchanged value, so this only has an effect when the bound
                // view moved the selection during the removal.
                CalibrationPointsSelectedIndex = index;
            }
        }

        public override void StartDataBinding(string userStoryName)
        {
            // The base class is bound first, then the provider for the same user story.
            base.StartDataBinding(userStoryName);
            dataProvider.StartDataBinding(userStoryName);
        }

        /// <summary>
        /// Writes whatever factor and offset currently hold, whether calculated values or the
        /// defaults set by SetFactoryDefaultExecuted.
        /// </summary>
        public void WriteAdjustValues()
        {
            var meterValues = new List<ValueInfo>
            {
                PressureAdjustFactor,
                PressureAdjustOffset
            };
            foreach (var meterValue in meterValues)
            {
                meterValue.Save(); // we have to save also because of command validation active
            }
            // Only the keys of the two values are passed to the meter.
            meter.WriteValues(meterValues.Select(x => x.Key).ToList());
        }

        #endregion commands

        #region events

        protected virtual void OnMeasurementUpdated()
        {
            // Copying to a local means an unsubscribe between the null check and the call cannot
            // leave a null handler.
            var handler = MeasurementUpdated;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #endregion event-handling

        #region methods

        /// <summary>
        /// Re-evaluated on every command requery, which reruns the full point validation. The new
        /// factor and offset are checked here against their register limits; no input binding
        /// asks them, so IsValidValue alone would stay false.
        /// </summary>
        private bool AdjustCanExecute(object o)
        {
            var calibrationValid = ValidateCalibrationPoints();
            var adjustFactorValid = string.IsNullOrEmpty(PressureAdjustFactor["Value"]);
            var adjustOffsetValid = string.IsNullOrEmpty(pressureAdjustOffset["Value"]);

            return adjustFactorValid && adjustOffsetValid && calibrationValid;
        }

        private void AdjustExecuted(object obj)
        {
            // Reads both values back afterwards, so the "in device" fields show what the meter
            // accepted rather than what was sent.
            WriteAdjustValues();
            PressureAdjustFactorInDevice = (float) meter.GetActualValueFromDevice(RegKey.REG_PRESSURE_TRIM_SPAN);
            PressureAdjustOffsetInDevice = (float) meter.GetActualValueFromDevice(RegKey.REG_PRESSURE_TRIM_OFFSET);
        }

        /// <summary>
        /// Runs on a thread-pool thread for every timer tick.
        /// </summary>
        private void AttachNewRecordToCurrentMeasurement(object state)
        {
            lock (measurementLock)
            {
                // Reads the field, not the property: the getter would create a new measurement
                // once RecordStop has nulled it. A tick from an ended run therefore returns here.
                if (!ReferenceEquals(state, currentMeasurement)) return;

                CurrentMeasurement.AttachRecord(Convert.ToSingle(Pressure.Value));
            }

            // Raised outside the lock, so handlers cannot block RecordStop.
            OnMeasurementUpdated();
        }

        private void CalculateCorrectionPolynomial()
        {
            // Fitted over all points; only called after ValidateCalibrationPoints has passed.
            var polynomial = CalibrationCalculator.GetLinearPolynomial(CalibrationPoints);

            CorrectionPolynomial = polynomial;
            // Changes only the displayed values; nothing reaches the meter until Adjust runs.
            PressureAdjustOffset.Value = polynomial.Offset;
            PressureAdjustFactor.Value = polynomial.Factor;
        }

        /// <summary>
        /// Samples the polynomial at each whole number from AxisXMinimum up to AxisXMaximum - 1,
        /// e.g. 1 and 13 give the points x = 1 to 12; with both axes at 0 the curve is empty.
        /// </summary>
        private void CalculateDeviationCurvePoints(LinearPolynomial polynomial)
        {
            CorrectionCurvePoints = new ObservableCollection<Point>();
            for (var x = AxisXMinimum; x < AxisXMaximum; x++)
            {
                var value = Convert.ToSingle(polynomial.F(x));
                var deviation = CalibrationCalculator.DeviationInPercent(x, value);
                var point = new Point(x, deviation);
                CorrectionCurvePoints.Add(point);
            }
        }

        private void CalculateDeviationsAsFound()
        {
            foreach (var calibrationPoint in CalibrationPoints)
            {
                var measuredValue = calibrationPoint.Measurement.Result;
                var referenceValue = (float) calibrationPoint.ReferenceValue;
                // Stores each point's deviation of the measured result from its reference value;
                // UpdateCalibrationPointSeries plots these.
                var deviationAsFound = CalibrationCalculator.DeviationInPercent(measuredValue, referenceValue);
                calibrationPoint.Deviation = deviationAsFound;
            }
        }

        private void CalibrationPointOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties, such as Deviation set by CalculateDeviationsAsFound, are ignored,
            // so a recalculation does not feed back into itself.
            if (e.PropertyName == "ReferenceValue" || e.PropertyName == "Measurement")
                UpdateCalibrationResults();
        }

        private void CalibrationPointsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCalibrationResults();
        }

        /// <summary>
        /// Used whenever the points are invalid, so Adjust has nothing to write and the chart is
        /// emptied.
        /// </summary>
        private void ClearCalibrationResults()
        {
            PressureAdjustFactor.Value = null;
            OnPropertyChanged("PressureAdjustFactor");
            PressureAdjustOffset.Value = null;
            OnPropertyChanged("PressureAdjustOffset");
            // Clears the shared chart collection; the series objects themselves are refilled and
            // re-added by the next valid update.
            CalibrationPointSeries.Clear();
        }

        private void CreateCalibrationPointSeries()
        {
            var markerColor = Color.FromRgb(0x2b, 0x54, 0x77);
            // Assigned through the backing field, so no property change is raised for this series.
            pointSeriesDeviationAsFound = new PointSerie(SeriesNameAsFound, 1.0, markerColor, 4.0, markerColor);
            intermediateCalibrationPointSeries.Add(PointSeriesDeviationAsFound);

            var green = Colors.Green;
            PointSeriesCorrectionCurve = new PointSerie(
                SeriesCorrectionCurve, 
                1.0,
                green,
                1.0,
                green);
            intermediateCalibrationPointSeries.Add(PointSeriesCorrectionCurve);

            // From here on CalibrationPointSeries and intermediateCalibrationPointSeries are the
            // same instance.
            CalibrationPointSeries = intermediateCalibrationPointSeries;
        }

        /// <summary>
        /// Loads every ValueInfo once from the provider, then derives the chart range and warning
        /// markers from the operating range.
        /// </summary>
        private void FillDataObjects()
        {
            PressureAdjustFactor = dataProvider.GetMeterValue(RegKey.REG_PRESSURE_TRIM_SPAN);
            PressureAdjustOffset = dataProvider.GetMeterValue(RegKey.REG_PRESSURE_TRIM_OFFSET);
            PressureSensorType = dataProvider.GetMeterValue(RegKey.REG_PRESSURE_SENSORTYPE);
            PressureSensorSerialNumber = dataProvider.GetMeterValue(RegKey.REG_PRESSURE_SERIAL);
            PressureSensorOffset = dataProvider.GetMeterValue(RegKey.REG_PRESSURE_OFFSET);
            PressureOperationRangeLow = dataProvider.GetMeterValue(RegKey.REG_PRESSURE_MEASRANGE_LO);
            PressureOperationRangeHigh = dataProvider.GetMeterValue(RegKey.REG_PRESSURE_MEASRANGE_HI);
            Pressure = dataProvider.GetMeterValue(RegKey.REG_PRESSURE_AKT);

            // Snapshot of the values as first read, before any calculation overwrites Value.
            PressureAdjustFactorInDevice = PressureAdjustFactor.Value;
            PressureAdjustOffsetInDevice = PressureAdjustOffset.Value;

            var valueLow = (float) PressureOperationRangeLow.Value;
            var valueHigh = (float) PressureOperationRangeHigh.Value;
            AxisXSteps = 10;
            // Adds a 10% margin on each side. Example: low 2, high 12 gives a margin of 1, so
            // AxisXMinimum = max(1, 1) = 1 and AxisXMaximum = 13.
            var warnOffset = (valueHigh - valueLow) * 0.1f;
            // A zero, negative or NaN span leaves the axes at 0 and the warning markers absent.
            if (!(warnOffset > 0)) return;
            // Convert.ToInt16 rounds to the nearest whole number, and Math.Max keeps the lower
            // bound at 1 or above.
            AxisXMinimum = Convert.ToInt16(Math.Max(1, valueLow - warnOffset));
            AxisXMaximum = Convert.ToInt16(valueHigh + warnOffset);
            PressureWarnings = new ObservableCollection<PointSerie>();

            // create warning limits...
            pressureTrendWrnLimitLow = new PointSerie(CalibrationText.ChartPmin,
                1.0, Colors.DarkOrange);
            pressureTrendWrnLimitLow.Clear();
            // Each warning series is a single point at its range limit on the zero-deviation line.
            pressureTrendWrnLimitLow.Add(new Point(valueLow, 0));
            PressureWarnings.Add(pressureTrendWrnLimitLow);
            pressureTrendWrnLimitHi = new PointSerie(CalibrationText.ChartPmax,
                1.0, Colors.DarkOrange);
            pressureTrendWrnLimitHi.Clear();
            pressureTrendWrnLimitHi.Add(new Point(valueHigh, 0));
            PressureWarnings.Add(pressureTrendWrnLimitHi);
        }

        private float GetActualPressureFromDevice()
        {
            return (float) meter.GetActualValueFromDevice(RegKey.REG_PRESSURE_AKT);
        }

        private bool SetFactoryDefaultCanExecute(object obj)
        {
            var isSetupUnlocked = !meter.IsLocked;
            // Both checks must pass: the setup is unlocked and the meter is in Normal mode.
            var isMeterInOnlineMode = meter.Mode == MeterMode.Normal;

            return isMeterInOnlineMode && isSetupUnlocked;
        }

        private void SetFactoryDefaultExecuted(object o)
        {
            PressureAdjustFactor.Value = PressureAdjustFactor.Default;
            OnPropertyChanged("PressureAdjustFactor");
            PressureAdjustOffset.Value = PressureAdjustOffset.Default;
            OnPropertyChanged("PressureAdjustOffset");
            WriteAdjustValues();
            PressureAdjustFactorInDevice = meter.GetActualValueFromDevice(RegKey.REG_PRESSURE_TRIM_SPAN);
            PressureAdjustOffsetInDevice = meter.GetActualValueFromDevice(RegKey.REG_PRESSURE_TRIM_OFFSET);
            // Must come after WriteAdjustValues: the clear triggers a recalculation that fails
            // with no points and nulls factor and offset, so the written defaults show afterwards
            // only in the "in device" fields.
            CalibrationPoints.Clear();
        }

        private void UpdateCalibrationPointSeries(LinearPolynomial polynomial)
        {
            // Empties the shared chart collection and both series before refilling them, so no
            // stale points remain.
            intermediateCalibrationPointSeries.Clear();
            PointSeriesDeviationAsFound.Clear();
            PointSeriesCorrectionCurve.Clear();
            // Sorted by measured result so the as-found line runs left to right; ToList takes a
            // snapshot of the ordering.
            foreach (var calibrationPoint in CalibrationPoints.OrderBy(calibrationPoint => calibrationPoint.Measurement.Result).ToList())
            {
                var point = new Point(Convert.ToDouble(calibrationPoint.Measurement.Result),
                    Convert.ToDouble(calibrationPoint.Deviation));
                PointSeriesDeviationAsFound.Add(point);
            }
            CalculateDeviationCurvePoints(polynomial);
            foreach (var point in CorrectionCurvePoints)
            {
                PointSeriesCorrectionCurve.Add(point);
            }
            intermediateCalibrationPointSeries.Add(PointSeriesDeviationAsFound);
            intermediateCalibrationPointSeries.Add(PointSeriesCorrectionCurve);

            // Same instance as before, so the setter raises nothing; the view updates from the
            // Clear and Add events above.
            CalibrationPointSeries = intermediateCalibrationPointSeries;
        }

        private void UpdateCalibrationResults()
        {
            // The order below matters: deviations must exist before the series reads them, and
            // CorrectionPolynomial must be set before it is passed on.
            var isCalibrationValid = ValidateCalibrationPoints();
            if (isCalibrationValid)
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
            // A linear fit needs at least two points; one or none fails at once.
            var isMinValueCountValid = CalibrationPoints.Count >= 2;
            if (!isMinValueCountValid)
                return false;

            // Rejects any point still missing a reference value or a measurement; a point being
            // recorded already has a measurement.
            var hasAllValues = !CalibrationPoints.Any(
                calibrationPoint => !calibrationPoint.ReferenceValue.HasValue || calibrationPoint.Measurement == null);
            if (!hasAllValues)
                return false;

            var low = Convert.ToSingle(PressureOperationRangeLow.Value);
            var high = Convert.ToSingle(PressureOperationRangeHigh.Value);
            // Inclusive range: a reference equal to low or high passes.
            var isReferenceValueInRange = !CalibrationPoints.Any(calibrationPoint => calibrationPoint.ReferenceValue < low || calibrationPoint.ReferenceValue > high);
            if (!isReferenceValueInRange)
                return false;

            var isReferenceValueRepeated = false;
            foreach (var calibrationPoint in CalibrationPoints)
            {
                // Compares each point with every other point by exact float equality, e.g.
                // references 2.0, 5.0 and 5.0 fail, while 5.0 and 5.0001 pass.
                isReferenceValueRepeated = CalibrationPoints.Any(otherCalibrationPoint => !ReferenceEquals(calibrationPoint, otherCalibrationPoint) &&
                                                                                          calibrationPoint.ReferenceValue.Equals(otherCalibrationPoint.ReferenceValue));
                if (isReferenceValueRepeated)
                    break; // contains duplicate
            }
            if (isReferenceValueRepeated)
                return false; // a reference value shall be there only once

            // Every earlier check has passed by this point, so this returns true.
            return isMinValueCountValid && hasAllValues && !isReferenceValueRepeated && isReferenceValueInRange;

        }

        #endregion methods

        #region fields

        private const string SeriesCorrectionCurve = "SeriesCorrectionCurve";
        private const string SeriesNameAsFound = "AsFound";

        /// <summary>
        /// Source of every ValueInfo in this class, created in the constructor from the two key
        /// lists.
        /// </summary>
        private readonly DataProvider dataProvider;

        private readonly IMeter meter;

        /// <summary>
        /// Guards currentMeasurement between RecordStop on the UI side and the timer's thread-pool
        /// callback.
        /// </summary>
        private readonly object measurementLock = new object();

        private readonly IEnumerable<string> readContinuousKeys;

        private readonly IEnumerable<string> readOnceKeys;

        private int axisXMaximum;

        private int axisXMinimum;

        private int axisXSteps;

        private int calibrationPointsSelectedIndex = -1;

        private ObservableCollection<PointSerie> calibrationPointSeries;

        private ObservableCollection<CalibrationPoint> calibrationPoints;

        private ObservableCollection<Point> correctionCurvePoints;

        private Measurement currentMeasurement;

        /// <summary>
        /// Set by RecordStart and read by RecordStop; it is not cleared afterwards.
        /// </summary>
        private CalibrationPoint recordingCalibrationPoint;

        /// <summary>
        /// Reused for the whole lifetime, so the chart keeps one collection and only its contents
        /// change.
        /// </summary>
        private readonly ObservableCollection<PointSerie> intermediateCalibrationPointSeries =
            new ObservableCollection<PointSerie>();

        private PointSerie pointSeriesCorrectionCurve;

        private PointSerie pointSeriesDeviationAsFound;

        private ObservableCollection<PointSerie> pressureWarnings = new ObservableCollection<PointSerie>();

        private ValueInfo pressureAdjustFactor;

        private object pressureAdjustFactorInDevice;

        private ValueInfo pressureAdjustOffset;

        private object pressureAdjustOffsetInDevice;

        private ValueInfo pressureOperationRangeHigh;

        private ValueInfo pressureOperationRangeLow;

        private ValueInfo pressureSensorSerialNumber;

        private ValueInfo pressureSensorOffset;

        private ValueInfo pressureSensorType;

        private PointSerie pressureTrendWrnLimitHi;

        private PointSerie pressureTrendWrnLimitLow;

        #endregion fields
    }
}
