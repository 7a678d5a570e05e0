using System;
using KivaCore.PvEquipmentDatabase;

namespace KivaCore.Physics
{
    /// <summary>
    /// Predicts the I-V points a string or combiner should give at the measured conditions, from
    /// the module's definition. Temperatures are in kelvin, irradiance in W/m2, currents in A,
    /// voltages in V. Each input set recalculates the results unless calculations are suspended.
    /// The module model works on the effective irradiance in suns and the cell temperature; the
    /// results are scaled to NumModulesInString in series and NumStringsInParallel in parallel,
    /// and the wire resistance takes I*R off the voltages of the points that carry current.
    /// </summary>
    public abstract class PerformanceModel
    {
        /// <summary>
        /// The prediction of a project: none, a stored trace as template, or a module model.
        /// </summary>
        public enum Model { None, Template, Sandia, FiveParameter, Simple }

        /// <summary>
        /// Where an input comes from. With None, the irradiance follows from the measured Isc and
        /// the temperature from the measured Voc (the "effective" values).
        /// </summary>
        public enum InputMethod { None, Measured, Manual }

        /// <summary>
        /// How the irradiance sensor lies: in the plane of the array, or flat. A flat sensor's
        /// reading is taken to the plane of the array as beam light: E * cos(Aoi) / cos(zenith),
        /// with the zenith from the air mass.
        /// </summary>
        public enum SensorOrientation { PlaneOfArray, Horizontal }

        protected const double Tref = 298.15;
        protected const double Eref = 1000;

        private readonly Model _type;
        private double? _iscMeas, _vocMeas, _tmMeas, _deltaT, _emeas, _aoi, _aMa;
        private InputMethod _temperatureInputMethod, _irradianceInputMethod;
        private double _wireResistance;
        private int _numModulesInString = 1, _numStringsInParallel = 1;
        private ModuleDefinition _module;
        private SensorOrientation _irradianceSensorOrientation;

        protected PerformanceModel(Model type)
        {
            _type = type;
        }

        /// <summary>
        /// While true, Recalculate does nothing, so many inputs can be set before one calculation.
        /// </summary>
        public static bool SuspendAllModelCalculations { get; set; }

        /// <summary>
        /// The model for a module model type; null for None, Template or an unknown type.
        /// </summary>
        public static PerformanceModel Create(Model type)
        {
            switch (type)
            {
                case Model.Sandia: return new SandiaPerformanceModel();
                case Model.FiveParameter: return new FiveParameterPerformanceModel();
                case Model.Simple: return new SimplePerformanceModel();
                default: return null;
            }
        }

        public static Model GetModelType(PerformanceModel model)
        {
            return model == null ? Model.None : model._type;
        }

        #region inputs
        public double? IscMeas { get { return _iscMeas; } set { Set(ref _iscMeas, value); } }
        public double? VocMeas { get { return _vocMeas; } set { Set(ref _vocMeas, value); } }
        public InputMethod TemperatureInputMethod { get { return _temperatureInputMethod; } set { Set(ref _temperatureInputMethod, value); } }
        /// <summary>
        /// Module temperature (K), measured or manual.
        /// </summary>
        public double? TmMeas { get { return _tmMeas; } set { Set(ref _tmMeas, value); } }
        /// <summary>
        /// Cell temperature over module temperature (K); none is 0.
        /// </summary>
        public double? DeltaT { get { return _deltaT; } set { Set(ref _deltaT, value); } }
        public InputMethod IrradianceInputMethod { get { return _irradianceInputMethod; } set { Set(ref _irradianceInputMethod, value); } }
        /// <summary>
        /// Irradiance on the sensor (W/m2), measured or manual.
        /// </summary>
        public double? Emeas { get { return _emeas; } set { Set(ref _emeas, value); } }
        /// <summary>
        /// Resistance of the wires between the array and the IV unit (ohm).
        /// </summary>
        public double WireResistance { get { return _wireResistance; } set { Set(ref _wireResistance, value); } }
        public int NumModulesInString { get { return _numModulesInString; } set { Set(ref _numModulesInString, value); } }
        public int NumStringsInParallel { get { return _numStringsInParallel; } set { Set(ref _numStringsInParallel, value); } }
        public ModuleDefinition Module { get { return _module; } set { Set(ref _module, value); } }
        public SensorOrientation IrradianceSensorOrientation { get { return _irradianceSensorOrientation; } set { Set(ref _irradianceSensorOrientation, value); } }
        /// <summary>
        /// Angle of incidence of the sun on the array (degrees); null when unknown.
        /// </summary>
        public double? Aoi { get { return _aoi; } set { Set(ref _aoi, value); } }
        /// <summary>
        /// Air mass; null when unknown.
        /// </summary>
        public double? AMa { get { return _aMa; } set { Set(ref _aMa, value); } }
        #endregion

        #region results (null when they can't be predicted)
        public double? Voc { get; private set; }
        public double? Ioc { get; private set; }
        public double? Isc { get; private set; }
        public double? Vsc { get; private set; }
        public double? Vmp { get; private set; }
        public double? Imp { get; private set; }
        public double? Pmax { get; private set; }
        public double? Ix { get; private set; }
        public double? Vx { get; private set; }
        public double? Ixx { get; private set; }
        public double? Vxx { get; private set; }
        /// <summary>
        /// Cell temperature the prediction is for (K).
        /// </summary>
        public double? Teff { get; private set; }
        /// <summary>
        /// Effective irradiance the prediction is for (W/m2).
        /// </summary>
        public double? Eeff { get; private set; }
        #endregion

        public void Recalculate()
        {
            if (SuspendAllModelCalculations) return;
            Voc = Ioc = Isc = Vsc = Vmp = Imp = Pmax = Ix = Vx = Ixx = Vxx = Teff = Eeff = null;
            if (Module == null || !IsDefined() || NumModulesInString < 1 || NumStringsInParallel < 1) return;

            bool eFromIsc = IrradianceInputMethod == InputMethod.None;
            bool tFromVoc = TemperatureInputMethod == InputMethod.None;
            if ((eFromIsc && IscMeas == null) || (tFromVoc && VocMeas == null)) return;
            double? ee = eFromIsc ? 1 : SensorIrradiance();
            double? tc = tFromVoc ? Tref : TmMeas + (DeltaT ?? 0);
            // Isc depends a little on the temperature and Voc on the irradiance, so when both are
            // taken from the curve they are found together.
            for (int i = 0; i < 20 && (eFromIsc || tFromVoc) && ee != null && tc != null; i++)
            {
                if (eFromIsc) ee = SolveIrradiance(IscMeas.Value / NumStringsInParallel, tc.Value);
                if (tFromVoc && ee != null) tc = SolveTemperature(VocMeas.Value / NumModulesInString, ee.Value);
            }
            if (ee == null || tc == null || !(ee > 0)) return;

            ModulePoints p = Calculate(ee.Value, tc.Value);
            int ns = NumModulesInString, np = NumStringsInParallel;
            Teff = tc;
            Eeff = ee * Eref;
            Voc = p.Voc * ns;
            Ioc = 0;
            Isc = p.Isc * np;
            Vsc = 0;
            Imp = p.Imp * np;
            Vmp = p.Vmp * ns - Imp * WireResistance;
            Pmax = Vmp * Imp ?? p.Pmax * ns * np;
            Ix = p.Ix * np;
            Vx = p.Vx * ns - Ix * WireResistance;
            Ixx = p.Ixx * np;
            Vxx = p.Vxx * ns - Ixx * WireResistance;
        }

        #region the module model
        /// <summary>
        /// One module's points; what the model can't give stays null.
        /// </summary>
        protected class ModulePoints
        {
            public double Isc, Voc;
            public double? Imp, Vmp, Pmax, Ix, Vx, Ixx, Vxx;
        }

        /// <summary>
        /// True when the module has the values this model needs.
        /// </summary>
        protected abstract bool IsDefined();

        /// <summary>
        /// The module's short-circuit current at ee suns (effective) and cell temperature tc (K).
        /// </summary>
        protected abstract double ModuleIsc(double ee, double tc);

        protected abstract double ModuleVoc(double ee, double tc);

        protected abstract ModulePoints Calculate(double ee, double tc);

        /// <summary>
        /// Effective irradiance in suns from the irradiance in the plane of the array (W/m2).
        /// </summary>
        protected virtual double EffectiveIrradiance(double poa)
        {
            return poa / Eref;
        }
        #endregion

        private double? SensorIrradiance()
        {
            double? poa = Emeas;
            if (IrradianceSensorOrientation == SensorOrientation.Horizontal)
                poa = Aoi == null || AMa == null ? null
                    : Emeas * Math.Max(0, Math.Cos(Aoi.Value * Math.PI / 180)) / Math.Cos(SolPos.ZenithFromAirMass(AMa.Value) * Math.PI / 180);
            return poa == null ? (double?)null : EffectiveIrradiance(poa.Value);
        }

        /// <summary>
        /// The effective irradiance at which one module gives this Isc; Isc is near proportional
        /// to it, so the proportion is applied until it settles.
        /// </summary>
        private double? SolveIrradiance(double isc, double tc)
        {
            double ee = 1;
            for (int i = 0; i < 50; i++)
            {
                double model = ModuleIsc(ee, tc);
                if (!(model > 0) || !(isc > 0)) return null;
                double next = ee * isc / model;
                if (Math.Abs(next - ee) < 1e-12) return next;
                ee = next;
            }
            return ee;
        }

        /// <summary>
        /// The cell temperature at which one module gives this Voc (Voc falls as it warms), by
        /// bisection between -100 and 300 degC; null when no temperature there fits.
        /// </summary>
        private double? SolveTemperature(double voc, double ee)
        {
            double lo = 173.15, hi = 573.15;
            if (!(ModuleVoc(ee, lo) >= voc) || !(ModuleVoc(ee, hi) <= voc)) return null;
            for (int i = 0; i < 60; i++)
            {
                double mid = (lo + hi) / 2;
                if (ModuleVoc(ee, mid) > voc) lo = mid; else hi = mid;
            }
            return (lo + hi) / 2;
        }

        private void Set<T>(ref T field, T value)
        {
            field = value;
            Recalculate();
        }
    }
}
