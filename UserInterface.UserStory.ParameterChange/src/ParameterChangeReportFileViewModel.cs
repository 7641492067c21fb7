/*
 * Collects a fixed set of meter register values for a parameter change report and exposes each one
 * as a property. The constructor gives a DataProvider the read-once key list and an empty cyclic
 * list. StartDataBinding completes the base binding, starts the provider's binding for the named
 * user story, and then copies each register's ValueInfo into its property. IsEvc and
 * DeviceTypeDecoded are taken from the meter object the provider returns, not from a register key.
 * Each property holds what GetMeterValue returned during the last StartDataBinding call.
 */
namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Resources;
  using System.Security.Principal;
  using Infrastructure.GlobalNames;
  using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
  using Norvatec.FlowGate500.Driver.Contracts;
  using Norvatec.FlowGate500.UserInterface.Session;
  using Norvatec.FlowGate500.UserInterface.UserStory.Base;
  using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
  using Norvatec.FlowGate500.UserInterface.ViewModelBase;
  using Norvatec.FlowGate500.UserInterface.UserStory.ViewModel;
  using Norvatec.FlowGate500.Infrastructure.Trace;

  using System.ComponentModel;
  using System.Windows;

  /// <summary>
  /// Provides the meter values shown in the parameter change report
  /// </summary>
  public class ParameterChangeReportFileViewModel : ViewModelContainerBase
  {
    /// <summary>
    /// DataProvider
    /// </summary>
    private readonly DataProvider dataProvider;

    /// <summary>
    /// Contains a list of all registers that are read cyclically from the meter
    /// </summary>
    private List<string> readContiniousKeys = new List<string>();

    /// <summary>
    /// Contains a list of all registers that are read only once from the meter
    /// </summary>
    private List<string> readOnceKeys = new List<string>()
    {
      RegKey.REG_DEVICE_SERIAL,
      RegKey.REG_DEVICE_TYPEKEY,
      RegKey.REG_FIRMWARE_VERSION,
      RegKey.REG_FIRMWARE_CRC,
      RegKey.REG_MEROLOGY_CRC,
      RegKey.REG_FLOW_WRN_LIMIT_HI,
      RegKey.REG_FLOW_WRN_LIMIT_LO,
      RegKey.REG_EVC_ALGORITHM,
      RegKey.REG_EVC_COMPRESS_DEFAULT,
      RegKey.REG_EVC_NORM_TEMPERATURE,
      RegKey.REG_EVC_NORM_PRESSURE,
      RegKey.REG_TEMPERATURE_SENSORTYPE,
      RegKey.REG_TEMPERATURE_SERIAL,
      RegKey.REG_TEMPERATURE_MEASRANGE_HI,
      RegKey.REG_TEMPERATURE_MEASRANGE_LO,
      RegKey.REG_TEMPERATURE_LIMIT_HI,
      RegKey.REG_TEMPERATURE_LIMIT_LO,
      RegKey.REG_TEMPERATURE_DEFAULT,
      RegKey.REG_PRESSURE_SENSORTYPE,
      RegKey.REG_PRESSURE_SERIAL,
      RegKey.REG_PRESSURE_MEASRANGE_LO,
      RegKey.REG_PRESSURE_MEASRANGE_HI,
      RegKey.REG_PRESSURE_LIMIT_HI,
      RegKey.REG_PRESSURE_LIMIT_LO,
      RegKey.REG_PRESSURE_DEFAULT,
      RegKey.REG_LOG4_ENTRY_CNT,
      RegKey.REG_LOG5_ENTRY_CNT,
      RegKey.REG_LOG6_ENTRY_CNT,
      RegKey.REG_LOG_MEASURE_PERIOD,
      RegKey.REG_PARAMETER_CRC_ADJUST,
      RegKey.REG_RTC_DATE,
      RegKey.REG_RTC_TIME,
      RegKey.REG_EVC_XCO2,
      RegKey.REG_EVC_XH2,
      RegKey.REG_EVC_XN2,
      RegKey.REG_EVC_DENSITY_BASE,
      RegKey.REG_EVC_RELATIVE_DENSITY,
      RegKey.REG_LOG_GAS_HOUR,
      RegKey.REG_LOG_MEASURE_PERIOD,
      RegKey.REG_EVC_HEATVALUE,
      RegKey.REG_TEMPERATURE_TRIM_OFFSET,
      RegKey.REG_TEMPERATURE_TRIM_SPAN,
      RegKey.REG_PRESSURE_TRIM_OFFSET,
      RegKey.REG_PRESSURE_TRIM_SPAN,
    };

    /// <summary>
    /// Initializes a new instance of the ParameterChangeReportFileViewModel class
    /// </summary>
    public ParameterChangeReportFileViewModel()
    {
      // Passes both list instances to the provider. The cyclic list is empty at this point, so
      // every key this class reads comes from the read-once list.
      this.dataProvider = new DataProvider(this.readOnceKeys, this.readContiniousKeys);
    }

    /// <summary>
    /// Raised only through OnPropertyChanged. The auto-properties below do not raise it when they
    /// are assigned.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    public ValueInfo CO2 { get; set; }

    public ValueInfo CalorificValue { get; set; }

    /// <summary>
    /// Filled from REG_LOG5_ENTRY_CNT. The measurement-period and monthly counts come from the LOG4
    /// and LOG6 entry counts.
    /// </summary>
    public ValueInfo DailyArchiveCount { get; set; }

    public ValueInfo Density { get; set; }

    public ValueInfo DeviceSerial { get; set; }

    /// <summary>
    /// Set from the meter's cached device type key rather than from a register value, unlike
    /// DeviceTypeKey just below.
    /// </summary>
    public DeviceTypeKey DeviceTypeDecoded { get; set; }

    /// <summary>
    /// Holds the raw REG_DEVICE_TYPEKEY register value as the provider delivers it.
    /// </summary>
    public ValueInfo DeviceTypeKey { get; set; }

    public ValueInfo EvcAlgorithm { get; set; }

    public ValueInfo EvcCompressDefault { get; set; }

    public ValueInfo EvcNormPressure { get; set; }

    public ValueInfo EvcNormTemperature { get; set; }

    public ValueInfo FirmwareCRC { get; set; }

    public ValueInfo FirmwareVersion { get; set; }

    public ValueInfo FlowWarnLimitHigh { get; set; }

    public ValueInfo FlowWarnLimitLow { get; set; }

    public ValueInfo GasHour { get; set; }

    public ValueInfo H2 { get; set; }

    /// <summary>
    /// Reports false when the provider or its meter is missing, so the report can query it before
    /// any binding without a null check.
    /// </summary>
    public bool IsEvc
    {
      get
      {
        // The && chain stops at the first null, so IsEVC is read only when GetMeter returned an
        // object.
        return this.dataProvider != null && this.dataProvider.GetMeter() != null && this.dataProvider.GetMeter().IsEVC;
      }
    }

    /// <summary>
    /// Reads the same REG_LOG_MEASURE_PERIOD key as MeasurementPeriodArchive, so the two properties
    /// hold the same source value.
    /// </summary>
    public ValueInfo MeasurementPeriod { get; set; }

    public ValueInfo MeasurementPeriodArchive { get; set; }

    /// <summary>
    /// Filled from REG_LOG4_ENTRY_CNT.
    /// </summary>
    public ValueInfo MeasurementPeriodArchiveCount { get; set; }

    public ValueInfo MetrologyCRC { get; set; }

    /// <summary>
    /// Filled from REG_LOG6_ENTRY_CNT.
    /// </summary>
    public ValueInfo MonthlyArchiveCount { get; set; }

    public ValueInfo N2 { get; set; }

    public ValueInfo ParameterAdjustCRC { get; set; }

    public ValueInfo PressureDefault { get; set; }

    public ValueInfo PressureLimitHigh { get; set; }

    public ValueInfo PressureLimitLow { get; set; }

    public ValueInfo PressureMeassurementRangeHigh { get; set; }

    public ValueInfo PressureMeassurementRangeLow { get; set; }

    public ValueInfo PressureSensorType { get; set; }

    public ValueInfo PressureSerial { get; set; }

    public ValueInfo PressureTrimOffset { get; set; }

    public ValueInfo PressureTrimSpan { get; set; }

    public ValueInfo RelativeDensity { get; set; }

    public ValueInfo RtcDate { get; set; }

    public ValueInfo RtcTime { get; set; }

    public ValueInfo TemperatureDefault { get; set; }

    public ValueInfo TemperatureLimitHigh { get; set; }

    public ValueInfo TemperatureLimitLow { get; set; }

    public ValueInfo TemperatureMeasurementRangeHigh { get; set; }

    public ValueInfo TemperatureMeasurementRangeLow { get; set; }

    public ValueInfo TemperatureSensorType { get; set; }

    public ValueInfo TemperatureSerial { get; set; }

    public ValueInfo TemperatureTrimSpan { get; set; }

    /// <summary>
    /// Filled from REG_TEMPERATURE_TRIM_OFFSET, the counterpart of TemperatureTrimSpan.
    /// </summary>
    public ValueInfo TemperatureTripOffset { get; set; }



    /// <summary>
    /// Starts all database bindings.
    /// </summary>
    /// <param name="userStoryName">Name of the user story.</param>
    public void StartDataBinding(string userStoryName)
    {
      // The base binding is started and finalized before the provider's own binding is started
      // below.
      base.StartDataBinding(userStoryName);
      // Finalizing here means the container's bindings are complete before any meter value is
      // read.
      base.FinalizeDataBinding();

      // start databindings for all keys in data access layer
      this.dataProvider.StartDataBinding(userStoryName);

      // Runs last, so every property read happens after the provider has started binding the keys
      // for this user story.
      this.FillDataObject();
    }

    /// <summary>
    /// Raises the PropertyChanged event.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    protected virtual void OnPropertyChanged(string propertyName)
    {
      // Copies the handler to a local first, so a subscriber detaching between the null check and
      // the call cannot leave a null delegate to invoke.
      PropertyChangedEventHandler currentEvent = this.PropertyChanged;
      if (currentEvent != null)
      {
        // Sends this instance as the sender, with the given name, so listeners can tell which
        // property to refresh.
        currentEvent(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    /// <summary>
    /// Assigns each report property once from its register key. Every key read here also appears in
    /// readOnceKeys, which the provider received in the constructor.
    /// </summary>
    private void FillDataObject()
    {
      // Each assignment stores whatever GetMeterValue returns for the key. No conversion or range
      // check is applied here.
      this.DeviceSerial = this.dataProvider.GetMeterValue(RegKey.REG_DEVICE_SERIAL);
      this.DeviceTypeKey = this.dataProvider.GetMeterValue(RegKey.REG_DEVICE_TYPEKEY);
      this.EvcAlgorithm = this.dataProvider.GetMeterValue(RegKey.REG_EVC_ALGORITHM);
      this.EvcCompressDefault = this.dataProvider.GetMeterValue(RegKey.REG_EVC_COMPRESS_DEFAULT);
      this.FirmwareVersion = this.dataProvider.GetMeterValue(RegKey.REG_FIRMWARE_VERSION);
      this.FirmwareCRC = this.dataProvider.GetMeterValue(RegKey.REG_FIRMWARE_CRC);
      this.ParameterAdjustCRC = this.dataProvider.GetMeterValue(RegKey.REG_PARAMETER_CRC_ADJUST);
      // The register name is spelled REG_MEROLOGY_CRC as the key stands. The property receiving it
      // is MetrologyCRC.
      this.MetrologyCRC = this.dataProvider.GetMeterValue(RegKey.REG_MEROLOGY_CRC);
      this.FlowWarnLimitLow = this.dataProvider.GetMeterValue(RegKey.REG_FLOW_WRN_LIMIT_LO);
      this.FlowWarnLimitHigh = this.dataProvider.GetMeterValue(RegKey.REG_FLOW_WRN_LIMIT_HI);
      this.EvcNormTemperature = this.dataProvider.GetMeterValue(RegKey.REG_EVC_NORM_TEMPERATURE);
      this.EvcNormPressure = this.dataProvider.GetMeterValue(RegKey.REG_EVC_NORM_PRESSURE);

      // The temperature sensor group: type, serial, measuring range, limits and default.
      this.TemperatureSensorType = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_SENSORTYPE);
      this.TemperatureSerial = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_SERIAL);
      this.TemperatureMeasurementRangeHigh = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_MEASRANGE_HI);
      this.TemperatureMeasurementRangeLow = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_MEASRANGE_LO);
      this.TemperatureLimitHigh = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_LIMIT_HI);
      this.TemperatureLimitLow = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_LIMIT_LO);
      this.TemperatureDefault = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_DEFAULT);

      // The pressure sensor group follows the same order as the temperature group, except that the
      // low range value is read first.
      this.PressureSensorType = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_SENSORTYPE);
      this.PressureSerial = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_SERIAL);
      this.PressureMeassurementRangeLow = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_MEASRANGE_LO);
      this.PressureMeassurementRangeHigh = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_MEASRANGE_HI);
      this.PressureLimitHigh = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_LIMIT_HI);
      this.PressureLimitLow = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_LIMIT_LO);
      this.PressureDefault = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_DEFAULT);
      // The archive period and the three archive entry counters are read next.
      this.MeasurementPeriodArchive = this.dataProvider.GetMeterValue(RegKey.REG_LOG_MEASURE_PERIOD);
      this.MeasurementPeriodArchiveCount = this.dataProvider.GetMeterValue(RegKey.REG_LOG4_ENTRY_CNT);
      this.DailyArchiveCount = this.dataProvider.GetMeterValue(RegKey.REG_LOG5_ENTRY_CNT);
      this.MonthlyArchiveCount = this.dataProvider.GetMeterValue(RegKey.REG_LOG6_ENTRY_CNT);
      this.RtcDate = this.dataProvider.GetMeterValue(RegKey.REG_RTC_DATE);
      this.RtcTime = this.dataProvider.GetMeterValue(RegKey.REG_RTC_TIME);
      // Calls GetMeter without a null check, unlike IsEvc, so this line depends on the provider
      // having a meter at this point.
      this.DeviceTypeDecoded = this.dataProvider.GetMeter().GetCacheDeviceTypeKey();

      // The gas composition and heating values are read whether or not IsEvc is true.
      this.CO2 = this.dataProvider.GetMeterValue(RegKey.REG_EVC_XCO2);
      this.H2 = this.dataProvider.GetMeterValue(RegKey.REG_EVC_XH2);
      this.N2 = this.dataProvider.GetMeterValue(RegKey.REG_EVC_XN2);
      this.Density = this.dataProvider.GetMeterValue(RegKey.REG_EVC_DENSITY_BASE);
      this.RelativeDensity = this.dataProvider.GetMeterValue(RegKey.REG_EVC_RELATIVE_DENSITY);
      this.CalorificValue = this.dataProvider.GetMeterValue(RegKey.REG_EVC_HEATVALUE);
      this.GasHour = this.dataProvider.GetMeterValue(RegKey.REG_LOG_GAS_HOUR);
      // Rereads REG_LOG_MEASURE_PERIOD, already read for MeasurementPeriodArchive above.
      this.MeasurementPeriod = this.dataProvider.GetMeterValue(RegKey.REG_LOG_MEASURE_PERIOD);

      // The trim values for both sensors finish the report data.
      this.TemperatureTripOffset = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_TRIM_OFFSET);
      this.TemperatureTrimSpan = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_TRIM_SPAN);
      this.PressureTrimOffset = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_TRIM_OFFSET);
      // This is the last assignment. No PropertyChanged notification is raised after the fill.
      this.PressureTrimSpan = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_TRIM_SPAN);
    }

  }
}
