using static KivaCore.Equipment.Measurement;
using KivaCore.Equipment.Mh;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PVA.Converters
{
    [ValueConversion(typeof(MhMeasurement.MeasurementPoint[]), typeof(MhMeasurement.MeasurementPoint[]))]
    class ChartStcMeasurementPointsConverter : IValueConverter
    {
        #region Private Members

        private readonly ChartMeasurementPointsConverter _measurementPointConverter = new ChartMeasurementPointsConverter();

        #endregion


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sourcePoints = App.Current.Controller.Measurement.MhMeasurement.Points;
            var origPoints = _measurementPointConverter.Convert(sourcePoints, targetType, parameter, culture) as MhMeasurement.MeasurementPoint[];
            var snapshot = value as MeasurementSnapshot;
            var stc = App.Current.Controller.Stc;

            // Without a snapshot or an open project the chart gets no points, even when measured
            // points exist.
            if (snapshot == null || App.Current.Controller.PvaPcProjectZip == null)
            {
                // Return empty set of measurement points.
                return new MhMeasurement.MeasurementPoint[] {};
            }

            // A null quotient falls back to a factor of 1, leaving that axis unscaled. For
            // example, Stc Isc 9 over snapshot Isc 7.5 gives 1.2, so a 6 A point plots at 7.2 A.
            double iScale = ((double?)(stc.Isc / snapshot.Isc)) ?? 1.0;
            double vScale = ((double?)(stc.Voc / snapshot.Voc)) ?? 1.0;

            // normalize points as if e/tc match -- scale I and V linearly.

            for (int i = 0; i < origPoints.Length; i++)
            {
                origPoints[i].I *= iScale;
                origPoints[i].V *= vScale;
            }

            return origPoints;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
