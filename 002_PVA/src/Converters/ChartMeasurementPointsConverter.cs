/*
 * Prepares measured I-V points for a chart by putting a new first point at V = 0 that carries the
 * current of the lowest-voltage measured point. The conversion runs one way only.
 */
using KivaCore.Equipment.Mh;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PVA.Converters
{
    [ValueConversion(typeof (MhMeasurement.MeasurementPoint[]), typeof (MhMeasurement.MeasurementPoint[]))]
    class ChartMeasurementPointsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var points = value as MhMeasurement.MeasurementPoint[];
            if (points == null || points.Length == 0)
                return new MhMeasurement.MeasurementPoint[] {};

            var newPoints = new MhMeasurement.MeasurementPoint[points.Length + 1];
            Array.Copy(points, 0, newPoints, 1, points.Length);

            // With V set to Double.MaxValue, the scan keeps the earliest point with the lowest V,
            // and that point's V is then zeroed. For example, (8.1 A, 0.4 V), (8.0 A, 1.2 V) gets
            // a leading (8.1 A, 0 V).
            newPoints[0].I = 0;
            newPoints[0].V = Double.MaxValue;
            Array.ForEach(newPoints, point => { if (point.V < newPoints[0].V) newPoints[0] = point; });
            newPoints[0].V = 0;
            return newPoints;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
