/*
 * Maps a module definition to Visibility. A panel is shown only when the sub-definition named by
 * the converter parameter exists and holds at least one non-null value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using KivaCore.PvEquipmentDatabase;

namespace PVA.Converters
{
    [ValueConversion(typeof(ModuleDefinition), typeof(Visibility))]
    public class ModuleToVisibilityConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var module = value as ModuleDefinition;
            // Each of these inputs yields Collapsed: a null or non-module value, a missing or
            // non-string parameter, or any parameter other than the three names in the switch.
            if (module == null)
                return Visibility.Collapsed;

            var paramStrings = parameter as string;
            if (paramStrings == null)
                return Visibility.Collapsed;

            var ret = false;

            // For example, parameter "FiveParameter" with a FiveParameterDefinition that has some
            // non-null value gives Visible; the same definition with every value null gives
            // Collapsed.
            switch (paramStrings)
            {
                case "Sandia":
                    ret = module.SandiaDefinition != null && module.SandiaDefinition.HasAtLeastOneNotNullValue();
                    break;
                case "FiveParameter":
                    ret = module.FiveParameterDefinition != null && module.FiveParameterDefinition.HasAtLeastOneNotNullValue();
                    break;
                case "Simple":
                    ret = module.SimpleDefinition != null && module.SimpleDefinition.HasAtLeastOneNotNullValue();
                    break;
            }
           
            return ret ? Visibility.Visible : Visibility.Collapsed;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
