/*
 * Shows the identification data of the connected device (tag, serial numbers, type key, firmware
 * version, date and CRC, metrology CRC) and writes back the two values that may be edited. Outside
 * the designer, the constructor creates a DataProvider over the eight read-once keys, takes its
 * meter and wraps each key in a ValueInfo. Only the device tag and the meter body serial number
 * are also added to writeValues. The two flags and CommitChanges look only at writeValues, so the
 * other six properties are display-only here.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    public class IdentificationDeviceInfoViewModel : ViewModelBase
    {
        #region Fields

        private readonly DataProvider dataProvider ;
        private readonly IMeter meter;
        private readonly IList<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// Each key listed here is fetched once by FillDataObjects; adding a key here alone creates
        /// no property for it.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>
        {
            RegKey.REG_DEVICE_TAG,
            RegKey.REG_DEVICE_SERIAL,
            RegKey.REG_DEVICE_TYPEKEY,
            RegKey.REG_FIRMWARE_VERSION,
            RegKey.REG_FIRMWARE_DATE,
            RegKey.REG_FIRMWARE_CRC,
            RegKey.REG_MEROLOGY_CRC,
            RegKey.REG_METERBODY_SERIAL
        };

        /// <summary>
        /// Receives only the device tag and meter body serial; the other six values are never saved
        /// or written by this class.
        /// </summary>
        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        #endregion

        #region Constructor

        /// <summary>
        /// Default ctor refreshing meter data
        /// </summary>
        public IdentificationDeviceInfoViewModel()
        {

            // In design mode the provider, meter and all ValueInfo properties stay null;
            // writeValues is still an empty list, so both flags return false.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);

                meter = dataProvider.GetMeter();

                FillDataObjects();
            }
        }

        #endregion

        #region Interface

        public override bool ContainsWritableValues
        {
            get { return writeValues.Any(x => x.IsWritable); }
        }

        /// <summary>
        /// Can only report a change for the tag or the meter body serial, the sole members of
        /// writeValues.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            get { return writeValues.Any(x => x.HasChanged()); }
        }

        #region Properties

        public string UserStoryName { get; set; }

        public IValueConverter TestConverter { get; set; }


        public ValueInfo DeviceIdentificationTag { get; set; }

        public ValueInfo FirmwareCRC { get; set; }

        public ValueInfo FirmwareDate { get; set; }

        public ValueInfo FirmwareVersion { get; set; }

        public ValueInfo MetrologyCRC { get; set; }

        public ValueInfo SerialNumber { get; set; }

        public ValueInfo TypeKey { get; set; }

        public ValueInfo MeterBodySerialNumber { get; set; }

        #endregion

        /// <summary>
        /// Keys are chosen before Save runs, from values that are available and changed. Save then
        /// runs on both writable values. WriteValues receives zero, one or two keys; for example,
        /// an edited tag alone yields REG_DEVICE_TAG.
        /// </summary>
        public override void CommitChanges()
        {
            //Filter to only written objects which have changed
            var writeValueIdentifiers = writeValues.Where(x => (x.IsValueInfoAvailable && x.HasChanged()))
                .Select(x => x.Key).ToList();

            //Update Value
            foreach (ValueInfo valueInfo in writeValues)
            {
                valueInfo.Save();
            }

            //Write .
            meter.WriteValues(writeValueIdentifiers);
        }

        public override void StartDataBinding(string userStoryName)
        {
            dataProvider.StartDataBinding(userStoryName);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Instantiates value wrappers from data provider.
        /// </summary>
        private void FillDataObjects()
        {
            // Added to writeValues right after it is fetched; without the Add it would be
            // read-only, since commit and the flags ignore values outside the list.
            DeviceIdentificationTag = dataProvider.GetMeterValue(RegKey.REG_DEVICE_TAG);
            writeValues.Add(DeviceIdentificationTag);

            // Fetched but not added to writeValues, like the type key and firmware values below,
            // so it is never written from here.
            SerialNumber = dataProvider.GetMeterValue(RegKey.REG_DEVICE_SERIAL);

            MeterBodySerialNumber = dataProvider.GetMeterValue(RegKey.REG_METERBODY_SERIAL);
            writeValues.Add(MeterBodySerialNumber);

            TypeKey = dataProvider.GetMeterValue(RegKey.REG_DEVICE_TYPEKEY);

            FirmwareVersion = dataProvider.GetMeterValue(RegKey.REG_FIRMWARE_VERSION);

            FirmwareDate = dataProvider.GetMeterValue(RegKey.REG_FIRMWARE_DATE);

            FirmwareCRC = dataProvider.GetMeterValue(RegKey.REG_FIRMWARE_CRC);

            MetrologyCRC = dataProvider.GetMeterValue(RegKey.REG_MEROLOGY_CRC);

        }

        #endregion
    }
}
