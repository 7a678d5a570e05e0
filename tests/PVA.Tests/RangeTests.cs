/*
 * Checks how AxisRanges picks the upper axis value for a key: the default when no usable value is
 * given, a minimum upper value, and the largest value rounded up unless an exact bound is asked
 * for.
 */
using PVA.Converters;
using Xunit;

namespace PVA.Tests
{
    /// <summary>
    /// The axis ranges behind DoublesToRangeConverter, as MainWindowTracesTab sets them up.
    /// </summary>
    public class RangeTests
    {
        private static AxisRanges TraceRanges()
        {
            var ranges = new AxisRanges();
            ranges.SetDefault("TraceImax", 20.0);
            ranges.SetMinUpperValue("TraceImax", 1.0);
            ranges.SetDefault("TraceVmax", 600.0);
            return ranges;
        }

        [Fact]
        public void LargestValueIsRoundedUpUnlessExact()
        {
            var ranges = TraceRanges();
            // Null, NaN and the string are skipped, so the largest value is the float 598.7, which
            // rounds up to 600.
            object[] values = { 412.3, null, double.NaN, 598.7f, "unset" };

            Assert.Equal(600.0, ranges.GetUpperValue("TraceVmax", values, false), 9);
            // Exact gives 598.7; the float to double conversion is not exact, so the compare uses
            // 4 decimals.
            Assert.Equal(598.7, ranges.GetUpperValue("TraceVmax", values, true), 4);
        }

        [Fact]
        public void DefaultWithoutValuesAndMinimumUpperValue()
        {
            var ranges = TraceRanges();

            // Null and zero leave only the default of 20.
            Assert.Equal(20.0, ranges.GetUpperValue("TraceImax", new object[] { null, 0.0 }, false));
            // 0.04 is raised to the minimum of 1.0.
            Assert.Equal(1.0, ranges.GetUpperValue("TraceImax", new object[] { 0.04 }, false));
            Assert.Equal(0.0, ranges.GetUpperValue("NoSuchKey", new object[0], false));
        }
    }
}
