using System;

namespace KivaCore.Physics
{
    /// <summary>
    /// Resistance of the copper wires between the array and the IV unit: WireLength feet of
    /// WireGauge AWG wire, out and back (two conductors), at 20 degC. The AWG diameter is
    /// 0.127 mm * 92^((36 - gauge) / 39), so 0 is 1/0 and -1 is 2/0.
    /// </summary>
    public class WireResistanceModel
    {
        private const double CopperResistivity = 1.724e-8; // ohm m at 20 degC
        private const double MetresPerFoot = 0.3048;

        public int WireGauge { get; set; }

        public int WireLength { get; set; }

        /// <summary>
        /// In ohms, as of the last Recalculate.
        /// </summary>
        public double WireResistance { get; private set; }

        public void Recalculate()
        {
            double diameter = 0.127e-3 * Math.Pow(92, (36 - WireGauge) / 39.0);
            WireResistance = CopperResistivity * 2 * WireLength * MetresPerFoot / (Math.PI * diameter * diameter / 4);
        }
    }
}
