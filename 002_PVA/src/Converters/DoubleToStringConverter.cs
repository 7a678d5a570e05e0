/*
 * Turns a nullable double into text for a binding and parses text back, using the current culture
 * on both sides. A missing value shows as an empty string, and text that cannot be parsed comes
 * back as null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;

namespace PVA.Converters
{
    [ValueConversion(typeof(double?), typeof(String))]
    internal class DoubleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? dblValue = value as double?;
            if (dblValue.HasValue)
            {
                return dblValue.ToString();
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string stringValue = value as string;
            if (stringValue == null)
            {
                return null;
            }
            try
            {
                return System.Convert.ToDouble(stringValue);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
