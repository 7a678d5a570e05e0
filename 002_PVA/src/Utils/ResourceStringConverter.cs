using System;
using System.Globalization;
using System.Windows.Data;
using ManagedLocale;

namespace PVA.Utils
{
    /// <summary>
    /// Shows a bound key such as "PVA:Resources:IDS_Ok" as its localized text. Any other string
    /// names no text, so Locale gives it back unchanged.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class ResourceStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Locale.LoadString(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
