using System;
using System.Globalization;
using System.Windows.Data;

namespace PVA.Converters
{
    /// <summary>
    /// A date as text in the format given as ConverterParameter (e.g. 'MM/dd/yyyy hh:mm tt');
    /// anything but a date gives an empty string. App.xaml keeps it under the key
    /// "GalleVan:KivaCore:ABDateToStringConverter".
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
                return string.Empty;
            return ((DateTime)value).ToString(parameter as string, culture);
        }

        /// <summary>
        /// One-way: nothing is written back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
