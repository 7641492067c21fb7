using System.Collections.Generic;
using System.Linq;

using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    /// <summary>
    /// ViewModel for the parameter change report
    /// </summary>
    public class ParameterChangeReportViewModel : ViewModelContainerBase
    {
        /// <summary>
        /// Provider for meter data
        /// </summary>
        private readonly DataProvider dataProvider;

        /// <summary>
        /// Business object - meter
        /// </summary>
        private Domain.BusinessLogic.Meter.Contracts.IMeter meter;
        /// <summary>
        /// These strings are offered as choices in the view. GenerateReport takes the chosen value
        /// as a plain string, so the texts here must match what callers pass in.
        /// </summary>
        private List<string> parameterTypes = new List<string>{"AllParameters", "Custody"};
        private List<string> parametersSelection = new List<string> { "AllParameters", "ChangedParameters" };

        /// <summary>
        /// List of Strings for data access on meter
        /// </summary>
        private List<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// List of Strings for data access on meter
        /// </summary>
        private List<string> readOnceKeys = new List<string>
                                                {
                                                    RegKey.REG_DEVICE_TYPE, 
                                                    RegKey.REG_RTC_DATE, 
                                                    RegKey.REG_RTC_TIME, 
                                                    RegKey.REG_DEVICE_SERIAL, 
                                                    RegKey.REG_DEVICE_TYPE, 
                                                    RegKey.REG_DEVICE_TYPEKEY, 
                                                    RegKey.REG_FIRMWARE_CRC, 
                                                    RegKey.REG_FIRMWARE_VERSION, 
                                                    RegKey.REG_MEROLOGY_CRC, 
                                                    RegKey.REG_PARAMETER_CRC_ADJUST
                                                };

        /// <summary>
        /// Dieses ist der ParameterChangeReport ViewModel Constructor.
        /// </summary>
        public ParameterChangeReportViewModel()
        {
            // This constructor makes no design-mode check, so the designer also builds a
            // DataProvider and asks it for the meter.
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
            this.meter = this.dataProvider.GetMeter();
        }

        /// <summary>
        /// Gets or sets the RTCDate
        /// </summary>
        public ValueInfo RtcDate { get; set; }
        /// <summary>
        /// Gets or sets the RTCTime
        /// </summary>
        public ValueInfo RtcTime { get; set; }
        /// <summary>
        /// Gets or sets the DeviceSerial
        /// </summary>
        public ValueInfo DeviceSerial { get; set; }
        /// <summary>
        /// Gets or sets the DeviceType
        /// </summary>
        public ValueInfo DeviceType { get; set; }
        /// <summary>
        /// Gets or sets the DeviceTypeKey
        /// </summary>
        public ValueInfo DeviceTypeKey { get; set; }
        /// <summary>
        /// Gets or sets the FirmwareCRC
        /// </summary>
        public ValueInfo FirmwareCRC { get; set; }
        /// <summary>
        /// Gets or sets the FirmwareVersion
        /// </summary>
        public ValueInfo FirmwareVersion { get; set; }
        /// <summary>
        /// Gets or sets the MerologyCrc
        /// </summary>
        public ValueInfo MerologyCRC { get; set; }
        /// <summary>
        /// Gets or sets the ParameterCrcAdjust
        /// </summary>
        public ValueInfo ParameterAdjustCRC { get; set; }

        public IList<string> ParameterTypes
        {
            get
            {
                return this.parameterTypes;
            }
        }

        public IList<string> ParametersSelection
        {
            get
            {
                return this.parametersSelection;
            }
        }

        public void GenerateReport(string parameterType, string parameterSelection, string session, string parameterFile)
        {
            // The result is one bool per meter value that tells whether its section is "USER" or
            // "ID"; values are not filtered. ToUpper throws if a ParameterSection is null.
            var FormParameters = this.meter.Values.Select(x => x.ParameterSection.ToUpper() == "USER" || x.ParameterSection.ToUpper() == "ID").ToList();
        }

        /// <summary>
        /// Do CommonInitialization and start the data binding.
        /// </summary>
        public override void StartDataBinding(string userStoryName)
        {
            // The base initialization runs first, then the provider starts binding, and the values
            // are read last. The properties stay null until this method has run.
            base.StartDataBinding(userStoryName);

            this.dataProvider.StartDataBinding(userStoryName);

            this.FillDataObjects();
        }

        /// <summary>
        /// Fills the data objects.
        /// </summary>
        private void FillDataObjects()
        {
            // The properties are assigned without change notification, so bindings made before
            // this call do not see the new values.
            this.RtcDate = this.dataProvider.GetMeterValue(RegKey.REG_RTC_DATE);
            this.RtcTime = this.dataProvider.GetMeterValue(RegKey.REG_RTC_TIME);
            this.DeviceSerial = this.dataProvider.GetMeterValue(RegKey.REG_DEVICE_SERIAL);
            this.DeviceType = this.dataProvider.GetMeterValue(RegKey.REG_DEVICE_TYPE);
            this.DeviceTypeKey = this.dataProvider.GetMeterValue(RegKey.REG_DEVICE_TYPEKEY);
            this.FirmwareVersion = this.dataProvider.GetMeterValue(RegKey.REG_FIRMWARE_VERSION);
            this.FirmwareCRC = this.dataProvider.GetMeterValue(RegKey.REG_FIRMWARE_CRC);
            this.MerologyCRC = this.dataProvider.GetMeterValue(RegKey.REG_MEROLOGY_CRC);
            this.ParameterAdjustCRC = this.dataProvider.GetMeterValue(RegKey.REG_PARAMETER_CRC_ADJUST);
        }
    }
}
