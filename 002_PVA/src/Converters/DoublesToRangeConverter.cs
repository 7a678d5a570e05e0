using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PVA.Converters
{
    /// <summary>
    /// Gives a chart axis its upper end (a double) from the value or values bound, for the key
    /// passed as ConverterParameter (AxisRanges). App.xaml keeps two shared instances:
    /// "doublesToRangeConverter" rounds up, "exactDoublesToRangeConverter" (IsExact) does not.
    /// </summary>
    public class DoublesToRangeConverter : IValueConverter, IMultiValueConverter
    {
        private readonly AxisRanges _ranges = new AxisRanges();

        public bool IsExact { get; set; }

        public void SetDefault(string key, double value)
        {
            _ranges.SetDefault(key, value);
        }

        public void SetMinUpperValue(string key, double value)
        {
            _ranges.SetMinUpperValue(key, value);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _ranges.GetUpperValue(parameter as string, new[] { value }, IsExact);
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return _ranges.GetUpperValue(parameter as string, values, IsExact);
        }

        /// <summary>
        /// One-way: nothing is written back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return targetTypes.Select(t => Binding.DoNothing).ToArray();
        }
    }
}
