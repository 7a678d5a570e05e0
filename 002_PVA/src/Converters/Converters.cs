/*
 * Supplies button text and a visibility from several bound values. The button converter returns
 * the localized Reassign caption only for a measurement already saved to the project file, and the
 * assign-and-save caption otherwise, including when the zip or the measurement is missing. The
 * visibility converter collapses the measure area once a project is selected.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using KivaCore;
using ManagedLocale;
using PVA.Project.ViewModels;

namespace PVA.Converters
{
    internal class SaveReassignButtonNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            PvaPcProjectZip zip = values[0] as PvaPcProjectZip;
            ActiveMeasurement measurement = values[1] as ActiveMeasurement;

            if (zip == null)
                return Locale.LoadString("PVA:Resources:IDS_AssignAndSave");

            if (measurement == null)
                return Locale.LoadString("PVA:Resources:IDS_AssignAndSave");

            // These two checks together send every measurement not yet saved to the project file,
            // assigned or not, to the assign-and-save caption.
            if ((!measurement.IsAssigned()) && (!measurement.IsSavedToProjectFile()))
                return Locale.LoadString("PVA:Resources:IDS_AssignAndSave");

            if ((measurement.IsAssigned()) && !(measurement.IsSavedToProjectFile()))
                return Locale.LoadString("PVA:Resources:IDS_AssignAndSave");            

            return Locale.LoadString("PVA:Resources:IDS_Reassign");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
       
    }

    public class MeasureAreaVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is ignored, and values[1] must be a boxed bool, because unboxing anything
            // else throws.
            bool isProjectSelected = (bool) values[1];
            return isProjectSelected ? Visibility.Collapsed : Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
