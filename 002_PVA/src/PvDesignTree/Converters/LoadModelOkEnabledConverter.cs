/*
 * Returns true when the selection for the current mode exists: with values[0] as the mode, Custom
 * needs a non-null values[2] and every other mode a non-null values[1].
 */
using System;
using System.Windows.Data;

namespace PVA.PvDesignTree.Converters
{
    class LoadModelOkEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ManufacturerModeType mode = (ManufacturerModeType)values[0];
            if (mode == ManufacturerModeType.Custom)
                return values[2] != null;
            else 
                return values[1] != null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
