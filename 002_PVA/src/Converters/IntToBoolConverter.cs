/*
 * Turns a bound integer into a bool: nonzero gives true and zero gives false, and the parameter
 * string "True" inverts both. A null or non-int value is treated like zero, so it gives false, or
 * true when inverted.
 */
using System;
using System.Windows.Data;

namespace PVA.Converters
{
    [ValueConversion(typeof(int?), typeof(bool))]
    class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            var inverse = false;
            if (parameter is string && (string)parameter == "True")
                inverse = true;

            if (!(value is int)) 
                return inverse;

            return ((int)value == 0) ? inverse : !inverse;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
