/*
 * Multi-value converter that turns an auto-fill button's visibility and an alignment margin into a
 * field's left margin.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PVA.Project.Converters
{
    internal class AutoFillFieldMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The values must be a Visibility followed by a Thickness; unboxing anything else
            // throws.
            var autoFillButtonVisibility = (Visibility)values[0];
            var alignmentMargin = (Thickness)values[1];

            if (autoFillButtonVisibility == Visibility.Collapsed)
                return new Thickness(0);
            
            const int buttonWidth = 35;
            // With alignment left 10 and the button Visible or Hidden, the result is a left margin
            // of 10 + 35 + 5 = 50.
            return new Thickness(alignmentMargin.Left + buttonWidth + 5, 0, 0, 0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
