using System;

namespace PVA.Controls
{
    /// <summary>
    /// Number rules of the masked text boxes.
    /// </summary>
    public static class TextBoxMaskBehavior
    {
        /// <summary>
        /// The value with its fractional part cut (not rounded) to the given number of digits,
        /// e.g. 12.3456789 to 4 digits gives 12.3456. Decimal arithmetic, so 12.501 stays 12.501.
        /// </summary>
        public static double ReduceFloatPart(double value, int accuracy)
        {
            decimal factor = (decimal)Math.Pow(10, accuracy);
            return (double)(Math.Truncate((decimal)value * factor) / factor);
        }
    }
}
