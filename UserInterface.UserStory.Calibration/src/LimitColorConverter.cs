/*
 * Maps a boolean to a brush for highlighting limits. True gives translucent crimson. False gives
 * the color named by the converter parameter, or white.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration
{
    [ValueConversion(typeof(Brush), typeof(Boolean))]
    public class LimitColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // System.Convert.ToBoolean treats null as false.
            if (System.Convert.ToBoolean(value))
            {
                SolidColorBrush b = new SolidColorBrush(Colors.Crimson);
                b.Opacity = .3;
                return b;
            }

            //else if a color was passed in, split em up and return a brush
            else
            {
                string s = parameter.ToString();
                // A parameter such as "200_230_255" splits into three decimal bytes, giving
                // Color.FromRgb(200, 230, 255). Parts beyond the third are ignored, and each part
                // must fit in 0–255.
                string[] colors = s.Split(new char[] { '_' });

                if (colors.Length > 2)
                {
                    return new SolidColorBrush(Color.FromRgb(System.Convert.ToByte(colors[0]),
                     System.Convert.ToByte(colors[1]), System.Convert.ToByte(colors[2])));
                }

                else
                {
                    // Fewer than three parts fall back to white.
                    return new SolidColorBrush(Colors.White);
                }
            }
        }

        /// <summary>
        /// The inputs are ignored and true is returned.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Never called, just needed for interface declaration
            return true;
        }
    }
}
