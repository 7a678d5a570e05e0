using KivaCore.PvEquipmentDatabase;

namespace KivaCore.Physics
{
    /// <summary>
    /// The STC values scaled by the irradiance and the temperature coefficients (percent per
    /// kelvin): Isc and Pmax in proportion to the irradiance, Voc by temperature only. The
    /// definition has no maximum power point, so Vmp, Imp and the x and xx points stay null and
    /// the wire takes nothing off Pmax.
    /// </summary>
    internal sealed class SimplePerformanceModel : PerformanceModel
    {
        public SimplePerformanceModel() : base(Model.Simple)
        {
        }

        private ModuleDefinition.SimpleModuleDefinition D
        {
            get { return Module.SimpleDefinition; }
        }

        protected override bool IsDefined()
        {
            var d = D;
            return d != null && d.PMaxRef.HasValue && d.VOcRef.HasValue && d.IScRef.HasValue &&
                   d.GammaMpp.HasValue && d.BetaOc.HasValue && d.AlphaSc.HasValue;
        }

        protected override double ModuleIsc(double ee, double tc)
        {
            return D.IScRef.Value * ee * (1 + D.AlphaSc.Value / 100 * (tc - Tref));
        }

        protected override double ModuleVoc(double ee, double tc)
        {
            return D.VOcRef.Value * (1 + D.BetaOc.Value / 100 * (tc - Tref));
        }

        protected override ModulePoints Calculate(double ee, double tc)
        {
            return new ModulePoints
            {
                Isc = ModuleIsc(ee, tc),
                Voc = ModuleVoc(ee, tc),
                Pmax = D.PMaxRef.Value * ee * (1 + D.GammaMpp.Value / 100 * (tc - Tref))
            };
        }
    }
}
