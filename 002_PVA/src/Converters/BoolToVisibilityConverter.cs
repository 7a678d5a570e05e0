using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PVA.Converters
{
	/// <summary>
	/// BoolToVisibilityConverter class definition.
	/// </summary>
	[ValueConversion(typeof(bool?), typeof(Visibility))]
	internal class BoolToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Converts the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>Converted value</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DoConvert(value, targetType, parameter as string, culture);
		}

		/// <summary>
		/// Converts back.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>Converted value.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DoConvert(value, targetType, parameter as string, culture);
		}

		private object DoConvert(object value, Type targetType, string parameter, CultureInfo culture)
		{
			// A parameter starting with "!" inverts; one containing "Collapsed" selects Collapsed
			// over Hidden.
			var invert = parameter != null && parameter.StartsWith("!");

			if (targetType == typeof(bool))
			{
				if (value == null)
				{
					return false;
				}

				// Throws if the value is not a Visibility.
				var visibility = (Visibility)value;
				return invert ^ (visibility == Visibility.Visible);
			}

			if (targetType == typeof(Visibility))
			{
				var hiddenOrCollapsed = Visibility.Hidden;
				if (parameter != null && parameter.Contains("Collapsed"))
				{
					hiddenOrCollapsed = Visibility.Collapsed;
				}

				// For example, true with "!Collapsed" gives Collapsed, and null with no parameter
				// gives Hidden.
				return invert != (value != null && (bool)value) ? Visibility.Visible : hiddenOrCollapsed;
			}

			// Only bool and Visibility targets are handled; a bool? target lands here.
			throw new NotSupportedException();
		}
	}
}
