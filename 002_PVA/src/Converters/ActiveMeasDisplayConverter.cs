/*
 * Builds the active-measurement status text from the application controller's shared state and
 * ignores the bound values. It checks, in order, for a loaded project, then for a snapshot and an
 * active measurement, then for a non-empty status. It returns a localized message at the first
 * check that fails. Binding back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ManagedLocale;

namespace PVA.Converters
{
    public class ActiveMeasDisplayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (App.Current.Controller.PvaPcProjectZip == null)
            {
                return Locale.LoadString("PVA:Resources:IDS_NoProjectLoaded");
            }

            if ((App.Current.Controller.Measurement.CurrentMeasurementSnapshot == null) ||
                (App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement == null))
            {
                return Locale.LoadString("PVA:Resources:IDS_NoMeasurement");
            }

            string measurementStatus = App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurementStatus;
            // A null or empty status is shown as the measuring message with the annotation text
            // appended.
            if (string.IsNullOrEmpty(measurementStatus))
            {
                return Locale.LoadString("PVA:Resources:IDS_StatusMeasuring") + Locale.LoadString("PVA:Resources:IDS_OpensWindowAnnotation");
            }

            return measurementStatus;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
