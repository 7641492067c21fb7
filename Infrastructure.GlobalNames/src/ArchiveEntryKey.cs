namespace Norvatec.FlowGate500.Infrastructure.GlobalNames
{
    /// <summary>
    /// This class support the access to the keys of archive entries
    /// <seealso cref="Norvatec.FlowGate500.Infrastructure.Db.IDataAccessArchive"/>
    /// </summary>
    public class ArchiveEntryKey
    {
        /// <summary>
        /// Error
        /// </summary>
        public const string ArchiveCrcError = "entryArchiveCrcError";

        /// <summary>
        /// Ok
        /// </summary>
        public const string ArchiveCrcOk = "entryArchiveCrcOk";

        /// <summary>
        /// Empty
        /// </summary>
        public const string Battery1Empty = "entryBattery1Empty";

        /// <summary>
        /// Ok
        /// </summary>
        public const string Battery1Ok = "entryBattery1Ok";

        /// <summary>
        /// Replaced
        /// </summary>
        public const string Battery1Replaced = "entryBattery1Replaced";

        /// <summary>
        /// Empty
        /// </summary>
        public const string Battery2Empty = "entryBattery2Empty";

        /// <summary>
        /// Ok
        /// </summary>
        public const string Battery2Ok = "entryBattery2Ok";

        /// <summary>
        /// Replaced
        /// </summary>
        public const string Battery2Replaced = "entryBattery2Replaced";

        /// <summary>
        /// Off
        /// </summary>
        public const string CalibrationModusOff = "entryCalibrationModusOff";

        /// <summary>
        /// On
        /// </summary>
        public const string CalibrationModusOn = "entryCalibrationModusOn";

        /// <summary>
        /// Closed
        /// </summary>
        public const string Closed = "entryClosed";

        /// <summary>
        /// Close
        /// </summary>
        public const string ConfigurationHwLockClose = "entryConfigurationHwLockClose";

        /// <summary>
        /// Open
        /// </summary>
        public const string ConfigurationHwLockOpen = "entryConfigurationHwLockOpen";

        /// <summary>
        /// ConfigurationMode
        /// </summary>
        public const string ConfigurationMode = "entryConfigurationMode";

        /// <summary>
        /// Off
        /// </summary>
        public const string ConfigurationOff = "entryConfigurationOff";

        /// <summary>
        /// On
        /// </summary>
        public const string ConfigurationOn = "entryConfigurationOn";

        /// <summary>
        /// CubicFeed
        /// </summary>
        public const string CubicFeed = "entryCubicFeed";

        /// <summary>
        /// CubicMeter
        /// </summary>
        public const string CubicMeter = "entryCubicMeter";

        /// <summary>
        /// DailyArchivReset
        /// </summary>
        public const string DailyArchivReset = "entryDailyArchivReset";

        /// <summary>
        /// DaysEnd
        /// </summary>
        public const string DaysEnd = "entryDaysEnd";

        /// <summary>
        /// Restart
        /// </summary>
        public const string DeviceReStartet = "entryDeviceReStartet";

        /// <summary>
        /// DspError
        /// </summary>
        public const string DspHardwareError = "entryDspHardwareError";

        /// <summary>
        /// DspOk
        /// </summary>
        public const string DspHardwareOk = "entryDspHardwareOk";

        /// <summary>
        /// Empty
        /// </summary>
        public const string EmptyEntry = "entryEmptyEntry";

        /// <summary>
        /// Error
        /// </summary>
        public const string Error = "entryError";

        /// <summary>
        /// ErrrorCounterReset
        /// </summary>
        public const string ErrrorCounterReset = "entryErrrorCounterReset";

        /// <summary>
        /// EVCRevaluationError
        /// </summary>
        public const string EvcRevaluationError = "entryEVCRevaluationError";

        /// <summary>
        /// EVCRevaluationOk
        /// </summary>
        public const string EvcRevaluationOk = "entryEVCRevaluationOk";

        /// <summary>
        /// EventArchiveFull
        /// </summary>
        public const string EventArchiveFull = "entryEventArchiveFull";

        /// <summary>
        /// EventArchiveReset
        /// </summary>
        public const string EventArchiveReset = "entryEventArchiveReset";

        /// <summary>
        /// EventMemoryReset
        /// </summary>
        public const string EventMemoryReset = "entryEventMemoryReset";

        /// <summary>
        /// CartridgeReplaced
        /// </summary>
        public const string EventCartridgeReplaced = "entryCartridgeReplaced";

        /// <summary>
        /// PowerOff
        /// </summary>
        public const string ExternalPowerFailed = "entryExternalPowerFailed";

        /// <summary>
        /// PowerOn
        /// </summary>
        public const string ExternalPowerOK = "entryExternalPowerOk";

        /// <summary>
        /// FirmwareChanged
        /// </summary>
        public const string FirmwareChanged = "entryFirmwareChanged";

        /// <summary>
        /// Error
        /// </summary>
        public const string FirmwareCrcError = "entryFirmwareCrcError";

        /// <summary>
        /// Ok
        /// </summary>
        public const string FirmwareCrcOk = "entryFirmwareCrcOk";

        /// <summary>
        /// Ok
        /// </summary>
        public const string FlowAdjustOK = "entryFlowAdjustOk";

        /// <summary>
        /// Error
        /// </summary>
        public const string FlowAdjustRangeExceeded = "entryFlowAdjustRangeExceeded";

        /// <summary>
        /// Ok
        /// </summary>
        public const string FlowDirectionOk = "entryFlowDirectionOk";

        /// <summary>
        /// Error
        /// </summary>
        public const string FlowHardwareError = "entryFlowHardwareError";

        /// <summary>
        /// Ok
        /// </summary>
        public const string FlowHardwareOK = "entryFlowHardwareOk";

        /// <summary>
        /// Error
        /// </summary>
        public const string FlowMeasValueInaccurate = "entryFlowMeasValueInaccurate";

        /// <summary>
        /// Ok
        /// </summary>
        public const string FlowMeasValueOK = "entryFlowMeasValueOk";

        /// <summary>
        /// Error
        /// </summary>
        public const string FlowMeasureCustomerLowerLimitBelow = "entryFlowMeasureCustomerLowerLimitBelow";

        /// <summary>
        /// Ok
        /// </summary>
        public const string FlowMeasureCustomerLowerLimitOK = "entryFlowMeasureCustomerLowerLimitOk";

        /// <summary>
        /// Error
        /// </summary>
        public const string FlowMeasureCustomerUpperLimitExceeded = "entryFlowMeasureCustomerUpperLimitExceeded";

        /// <summary>
        /// Ok
        /// </summary>
        public const string FlowMeasureCustomerUpperLimitOK = "entryFlowMeasureCustomerUpperLimitOk";

        /// <summary>
        /// FlowNegative
        /// </summary>
        public const string FlowNegative = "entryFlowNegative";

        /// <summary>
        /// Error
        /// </summary>
        public const string FlowPerformanceError = "entryFlowPerformanceError";

        /// <summary>
        /// Ok
        /// </summary>
        public const string FlowPerformanceOK = "entryFlowPerformanceOk";

        /// <summary>
        /// Warning
        /// </summary>
        public const string FlowPerformanceWarning = "entryFlowPerformanceWarning";

        /// <summary>
        /// MaesPeriodArchiveReset
        /// </summary>
        public const string MaesPeriodArchivReset = "entryMaesPeriodArchivReset";

        /// <summary>
        /// MeasPeriodEnd
        /// </summary>
        public const string MeasPeriodEnd = "entryMeasPeriodEnd";

        /// <summary>
        /// MeasureMode
        /// </summary>
        public const string MeasureMode = "entryMeasureMode";

        /// <summary>
        /// MeterCrcError
        /// </summary>
        public const string MeterCrcError = "entryMeterCrcError";

        /// <summary>
        /// MeterCrcOk
        /// </summary>
        public const string MeterCrcOk = "entryMeterCrcOk";

        /// <summary>
        /// MeterReset
        /// </summary>
        public const string MeterReset = "entryMeterReset";

        /// <summary>
        /// MetrologyHwLockClose
        /// </summary>
        public const string MetrologyHwLockClose = "entryMetrologyHwLockClose";

        /// <summary>
        /// MetrologyHwLockOpen
        /// </summary>
        public const string MetrologyHwLockOpen = "entryMetrologyHwLockOpen";

        /// <summary>
        /// MetrologyParameterChanged
        /// </summary>
        public const string MetrologyParameterChanged = "entryMetrologyParameterChanged";

        /// <summary>
        /// MonthlyArchivReset
        /// </summary>
        public const string MonthlyArchivReset = "entryMonthlyArchivReset";

        /// <summary>
        /// MonthsEnd
        /// </summary>
        public const string MonthsEnd = "entryMonthsEnd";

        /// <summary>
        /// Error
        /// </summary>
        public const string NoSynchronisation = "entryNoSynchronisation";

        /// <summary>
        /// Ok
        /// </summary>
        public const string Ok = "entryOk";

        /// <summary>
        /// Open
        /// </summary>
        public const string Open = "entryOpen";

        /// <summary>
        /// ParameterArchivReset
        /// </summary>
        public const string ParameterArchiveReset = "entryParameterArchiveReset";

        /// <summary>
        /// ParameterChanged
        /// </summary>
        public const string ParameterChanged = "entryParameterChanged";

        /// <summary>
        /// Error
        /// </summary>
        public const string ParameterCrcError = "entryParameterCrcError";

        /// <summary>
        /// Ok
        /// </summary>
        public const string ParameterCrcOk = "entryParameterCrcOk";

        /// <summary>
        /// ParameterReset
        /// </summary>
        public const string ParameterReset = "entryParameterReset";

        /// <summary>
        /// Error
        /// </summary>
        public const string PressureMeasureCustomerLowerLimitBelow = "entryPressureMeasureCustomerLowerLimitBelow";

        /// <summary>
        /// Ok
        /// </summary>
        public const string PressureMeasureCustomerLowerLimitOK = "entryPressureMeasureCustomerLowerLimitOk";

        /// <summary>
        /// Error
        /// </summary>
        public const string PressureMeasureCustomerUpperLimitExceeded = "entryPressureMeasureCustomerUpperLimitExceeded";

        /// <summary>
        /// Ok
        /// </summary>
        public const string PressureMeasureCustomerUpperLimitOK = "entryPressureMeasureCustomerUpperLimitOk";

        /// <summary>
        /// Ok
        /// </summary>
        public const string PressureMeasureOk = "entryPressureMeasureOk";

        /// <summary>
        /// Error
        /// </summary>
        public const string PressureMeasureRangeError = "entryPressureMeasureRangeError";

        /// <summary>
        /// Ok
        /// </summary>
        public const string PressureMeasureRangeOk = "entryPressureMeasureRangeOk";

        /// <summary>
        /// Failed
        /// </summary>
        public const string PressureSensorFailed = "entryPressureSensorFailed";

        /// <summary>
        /// Ok
        /// </summary>
        public const string PressureSensorOk = "entryPressureSensorOk";

        /// <summary>
        /// SetupArchiveFull
        /// </summary>
        public const string SetupArchiveFull = "entrySetupArchiveFull";

        /// <summary>
        /// SetupArchiveReset
        /// </summary>
        public const string SetupArchiveReset = "entrySetupArchiveReset";

        /// <summary>
        /// Ok
        /// </summary>
        public const string SynchronisationOk = "entrySynchronisationOk";

        /// <summary>
        /// Off
        /// </summary>
        public const string SystemTestOff = "entrySystemOff";

        /// <summary>
        /// On
        /// </summary>
        public const string SystemTestOn = "entrySystemOn";

        /// <summary>
        /// Error
        /// </summary>
        public const string TemperatureMeasureCustomerLowerLimitBelow = "entryTemperatureMeasureCustomerLowerLimitBelow";

        /// <summary>
        /// Ok
        /// </summary>
        public const string TemperatureMeasureCustomerLowerLimitOK = "entryTemperatureMeasureCustomerLowerLimitOk";

        /// <summary>
        /// Error
        /// </summary>
        public const string TemperatureMeasureCustomerUpperLimitExceeded = "entryTemperatureMeasureCustomerUpperLimitExceeded";

        /// <summary>
        /// Ok
        /// </summary>
        public const string TemperatureMeasureCustomerUpperLimitOK = "entryTemperatureMeasureCustomerUpperLimitOk";

        /// <summary>
        /// Ok
        /// </summary>
        public const string TemperatureMeasureOk = "entryTemperatureMeasureOk";

        /// <summary>
        /// Error
        /// </summary>
        public const string TemperatureMeasureRangeError = "entryTemperatureMeasureRangeError";

        /// <summary>
        /// Ok
        /// </summary>
        public const string TemperatureMeasureRangeOk = "entryTemperatureMeasureRangeOk";

        /// <summary>
        /// Failed
        /// </summary>
        public const string TemperatureSensorFailed = "entryTemperatureSensorFailed";

        /// <summary>
        /// Ok
        /// </summary>
        public const string TemperatureSensorOk = "entryTemperatureSensorOk";

        /// <summary>
        /// TimeChanged
        /// </summary>
        public const string TimeChanged = "entryTimeChanged";

        /// <summary>
        /// TimeInvalid
        /// </summary>
        public const string TimeInvalid = "entryTimeInvalid";

        /// <summary>
        /// TimeValid
        /// </summary>
        public const string TimeValid = "entryTimeValid";

        /// <summary>
        /// UnknownEntry
        /// </summary>
        public const string UnknownEntry = "entryUnknownEntry";

        /// <summary>
        /// UnknownRegister
        /// </summary>
        public const string UnknownRegister = "entryUnknownRegister";

        /// <summary>
        /// VolumeV
        /// </summary>
        public const string VolumeV = "volumeV";

        /// <summary>
        /// VolumeVb
        /// </summary>
        public const string VolumeVb = "volumeVb";

        /// <summary>
        /// VolumeVbS
        /// </summary>
        public const string VolumeVbS = "volumeVbS";

        /// <summary>
        /// VolumeVbT
        /// </summary>
        public const string VolumeVbT = "volumeVbT";

        /// <summary>
        /// VolumeVerr
        /// </summary>
        public const string VolumeVerr = "volumeVerr";

        /// <summary>
        /// exDatAGCUnit (Unit) - Archive
        /// </summary>
        public const string exDatAGCUnit = "exDatAGCUnit";

        /// <summary>
        /// exDatAGCVal (Value) - Archive
        /// </summary>
        public const string exDatAGCVal = "exDatAGCVal";

        /// <summary>
        /// AdjustParameter
        /// </summary>
        public const string exDatAdjustParameter = "exDatAdjustParameter";

        /// <summary>
        /// AllParameter
        /// </summary>
        public const string exDatAllParameter = "exDatAllParameter";

        /// <summary>
        /// exDatArchiveStatus - Archive
        /// </summary>
        public const string exDatArchiveStatus = "exDatArchiveStatus";

        /// <summary>
        /// exDatBuild - Archive
        /// </summary>
        public const string exDatBuild = "exDatBuild";

        /// <summary>
        /// exDatCRC - Archive
        /// </summary>
        public const string exDatCRC = "exDatCRC"; 

        /// <summary>
        /// CustomerParameter
        /// </summary>
        public const string exDatCustomerParameter = "exDatCustomerParameter";

        /// <summary>
        /// exDatDSOSUnit (Unit) - Archive
        /// </summary>
        public const string exDatDSOSUnit = "exDatDSOSUnit";

        /// <summary>
        /// exDatDSOSVal (Value) - Archive
        /// </summary>
        public const string exDatDSOSVal = "exDatDSOSVal";

        /// <summary>
        /// exDatDVOGUnit (Unit) - Archive
        /// </summary>
        public const string exDatDVOGUnit = "exDatDVOGUnit";

        /// <summary>
        /// exDatDVOGVal (Value) - Archive
        /// </summary>
        public const string exDatDVOGVal = "exDatDVOGVal";

        /// <summary>
        /// exDatEVCStatus - Archive
        /// </summary>
        public const string exDatEVCStatus = "exDatEVCStatus";

        /// <summary>
        /// exDatEventMenmoryStatus - Archive
        /// </summary>
        public const string exDatEventMenmoryStatus = "exDatEventMenmoryStatus";

        /// <summary>
        /// FactoryParameter
        /// </summary>
        public const string exDatFactoryParameter = "exDatFactoryParameter";

        /// <summary>
        /// IDParameter
        /// </summary>
        public const string exDatIDParameter = "exDatIDParameter";

        /// <summary>
        /// exDatLastRegistration - Archive
        /// </summary>
        public const string exDatLastRegistration = "exDatLastRegistration";

        /// <summary>
        /// exDatNewVersion - Archive
        /// </summary>
        public const string exDatNewVersion = "exDatNewVersion"; 
        /// <summary>
        /// exDatOldVersion - Archive
        /// </summary>
        public const string exDatOldVersion = "exDatOldVersion"; 

        /// <summary>
        /// exDatPressureUnit (Unit) - Archive
        /// </summary>
        public const string exDatPressureUnit = "exDatPUnit";

        /// <summary>
        /// exDatPressureValue (Value) - Archive
        /// </summary>
        public const string exDatPressureValue = "exDatPVal";

        /// <summary>
        /// exDatParameterStatus - Archive
        /// </summary>
        public const string exDatParameterStatus = "exDatParameterStatus";

        /// <summary>
        /// exDatPressureStatus - Archive
        /// </summary>
        public const string exDatPressureStatus = "exDatPressureStatus";

        /// <summary>
        /// exDatQStatus - Archive
        /// </summary>
        public const string exDatQStatus = "exDatQStatus";

        /// <summary>
        /// exDatQUnit (Unit) - Archive
        /// </summary>
        public const string exDatQUnit = "exDatQUnit";

        /// <summary>
        /// exDatQVal (Value) - Archive
        /// </summary>
        public const string exDatQVal = "exDatQVal";

        /// <summary>
        /// exDatSNRUnit (Unit) - Archive
        /// </summary>
        public const string exDatSNRUnit = "exDatSNRUnit";

        /// <summary>
        /// exDatSNRVal (Value) - Archive
        /// </summary>
        public const string exDatSNRVal = "exDatSNRVal";

        /// <summary>
        /// exDatSOSUnit (Unit) - Archive
        /// </summary>
        public const string exDatSOSUnit = "exDatSOSUnit";

        /// <summary>
        /// exDatSOSVal (Value) - Archive
        /// </summary>
        public const string exDatSOSVal = "exDatSOSVal";

        /// <summary>
        /// exDatTemperatureUnit (Unit) - Archive
        /// </summary>
        public const string exDatTemperatureUnit = "exDatTUnit";

        /// <summary>
        /// exDatTemperatureValue (Value) - Archive
        /// </summary>
        public const string exDatTemperatureValue = "exDatTVal";

        /// <summary>
        /// exDatTemparatureStatus - Archive
        /// </summary>
        public const string exDatTemparatureStatus = "exDatTemparatureStatus";

        #region Entry counter reset

        /// <summary>
        /// CounterSet
        /// </summary>
        public const string CounterSet = "entryCounterSet";
        #endregion

    }
}
