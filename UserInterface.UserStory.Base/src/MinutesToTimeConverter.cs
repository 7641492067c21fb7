using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// Shows a number of minutes as "hh:mm" (90 as "01:30") and reads "h:mm" back as minutes. Text
    /// that is no such time is refused.
    /// </summary>
    public class MinutesToTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            int minutes = System.Convert.ToInt32(value, culture);
            return string.Format("{0:00}:{1:00}", minutes / 60, minutes % 60);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string[] parts = (value ?? string.Empty).ToString().Split(':');
            int hours;
            int minutes;

            if (parts.Length != 2 || !int.TryParse(parts[0], out hours) || !int.TryParse(parts[1], out minutes) || hours < 0 || minutes < 0 || minutes > 59)
            {
                return DependencyProperty.UnsetValue;
            }

            return hours * 60 + minutes;
        }
    }
}
