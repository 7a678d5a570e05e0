/*
 * Returns the opposite visibility of ModuleToVisibilityConverter for the same value and parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using KivaCore.PvEquipmentDatabase;

namespace PVA.Converters
{
    [ValueConversion(typeof(ModuleDefinition), typeof(Visibility))]
    public class ModuleToVisibilityInvertConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IValueConverter visConv = new ModuleToVisibilityConverter();
            var model = (Visibility)visConv.Convert(value, targetType, parameter, culture);
            // Every case the base converter collapses becomes Visible, so a null value or an
            // unknown parameter shows the bound element, while Visible becomes Collapsed.
            return model == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
