using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PVA.PvDesignTree;

namespace PVA.Converters
{
	/// <summary>
	/// InverterDescriptionToVisibilityConverter
	/// </summary>
	internal class InverterDescriptionToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any other source type, or null, is treated as no description and gives false.
			var inverterDescription = value as List<ValueDescription>;
			bool isVisible = IsVisible(inverterDescription);

			// A parameter of "!" inverts the result; the cast throws if the parameter is a
			// non-string.
			if ((string)parameter == "!")
				isVisible = !isVisible;

			return isVisible ? Visibility.Visible : Visibility.Collapsed;
		}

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
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only; a two-way binding will throw.
			throw new NotImplementedException();
		}

		/// <summary>
		/// Determines whether the specified inverter description is visible.
		/// </summary>
		/// <param name="inverterDescription">
		/// The inverter description.
		/// </param>
		/// <returns>
		/// Whether or not the inverter description is visible.
		/// </returns>
		private bool IsVisible(List<ValueDescription> inverterDescription)
		{
			// Visible only when the list is non-empty and no entry has a value.
			if (inverterDescription == null || inverterDescription.Count == 0)
				return false;

			// For example, three entries all without a value give Visible; one filled entry gives
			// Collapsed.
			foreach (var value in inverterDescription)
			{
				if (value.HasValue)
					return false;
			}

			return true;
		}
	}
}
