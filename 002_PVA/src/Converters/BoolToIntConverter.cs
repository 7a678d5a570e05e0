using System;
using System.Windows.Data;

namespace PVA.Converters
{
    /// <summary>
    /// A true value gives the integer in the parameter. False, null, a non-bool value, a missing
    /// parameter or an unparsable one all give 0.
    /// </summary>
    [ValueConversion(typeof(Nullable<Boolean>), typeof(Int32))]
    internal class BoolToIntConverter : IValueConverter
    {
        #region IValueConverter Members

        ///<param name="value">The value produced by the binding source.</param>
        ///<param name="targetType">The type of the binding target property.</param>
        ///<param name="parameter">The converter parameter to use.</param>
        ///<param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool) || (bool)value == false)
                return 0;

            string stringVal = parameter as string;

            if (stringVal == null)
                return 0;

            // Parse as int
            int result;
            // This uses the current thread culture's number format. For example, parameter "12"
            // gives 12 and "abc" gives 0.
            bool success = int.TryParse(stringVal, out result);

            return success ? result : 0;
        }

        ///<param name="value">The value that is produced by the binding target.</param>
        ///<param name="targetType">The type to convert to.</param>
        ///<param name="parameter">The converter parameter to use.</param>
        ///<param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
