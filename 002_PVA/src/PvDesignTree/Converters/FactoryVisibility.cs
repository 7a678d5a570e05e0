/*
 * Maps a manufacturer mode to visibility, so that only Factory shows the bound element and every
 * other mode collapses it.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace PVA.PvDesignTree.Converters
{
    public class FactoryVisibility : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct cast throws on null or on a value of any other type, so the binding
            // source must yield a ManufacturerModeType.
            ManufacturerModeType mode = (ManufacturerModeType)value;
            if (mode == ManufacturerModeType.Factory)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
