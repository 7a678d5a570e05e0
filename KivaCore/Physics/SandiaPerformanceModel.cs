using System;
using KivaCore.PvEquipmentDatabase;

namespace KivaCore.Physics
{
    /// <summary>
    /// The Sandia array performance model (King, Boyson, Kratochvil 2004, SAND2004-3535). The
    /// temperature coefficients of the definition are in percent per kelvin of their STC value
    /// (mBVoc, mBVmp in V/K). The measured irradiance is taken as beam light while the sun is in
    /// front of the array (f1(AMa) f2(AOI) E / E0) and as diffuse light otherwise (f1 fd E / E0);
    /// f1 or f2 is 1 when its input or coefficients are missing.
    /// </summary>
    internal sealed class SandiaPerformanceModel : PerformanceModel
    {
        private const double BoltzmannOverCharge = 8.617333262e-5; // V/K

        public SandiaPerformanceModel() : base(Model.Sandia)
        {
        }

        private ModuleDefinition.SandiaModuleDefinition D
        {
            get { return Module.SandiaDefinition; }
        }

        protected override bool IsDefined()
        {
            var d = D;
            return d != null && d.Isco.HasValue && d.Voco.HasValue && d.Impo.HasValue && d.Vmpo.HasValue &&
                   d.AIsc.HasValue && d.AImp.HasValue && d.BVoco.HasValue && d.BVmpo.HasValue &&
                   d.SeriesCells.HasValue && d.N.HasValue && d.C0.HasValue && d.C1.HasValue &&
                   d.C2.HasValue && d.C3.HasValue;
        }

        protected override double EffectiveIrradiance(double poa)
        {
            var d = D;
            double f1 = AMa == null || d.A0 == null || d.A1 == null || d.A2 == null || d.A3 == null || d.A4 == null ? 1
                : Polynomial(AMa.Value, d.A0.Value, d.A1.Value, d.A2.Value, d.A3.Value, d.A4.Value);
            double f2 = Aoi == null || d.B0 == null || d.B1 == null || d.B2 == null || d.B3 == null || d.B4 == null || d.B5 == null ? 1
                : Aoi.Value >= 90 ? d.Fd ?? 1
                : Polynomial(Aoi.Value, d.B0.Value, d.B1.Value, d.B2.Value, d.B3.Value, d.B4.Value, d.B5.Value);
            return f1 * Math.Max(0, f2) * poa / Eref;
        }

        protected override double ModuleIsc(double ee, double tc)
        {
            return D.Isco.Value * ee * (1 + D.AIsc.Value / 100 * (tc - Tref));
        }

        protected override double ModuleVoc(double ee, double tc)
        {
            var d = D;
            double betaVoc = d.BVoco.Value / 100 * d.Voco.Value + (d.MbVoc ?? 0) * (1 - ee);
            return d.Voco.Value + d.SeriesCells.Value * Delta(tc) * Math.Log(ee) + betaVoc * (tc - Tref);
        }

        protected override ModulePoints Calculate(double ee, double tc)
        {
            var d = D;
            double nsDeltaLnEe = d.SeriesCells.Value * Delta(tc) * Math.Log(ee);
            double betaVmp = d.BVmpo.Value / 100 * d.Vmpo.Value + (d.MbVmp ?? 0) * (1 - ee);
            double iscFactor = 1 + d.AIsc.Value / 100 * (tc - Tref), impFactor = 1 + d.AImp.Value / 100 * (tc - Tref);
            var p = new ModulePoints
            {
                Isc = ModuleIsc(ee, tc),
                Voc = ModuleVoc(ee, tc),
                Imp = d.Impo.Value * (d.C0.Value * ee + d.C1.Value * ee * ee) * impFactor,
                Vmp = d.Vmpo.Value + d.C2.Value * nsDeltaLnEe +
                      d.C3.Value * d.SeriesCells.Value * Math.Pow(Delta(tc) * Math.Log(ee), 2) + betaVmp * (tc - Tref),
                Ix = d.Ixo * (d.C4 * ee + d.C5 * ee * ee) * iscFactor,
                Ixx = d.Ixxo * (d.C6 * ee + d.C7 * ee * ee) * impFactor
            };
            p.Vx = p.Voc / 2;
            p.Vxx = (p.Voc + p.Vmp) / 2;
            return p;
        }

        /// <summary>
        /// Thermal voltage of a cell times its diode factor, n k T / q.
        /// </summary>
        private double Delta(double tc)
        {
            return D.N.Value * BoltzmannOverCharge * tc;
        }

        private static double Polynomial(double x, params double[] coefficients)
        {
            double sum = 0;
            for (int i = coefficients.Length - 1; i >= 0; i--)
                sum = sum * x + coefficients[i];
            return sum;
        }
    }
}
