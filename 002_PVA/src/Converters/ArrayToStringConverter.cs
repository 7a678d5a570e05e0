/*
 * Formats any array as one string for one-way data binding, joining each element's ToString with
 * the binding parameter as separator; a null or non-array value gives an empty string.
 */
using System;
using System.Windows.Data;

namespace PVA.Converters
{
    [ValueConversion( typeof( Array ), typeof( String ) )]
    class ArrayToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            string separator = parameter as string;
            Array arr = value as Array;
            if ( arr == null )
            {
                return "";
            }

            string[] arr2 = new string[arr.Length];
            for ( int i = 0; i < arr.Length; i++ )
            {
                arr2[i] = arr.GetValue( i ).ToString();
            }
            // A null separator joins with nothing, so { 1, 2, 3 } gives "123", while the parameter
            // ", " gives "1, 2, 3".
            return String.Join( separator, arr2 );
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
