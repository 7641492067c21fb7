/*
 * Lets the user view and set the device clock and timezone. The provider reads time and date
 * continuously and the timezone once; all three ValueInfo objects go into writeValues and drive
 * the change flags. Date and time are set by computing a Unix timestamp and writing only
 * REG_RTC_TIMESTAMP. That timestamp comes from a given local time plus offset, from a UTC time, or
 * from the PC clock. The timezone reaches the device through CommitChanges when edited, or
 * directly through SetDeviceTimezone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    public class SystemSettingsDateTimeViewModel : ViewModelBase
    {
        #region Fields

        private DataProvider dataProvider;
        /// <summary>
        /// Time and date are read continuously, unlike the timezone, which is read once.
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>
                                                                {
                                                                    RegKey.REG_RTC_TIME,
                                                                    RegKey.REG_RTC_DATE,
                                                                };

        private readonly IList<string> readOnceKeys = new List<string>
                                                          {
                                                              RegKey.REG_RTC_TIMEZONE
                                                          };

        /// <summary>
        /// Holds all three clock values, so an edited time or date also makes
        /// ContainsUnwrittenChanges true, though CommitChanges sends neither to the device.
        /// </summary>
        private readonly IList<ValueInfo> writeValues = new List<ValueInfo>();
        private Domain.BusinessLogic.Meter.Contracts.IMeter meter;

        #endregion

        #region Constructor

        /// <summary>
        /// Default ctor refreshing meter data
        /// </summary>
        public SystemSettingsDateTimeViewModel()
        {
            dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);

            meter = dataProvider.GetMeter();

            FillDataObjects();
        }

        #endregion

        #region Interface

        public override bool ContainsWritableValues
        {
            get { return writeValues.Any(valueInfo => valueInfo.IsWritable); }
        }

        public override bool ContainsUnwrittenChanges
        {
            get { return writeValues.Any(valueInfo => valueInfo.HasChanged()); }
        }

        #region Properties

        public ValueInfo RtcDate { get; set; }

        public ValueInfo RtcTime { get; set; }

        public ValueInfo RtcTimezone { get; set; }

        #endregion

        public override void CommitChanges()
        {
            // Date and time are written through SetDeviceDatetime; only an edited timezone goes to
            // the device here.
            var timezoneChanged = RtcTimezone.HasChanged();
            // HasChanged was captured before these Save calls, so the timezone check sees the edit
            // as it stood before saving.
            RtcDate.Save();
            RtcTime.Save();
            RtcTimezone.Save();
            if (timezoneChanged)
            {
                WriteTimezone();
            }
        }

        public void SetDeviceDatetime(DateTime datetime, int timezoneOffset)
        {
            // The offset is in hours and is subtracted to reach UTC: 12:00 with offset 2 becomes
            // 10:00, and with offset -5 it becomes 17:00.
            SetDeviceDatetimeUtc(datetime.AddHours(-timezoneOffset));
        }

        public void SetDeviceDatetimeUtc(DateTime datetime)
        {
            // Counts from 1970-01-01; DateTime subtraction ignores Kind, so the argument is taken
            // as UTC as it stands.
            var t = (datetime - new DateTime(1970, 1, 1));
            // The cast drops fractional seconds: for 1970-01-02 00:00:30.7 the timestamp is 86430.
            var timestamp = (uint)t.TotalSeconds;

            // The timestamp is stored in the meter's value collection first and then written by
            // key; the date and time registers are not written themselves.
            meter.Values[RegKey.REG_RTC_TIMESTAMP].Value = timestamp;
            WriteDateAndTimeValues();
        }

        public void SetDeviceTimezone()
        {
            // Save runs before the write, as in CommitChanges, but here the timezone is written
            // even when unchanged.
            RtcTimezone.Save();
            WriteTimezone();
        }

        public void SynchronizeDateAndTimeWithPc()
        {
            // The PC's local clock is converted to UTC, so no timezone offset is applied.
            SetDeviceDatetimeUtc(DateTime.Now.ToUniversalTime());
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Instantiates value wrappers from data provider.
        /// </summary>
        private void FillDataObjects()
        {

            RtcTime = dataProvider.GetMeterValue(RegKey.REG_RTC_TIME);
            RtcDate = dataProvider.GetMeterValue(RegKey.REG_RTC_DATE);
            RtcTimezone = dataProvider.GetMeterValue(RegKey.REG_RTC_TIMEZONE);

            writeValues.Add(RtcTime);
            writeValues.Add(RtcDate);
            writeValues.Add(RtcTimezone);
        }

        private void WriteDateAndTimeValues()
        {
            meter.WriteValues(new List<string> { RegKey.REG_RTC_TIMESTAMP });
        }

        private void WriteTimezone()
        {
            meter.WriteValues(new List<string> { RegKey.REG_RTC_TIMEZONE });
        }

        public override void StartDataBinding(string userStoryName)
        {
            dataProvider.StartDataBinding(userStoryName);
        }

        #endregion
    }
}
