/*
 * ValueInfo is validated on its own, without an owner, and then used through a DataProvider
 * connected to the meter on a virtual cable. The DataProvider test puts the meter into the static
 * UserSession.ConnectedMeter before it builds the provider. After the edit is written, the value
 * is read back from the device, the meter's values, the editor and a new provider. Its finally
 * block clears the session before the meter is disposed.
 */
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
    [Collection("AppSettings")]
    public class DataProviderTests
    {
        [Fact]
        public void ValueInfo_RefusesValuesOutOfRangeOrTooLong()
        {
            // With Min 10 and Max 3600, "3601" is one too high, "9" is one too low and "ten" does
            // not parse as a double.
            var number = new ValueInfo(null) { Type = typeof(double), Min = 10, Max = 3600 };
            number.Value = "3601";
            Assert.Equal("VALIDATION_ERROR_VALUE_TOO_HIGH", number["Value"]);
            number.Value = "9";
            Assert.Equal("VALIDATION_ERROR_VALUE_TOO_SMALL", number["Value"]);
            number.Value = "ten";
            Assert.Equal("VALIDATION_ERROR_INVALID_FORMAT", number["Value"]);
            number.Value = "3600";
            // Reading the indexer with the property name gives the error key, or null once the
            // value is valid.
            Assert.Null(number["Value"]);
            Assert.True(number.IsValidValue);

            // A Length of 4 refuses the five-character "abcde" and accepts "abcd".
            var text = new ValueInfo(null) { Type = typeof(string), Length = 4 };
            text.Value = "abcde";
            Assert.Equal("VALIDATION_ERROR_VALUE_TOO_LONG", text["Value"]);
            text.Value = "abcd";
            Assert.Null(text["Value"]);
        }

        /// <summary>
        /// A value read through DataProvider from the meter stand-in, edited as text, written back
        /// and read again: the meter's values and the editor hold the register's type again.
        /// </summary>
        [Fact]
        public void DataProvider_ReadsAValue_AndAChangedValueIsWrittenToTheMeter()
        {
            using var standIn = new MeterStandIn();
            // The meter is not put in a using block, because it must be disposed only after the
            // finally block has cleared UserSession.ConnectedMeter.
            IMeter meter = standIn.ConnectMeter(Users.Operator, "1111");
            try
            {
                // The meter is put into configuration mode before anything is written to it.
                meter.ChangeModeTo(MeterMode.Configuration);
                UserSession.ConnectedMeter = meter;
                string key = RegKey.REG_FLOW_WRN_LIMIT_HI;
                var provider = new DataProvider(new List<string> { key }, new List<string>());
                provider.StartDataBinding("DataProviderTests");

                ValueInfo value = provider.GetMeterValue(key);
                // Here the value comes back as a float (150F) with the register's Max of 10000,
                // not as text.
                Assert.Equal(150F, value.Value);
                Assert.Equal(10000, value.Max);
                Assert.True(value.IsWriteAuthorized);
                // 10001 is one above the register's Max.
                value.Value = "10001";
                Assert.Equal("VALIDATION_ERROR_VALUE_TOO_HIGH", value["Value"]);

                value.Value = "12.5";
                // Save only commits the edit. WriteValues then sends the key to the meter, and the
                // three reads below check the device, the meter's cache and the editor.
                value.Save();
                Assert.True(meter.WriteValues(new List<string> { key }));
                Assert.Equal(12.5F, meter.GetActualValueFromDevice(key));
                Assert.Equal(12.5F, meter.Values[key].Value);
                Assert.Equal(12.5F, value.Value);
                // A new provider reads the written 12.5F as well.
                Assert.Equal(12.5F, new DataProvider(new List<string> { key }, new List<string>()).GetMeterValue(key).Value);
            }
            finally
            {
                // The static session is cleared so later tests in the collection do not see a
                // disposed meter.
                UserSession.ConnectedMeter = null;
                meter.Dispose();
            }
        }
    }
}
