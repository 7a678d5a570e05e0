using System;
using System.Collections.Generic;
using System.Linq;

namespace PVA.Converters
{
    /// <summary>
    /// Upper ends of the chart axes by key (e.g. "TraceVmax"): the largest value shown on the axis,
    /// rounded up to a round number unless exact, never below the key's minimum upper value, and
    /// the key's default while no positive value is known. Holds no WPF types.
    /// </summary>
    public class AxisRanges
    {
        private static readonly double[] RoundSteps = { 1, 1.2, 1.5, 2, 2.5, 3, 4, 5, 6, 8, 10 };

        private readonly Dictionary<string, double> _defaults = new Dictionary<string, double>();
        private readonly Dictionary<string, double> _minUpperValues = new Dictionary<string, double>();

        public void SetDefault(string key, double value)
        {
            _defaults[key] = value;
        }

        public void SetMinUpperValue(string key, double value)
        {
            _minUpperValues[key] = value;
        }

        /// <summary>
        /// Values that are not finite numbers (null, NaN, unset) are left out. A key without a
        /// default gives 0 while no value is known.
        /// </summary>
        public double GetUpperValue(string key, IEnumerable<object> values, bool exact)
        {
            double[] numbers = values.Select(ToDouble).Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToArray();
            double upper;
            if (numbers.Length == 0 || numbers.Max() <= 0)
                upper = key != null && _defaults.ContainsKey(key) ? _defaults[key] : 0.0;
            else
                upper = exact ? numbers.Max() : RoundUp(numbers.Max());

            double minUpper;
            if (key != null && _minUpperValues.TryGetValue(key, out minUpper) && upper < minUpper)
                upper = minUpper;
            return upper;
        }

        /// <summary>
        /// The smallest of 1, 1.2, 1.5, 2, 2.5, 3, 4, 5, 6, 8 times a power of ten that is not
        /// below the value (positive values only): 612 gives 800, 0.27 gives 0.3.
        /// </summary>
        public static double RoundUp(double value)
        {
            double scale = Math.Pow(10, Math.Floor(Math.Log10(value)));
            foreach (double step in RoundSteps)
            {
                if (step * scale >= value * (1 - 1e-12))
                    return step * scale;
            }
            return 10 * scale;
        }

        private static double ToDouble(object value)
        {
            var convertible = value as IConvertible;
            if (convertible == null || value is string || value is bool)
                return double.NaN;
            try
            {
                return convertible.ToDouble(System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException)
            {
                return double.NaN;
            }
        }
    }
}
