/*
 * Turns an integer firmware version into dotted major.minor.revision text for WPF bindings, with
 * minor and revision padded to two digits; conversion back returns the value unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    public class FirmwareVersionConverter : IValueConverter
    {
        // formats the firmwareversion like 1.21.13
        public static string FormatFirmwareversion(int firmwareVersion)
        {
            // Example: 12113 gives major 1, minor 21 and revision 13.
            var major = firmwareVersion / 10000;
            var minor = (firmwareVersion - (major * 10000)) / 100;
            var revision = firmwareVersion - (major * 10000) - (minor * 100);
            return String.Format("{0}.{1:D02}.{2:D02}", major, minor, revision);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value yields the zero version text.
            var formattedVersionString = "0.00.00";
            if (value != null)
            {
                    // Goes through a string, so any value whose text is an integer converts.
                    formattedVersionString = FormatFirmwareversion(System.Convert.ToInt32(System.Convert.ToString(value)));
            }
            return formattedVersionString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
