using System.Collections.Generic;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// The meter values of the calibration report headers, read once when the report is built
    /// (the header part of the parameter change report's view model).
    /// </summary>
    public class CalibrationReportHeaderViewModel : ViewModelContainerBase
    {
        private readonly DataProvider dataProvider;

        private readonly List<string> readOnceKeys = new List<string>
        {
            RegKey.REG_DEVICE_SERIAL,
            RegKey.REG_DEVICE_TYPEKEY,
            RegKey.REG_FIRMWARE_VERSION,
            RegKey.REG_FIRMWARE_CRC,
            RegKey.REG_MEROLOGY_CRC,
            RegKey.REG_PARAMETER_CRC_ADJUST,
            RegKey.REG_RTC_DATE,
            RegKey.REG_RTC_TIME
        };

        public CalibrationReportHeaderViewModel()
        {
            dataProvider = new DataProvider(readOnceKeys, new List<string>());
        }

        public ValueInfo DeviceSerial { get; set; }

        public DeviceTypeKey DeviceTypeDecoded { get; set; }

        public ValueInfo DeviceTypeKey { get; set; }

        public ValueInfo FirmwareCRC { get; set; }

        public ValueInfo FirmwareVersion { get; set; }

        public ValueInfo MetrologyCRC { get; set; }

        public ValueInfo ParameterAdjustCRC { get; set; }

        public ValueInfo RtcDate { get; set; }

        public ValueInfo RtcTime { get; set; }

        /// <summary>
        /// Reads the values; they stay null until this has run.
        /// </summary>
        public override void StartDataBinding(string userStoryName)
        {
            base.StartDataBinding(userStoryName);
            FinalizeDataBinding();
            dataProvider.StartDataBinding(userStoryName);

            DeviceSerial = dataProvider.GetMeterValue(RegKey.REG_DEVICE_SERIAL);
            DeviceTypeKey = dataProvider.GetMeterValue(RegKey.REG_DEVICE_TYPEKEY);
            FirmwareVersion = dataProvider.GetMeterValue(RegKey.REG_FIRMWARE_VERSION);
            FirmwareCRC = dataProvider.GetMeterValue(RegKey.REG_FIRMWARE_CRC);
            ParameterAdjustCRC = dataProvider.GetMeterValue(RegKey.REG_PARAMETER_CRC_ADJUST);
            MetrologyCRC = dataProvider.GetMeterValue(RegKey.REG_MEROLOGY_CRC);
            RtcDate = dataProvider.GetMeterValue(RegKey.REG_RTC_DATE);
            RtcTime = dataProvider.GetMeterValue(RegKey.REG_RTC_TIME);
            DeviceTypeDecoded = dataProvider.GetMeter().GetCacheDeviceTypeKey();
        }
    }
}
