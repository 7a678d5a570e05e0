/*
 * Turns a bound boolean into one of three configurable strings for one-way WPF bindings:
 * TrueString, FalseString, or IncorrectValue when the value is not a bool. Each setter passes its
 * text through ParseParam, so a "{LocText key}" literal is looked up through Locale.LoadString
 * once, when the property is set. ConvertBack is not supported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using ManagedLocale;

namespace PVA.Converters
{
    /// <summary>
    /// Converts a boolean nullable to a specified string value.
    /// Defaults to "true" for True values and "false" for False.  
    /// </summary>
    [ValueConversion(typeof(bool?), typeof(string))]
    class BoolToStringConverter : IValueConverter
    {
        string _trueString = "true";
        string _falseString = "false";
        string _incorrectValue = "";

        public string TrueString
        {
            get { return _trueString; }
            set { _trueString = ParseParam(value); }
        }

        public string FalseString
        {
            get { return _falseString; }
            set { _falseString = ParseParam(value); }
        }

        public string IncorrectValue
        {
            get { return _incorrectValue; }
            set { _incorrectValue = ParseParam(value); }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null coming from a bool? source is not a bool here, so it yields IncorrectValue,
            // which is an empty string unless set.
            if (value is bool == false)
            {
                return IncorrectValue;
            }

            if ((bool)value == false)
            {
                return FalseString;
            }

            return TrueString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Example: "{LocText abc}" loses its 9-character prefix and its last character, leaving
        /// "abc" as the key to look up. Any other text is stored as given.
        /// </summary>
        string ParseParam(string value)
        {
            if (value.StartsWith("{LocText ") == false)
                return value;

            value = value.Remove(0, "{LocText ".Length);
            value = value.Remove(value.Length - 1); //eat the }
            return Locale.LoadString(value);
        }
        
    }
}
