/*
 * A WPF binding converter that shows integers as uppercase hexadecimal text and turns hexadecimal
 * text back into an int.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    public class DecToHexConverter : IValueConverter
    {
        public static string DecToHex(object value)
        {
            if (null != value)
            {
                // The value's string form is read as a decimal integer, so 255 or "255" becomes
                // "FF"; text that is not a decimal integer throws FormatException.
                return int.Parse(value.ToString(), NumberStyles.Integer).ToString("X");
            }
            return null;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DecToHex(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hex digits are expected without a prefix, so "FF" gives 255.
            return int.Parse(value.ToString(), NumberStyles.HexNumber);
        }
    }
}
