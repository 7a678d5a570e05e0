// Stand-in for the axis of Syncfusion.Windows.Chart (Syncfusion.Chart.WPF, a paid library): a
// linear value range from 0 with a header, as the program's chart uses it.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Syncfusion.Windows.Chart
{
    /// <summary>
    /// A linear axis from 0 to Maximum. Set as a property of a Chart or a ChartSeries it takes
    /// their DataContext, so Maximum can be bound; a change of it redraws the chart.
    /// </summary>
    public class ChartAxis : Freezable
    {
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(ChartAxis), new PropertyMetadata(1.0));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(ChartAxis), new PropertyMetadata(null));

        private static readonly double[] Steps = { 1, 2, 5, 10 };

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// The distance of the value from the axis' start on an axis drawn over length; NaN for a
        /// value that is not a number or an axis whose Maximum is not above 0.
        /// </summary>
        public double ValueToPosition(double value, double length)
        {
            double range = Maximum;
            if (!(range > 0) || double.IsInfinity(range) || double.IsNaN(value) || double.IsInfinity(value))
            {
                return double.NaN;
            }
            return value / range * length;
        }

        /// <summary>
        /// Round values from 0 to Maximum, at most maxCount steps apart: a step is 1, 2 or 5
        /// times a power of ten (0 to 600 in at most 6 steps gives 0, 100, ... 600).
        /// </summary>
        public IList<double> GetTicks(int maxCount)
        {
            var ticks = new List<double>();
            double range = Maximum;
            if (!(range > 0) || double.IsInfinity(range) || maxCount < 1)
            {
                return ticks;
            }
            double raw = range / maxCount;
            double scale = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double step = 10 * scale;
            foreach (double s in Steps)
            {
                if (s * scale >= raw * (1 - 1e-9))
                {
                    step = s * scale;
                    break;
                }
            }
            for (double i = 0; i * step <= Maximum + step * 1e-9; i++)
            {
                ticks.Add(i * step);
            }
            return ticks;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ChartAxis();
        }
    }
}
