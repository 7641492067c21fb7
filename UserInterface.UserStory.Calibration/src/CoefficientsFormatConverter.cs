namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration
{
    #region Using Directives.
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels;
    
    #endregion

	/// <summary>
	/// Converts a float to a string representation
	/// </summary>
	[ValueConversion(typeof(float), typeof(string))]
    public class CoefficientsFormatConverter : IValueConverter
    {
		#region IValueConverter Members

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
		    // Only float values are formatted. Anything else, including null or a double, is
		    // returned unchanged, so a binding to a non-float source shows its default text.
		    return value is float ? PolynomialFormatter.FormatCoefficient( (float)value ) : value;
		}

		/// <summary>
		/// Converting back is not supported.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// Never returns.
		/// </returns>
		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// The converter is for display only. Any TwoWay or OneWayToSource binding that uses it
			// will throw when the target is edited.
			throw new NotSupportedException( );
		}

		#endregion
    }
}
