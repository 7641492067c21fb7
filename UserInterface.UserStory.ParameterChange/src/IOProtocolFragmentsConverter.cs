/*
 * Splits a serial protocol string such as "8N1" into one-character fragments for a WPF binding,
 * where the binding parameter picks the fragment; for "7E2" and "ParityBit" the result is "E". Any
 * failure returns the input value instead of a fragment, and ConvertBack passes values through
 * unchanged.
 */
using System;
using System.Windows.Data;
using Norvatec.FlowGate500.Infrastructure.Trace;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    public class IOProtocolFragmentsConverter : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value throws here.
            string protocolString = value.ToString();
            // For strings shorter than two characters, empty ones included, both the string read
            // below and the fallback return value become "8N1".
            if (protocolString.Length < 2)
            {
                value = protocolString = "8N1";
            }

            try
            {
                // A null parameter also throws here, and the catch below turns that into a return
                // of value.
                switch (parameter.ToString())
                {
                    case "DataBits":
                        {
                            return protocolString.Substring(0, 1);
                        }
                    case "ParityBit":
                        {
                            return protocolString.Substring(1, 1);
                        }
                    case "StopBit":
                        {
                            return protocolString.Substring(2, 1);
                        }
                    default:
                        break;
                }
                // Reached only for a parameter other than the three names handled above.
                throw new NotSupportedException("ProtocolFragmentsConverter parameter must not be empty.");
            }
            catch
            {
                // Catches every exception from the try block, so a two-character string asked for
                // "StopBit" comes back whole.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion Methods
    }
}
