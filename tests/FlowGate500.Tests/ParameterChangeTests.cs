using System;
using System.Collections.Generic;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.Session;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Xunit;

namespace FlowGate500.Tests
{
    /// <summary>
    /// The rules the parameter change screens rest on, through the meter as the program builds it,
    /// against the meter stand-in.
    /// </summary>
    [Collection("AppSettings")]
    public class ParameterChangeTests
    {
        /// <summary>
        /// The user management screen writes REG_ENABLE_USER with bit 0 for Maintenance, 1 for
        /// ServiceTechnician, 2 for NORVATECMaintenance and 3 for Calibration, and lists the users
        /// the meter then offers.
        /// </summary>
        [Fact]
        public void UserEnableBitField_SelectsTheUsersTheMeterOffers()
        {
            using var standIn = new MeterStandIn();
            IMeter meter = standIn.ConnectMeter(Users.AnyOwner, "4444");
            try
            {
                UserSession.ConnectedMeter = meter;
                var provider = new DataProvider(new List<string> { RegKey.REG_ENABLE_USER }, new List<string>());
                provider.StartDataBinding("ParameterChangeTests");
                ValueInfo enableUser = provider.GetMeterValue(RegKey.REG_ENABLE_USER);

                enableUser.Value = (ushort)(1 | 8);
                enableUser.Save();
                Assert.True(meter.WriteValues(new List<string> { RegKey.REG_ENABLE_USER }));

                IList<Users> users = meter.GetAvailableUsers(false);
                Assert.Contains(Users.Maintenance, users);
                Assert.Contains(Users.Calibration, users);
                Assert.DoesNotContain(Users.ServiceTechnician, users);
                Assert.DoesNotContain(Users.NORVATECMaintenance, users);
            }
            finally
            {
                UserSession.ConnectedMeter = null;
                meter.Dispose();
            }
        }

        /// <summary>
        /// The date/time screen writes a local time less its offset in hours as seconds since
        /// 1970 into REG_RTC_TIMESTAMP; the meter's date and time then show that UTC time.
        /// </summary>
        [Fact]
        public void DateTime_WrittenAsTheMetersTimestamp_SetsItsClock()
        {
            using var standIn = new MeterStandIn();
            using IMeter meter = standIn.ConnectMeter(Users.Operator, "1111");

            DateTime utc = new DateTime(2031, 5, 20, 14, 30, 0).AddHours(-2);
            meter.Values[RegKey.REG_RTC_TIMESTAMP].Value = (uint)(utc - new DateTime(1970, 1, 1)).TotalSeconds;
            Assert.True(meter.WriteValues(new List<string> { RegKey.REG_RTC_TIMESTAMP }));

            meter.ReadRegistersFromDeviceToCache(new List<string> { RegKey.REG_RTC_DATE, RegKey.REG_RTC_TIME });
            Assert.InRange((meter.GetCacheMeterDateTime() - utc).TotalSeconds, -2, 5);
        }
    }
}
