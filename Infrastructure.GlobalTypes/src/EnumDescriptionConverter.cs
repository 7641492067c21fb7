/*
 * Turns a bound value into display text for WPF. It looks up the field named by the value's
 * ToString and returns that field's DescriptionAttribute text, falling back to ToString;
 * ConvertBack is not supported.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace Norvatec.FlowGate500.Infrastructure.GlobalTypes
{
    /// <summary>
    /// Shows an enum member as the text of its Description attribute.
    /// </summary>
    public class EnumDescriptionConverter : IValueConverter
    {
        protected string TryGetEnumDescription(object value)
        {
            if (value == null)
                return null;
            // A combined flags value or an undefined number yields a name with no matching field,
            // so a null field falls back to the plain text.
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
                return value.ToString();
            // Derived attributes also match, so members marked with IODescriptionAttribute show
            // its text.
            var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? value.ToString() : attribute.Description;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TryGetEnumDescription(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
