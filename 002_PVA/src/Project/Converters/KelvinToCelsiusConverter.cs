using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using KivaCore.Physics;

namespace PVA.Project.Converters
{
    /// <summary>
    /// Shows a temperature held in kelvin as degC text, and takes degC text back to kelvin; text
    /// that is no number is not taken.
    /// </summary>
    internal class KelvinToCelsiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PhysicsConverter.KelvinToCelcius((double)value).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double celsius;
            if (!double.TryParse((string)value, NumberStyles.Float, culture, out celsius))
                return DependencyProperty.UnsetValue;
            return celsius + PhysicsConverter.ZeroCelsiusInKelvin;
        }
    }
}
