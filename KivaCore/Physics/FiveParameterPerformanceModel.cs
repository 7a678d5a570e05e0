using System;
using KivaCore.PvEquipmentDatabase;

namespace KivaCore.Physics
{
    /// <summary>
    /// The five-parameter single-diode model (De Soto, Klein, Beckman 2006, Solar Energy 80),
    /// I = IL - I0 (exp((V + I Rs) / a) - 1) - (V + I Rs) / Rsh, with the parameters moved from
    /// their reference values to the irradiance and cell temperature, and solved numerically:
    /// bisection for I at a given V and for Voc, golden-section search for the maximum power
    /// point. AlphaSc is in percent per kelvin of Isc; Adjust (percent) lowers it as in the CEC
    /// six-parameter variant.
    /// </summary>
    internal sealed class FiveParameterPerformanceModel : PerformanceModel
    {
        private const double BoltzmannEv = 8.617333262e-5; // eV/K
        private const double BandGapRef = 1.121; // eV, silicon
        private const double BandGapTemperatureCoefficient = -0.0002677; // 1/K

        public FiveParameterPerformanceModel() : base(Model.FiveParameter)
        {
        }

        private ModuleDefinition.FiveParameterModuleDefinition D
        {
            get { return Module.FiveParameterDefinition; }
        }

        protected override bool IsDefined()
        {
            var d = D;
            return d != null && d.IScRef.HasValue && d.AlphaSc.HasValue && d.ARef.HasValue && d.ILRef.HasValue &&
                   d.IORef.HasValue && d.Rs.HasValue && d.RShRef.HasValue;
        }

        protected override double ModuleIsc(double ee, double tc)
        {
            return Current(new Parameters(D, ee, tc), 0);
        }

        protected override double ModuleVoc(double ee, double tc)
        {
            return OpenCircuitVoltage(new Parameters(D, ee, tc));
        }

        protected override ModulePoints Calculate(double ee, double tc)
        {
            var m = new Parameters(D, ee, tc);
            var p = new ModulePoints { Isc = Current(m, 0), Voc = OpenCircuitVoltage(m) };
            // Power along the curve has one maximum between 0 and Voc.
            double golden = (Math.Sqrt(5) - 1) / 2, lo = 0, hi = p.Voc;
            for (int i = 0; i < 80; i++)
            {
                double v1 = hi - golden * (hi - lo), v2 = lo + golden * (hi - lo);
                if (v1 * Current(m, v1) < v2 * Current(m, v2)) lo = v1; else hi = v2;
            }
            p.Vmp = (lo + hi) / 2;
            p.Imp = Current(m, p.Vmp.Value);
            p.Vx = p.Voc / 2;
            p.Ix = Current(m, p.Vx.Value);
            p.Vxx = (p.Voc + p.Vmp) / 2;
            p.Ixx = Current(m, p.Vxx.Value);
            return p;
        }

        /// <summary>
        /// The current at voltage v (0 to Voc): between 0 and IL, where the equation changes sign.
        /// </summary>
        private static double Current(Parameters m, double v)
        {
            double lo = 0, hi = m.IL;
            for (int i = 0; i < 100; i++)
            {
                double mid = (lo + hi) / 2;
                if (m.Residual(v, mid) > 0) lo = mid; else hi = mid;
            }
            return (lo + hi) / 2;
        }

        /// <summary>
        /// Voc lies below a ln(IL / I0 + 1), the open-circuit voltage without shunt.
        /// </summary>
        private static double OpenCircuitVoltage(Parameters m)
        {
            double lo = 0, hi = m.A * Math.Log(m.IL / m.I0 + 1);
            for (int i = 0; i < 100; i++)
            {
                double mid = (lo + hi) / 2;
                if (m.Residual(mid, 0) > 0) lo = mid; else hi = mid;
            }
            return (lo + hi) / 2;
        }

        /// <summary>
        /// The five parameters at ee suns and cell temperature tc (K).
        /// </summary>
        private struct Parameters
        {
            public readonly double A, IL, I0, Rs, Rsh;

            public Parameters(ModuleDefinition.FiveParameterModuleDefinition d, double ee, double tc)
            {
                double alpha = d.AlphaSc.Value / 100 * d.IScRef.Value * (1 - (d.Adjust ?? 0) / 100);
                double bandGap = BandGapRef * (1 + BandGapTemperatureCoefficient * (tc - Tref));
                A = d.ARef.Value * tc / Tref;
                IL = ee * (d.ILRef.Value + alpha * (tc - Tref));
                I0 = d.IORef.Value * Math.Pow(tc / Tref, 3) *
                     Math.Exp(BandGapRef / (BoltzmannEv * Tref) - bandGap / (BoltzmannEv * tc));
                Rs = d.Rs.Value;
                Rsh = d.RShRef.Value / ee;
            }

            /// <summary>
            /// Positive when i is below the current of the curve at v.
            /// </summary>
            public double Residual(double v, double i)
            {
                double vd = v + i * Rs;
                return IL - I0 * (Math.Exp(vd / A) - 1) - vd / Rsh - i;
            }
        }
    }
}
