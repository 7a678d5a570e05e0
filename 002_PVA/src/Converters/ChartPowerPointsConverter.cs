using KivaCore.Equipment.Mh;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PVA.Converters
{
    [ValueConversion(typeof(MhMeasurement.MeasurementPoint[]), typeof(Point[]))]
    class ChartPowerPointsConverter : IValueConverter
    {
        /// <summary>
        /// The P-V curve of I-V points: X is the voltage, Y the power V * I. Empty for no points.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var points = value as MhMeasurement.MeasurementPoint[] ?? new MhMeasurement.MeasurementPoint[] {};
            return points.Select(point => new Point(point.V, point.V * point.I)).ToArray();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
