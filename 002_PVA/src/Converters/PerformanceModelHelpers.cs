using System;
using System.Text;

using KivaCore.Physics;

using ManagedLocale;

using PVA.Utils;

namespace PVA.Converters
{
    // NOTE - PerformanceModelHelpers is a class in Converters that
    // defines general helper methods for performance model parameter formatting.
    // This class is internal.

    internal class PerformanceModelHelpers
    {
        /// <summary>
        /// String creator for Irradiance values
        /// </summary>
        /// <param name="e">irradiance value</param>
        /// <param name="units">flag to include units</param>
        /// <param name="dashesIfNoVal">flag to return a string of dashes if val is not found</param>
        /// <returns></returns>
        public static string IrradianceToString(Nullable<Double> e, bool units, bool dashesIfNoVal)
        {
            // Empty result means no value, or an out-of-range value when dashesIfNoVal is false.
            var vStr = String.Empty;
            if (e.HasValue)
            {
                // Only 0 to 1500 inclusive is shown; anything outside counts as no value.
                if (e.Value >= 0 && e.Value <= 1500)
                {
                    vStr = Utils.Utils.SigDigitsFormatter(e.Value, 4);
                }
                else
                    vStr = dashesIfNoVal ? "---" : String.Empty;
            }

            // A null input always returns an empty string, even when dashesIfNoVal is true; dashes
            // appear only for values outside the range.
            if (String.IsNullOrEmpty(vStr)) return String.Empty;
            var sb = new StringBuilder();
            if (units)
                sb.AppendFormat("{0:F0} {1}", vStr, Locale.LoadString("PVA:Resources:IDS_WM2"));
            else
                sb.AppendFormat("{0:F0}", vStr);

            return sb.ToString();
        }

        /// <summary>
        /// Converter to string for Temperature parameters
        /// </summary>
        /// <param name="t">temperature value</param>
        /// <param name="units">flag to include units</param>
        /// <param name="dashesIfNoValue">should return dashes if no value</param>
        /// <returns></returns>
        public static string TemperatureToString(Nullable<Double> t, bool units, bool dashesIfNoValue)
        {
            // Empty result means no value, or an out-of-range value when dashesIfNoValue is false.
            var vTStr = String.Empty;
            if (t.HasValue)
            {
                // The range check runs on the kelvin input, 173 to 573 inclusive; conversion to
                // Celsius happens only after it passes.
                if (t.Value >= 173 && t.Value <= 573)
                {
                    vTStr = Utils.Utils.SigDigitsFormatter(PhysicsConverter.KelvinToCelcius(t.Value), 3);
                }
                else
                    vTStr = dashesIfNoValue ? "---" : String.Empty;
            }

            // A null input always returns an empty string, even when dashesIfNoValue is true.
            if (String.IsNullOrEmpty(vTStr)) return String.Empty;
            var sb = new StringBuilder();
            if (units)
                sb.AppendFormat("{0:F1} {1}", vTStr, Locale.LoadString("PVA:Resources:IDS_DegC"));
            else
                sb.AppendFormat("{0:F1}", vTStr);

            return sb.ToString();
        }

    }
}
