/*
 * Checks the three performance models built from one module definition that carries Sandia,
 * five-parameter and simple data. Predict sets a manual irradiance and a measured module
 * temperature. The tests compare Voc, Isc, Vmp and Pmax with the datasheet, with its temperature
 * coefficients and with series and parallel scaling. Further tests run a model backwards from
 * measured Isc and Voc to Teff and Eeff, add a wire resistance, and take incidence angle and air
 * mass from SolPos. The static SuspendAllModelCalculations flag affects every model, and the
 * shared xUnit collection keeps tests in it from running in parallel.
 */
using System;
using KivaCore.Physics;
using KivaCore.PvEquipmentDatabase;
using Xunit;
using Model = KivaCore.Physics.PerformanceModel.Model;
using InputMethod = KivaCore.Physics.PerformanceModel.InputMethod;

namespace PVA.Tests
{
    /// <summary>
    /// The performance models for a 60-cell module (datasheet: Voc 37.8 V, Isc 8.9 A, Vmp 30.5 V,
    /// Imp 8.2 A, Pmax 250.1 W, alpha Isc 0.05 %/K, beta Voc -0.32 %/K, gamma Pmax -0.42 %/K).
    /// Its five parameters were fitted to these values (De Soto: Isc, Voc, the maximum power
    /// point, dP/dV = 0 there, and beta Voc).
    /// </summary>
    [Collection("PerformanceModel")]
    public class PerformanceModelTests
    {
        /// <summary>
        /// 25 °C in kelvin, the temperature Teff must report at STC.
        /// </summary>
        private const double T0 = 298.15;

        private static ModuleDefinition Module()
        {
            return new ModuleDefinition
            {
                Manufacturer = "Test", Model = "TM-250",
                SandiaDefinition = new ModuleDefinition.SandiaModuleDefinition
                {
                    SeriesCells = 60, Isco = 8.9, Voco = 37.8, Impo = 8.2, Vmpo = 30.5, AIsc = 0.05, AImp = -0.03,
                    BVoco = -0.32, BVmpo = -0.42, MbVoc = 0, MbVmp = 0, N = 1.2, C0 = 1.01, C1 = -0.01, C2 = 0.1,
                    C3 = -9, C4 = 0.99, C5 = 0.01, C6 = 1.1, C7 = -0.1, Ixo = 8.6, Ixxo = 6.0, Fd = 1
                },
                FiveParameterDefinition = new ModuleDefinition.FiveParameterModuleDefinition
                {
                    Ns = 60, IScRef = 8.9, VOcRef = 37.8, IMpRef = 8.2, VMpRef = 30.5, AlphaSc = 0.05, BetaOc = -0.32,
                    ARef = 1.47832196, ILRef = 8.92817447, IORef = 6.7455930e-11, Rs = 0.34841669, RShRef = 110.06095458
                },
                SimpleDefinition = new ModuleDefinition.SimpleModuleDefinition
                {
                    PMaxRef = 250.1, VOcRef = 37.8, IScRef = 8.9, GammaMpp = -0.42, BetaOc = -0.32, AlphaSc = 0.05
                }
            };
        }

        /// <summary>
        /// The temperature is passed in degrees Celsius and stored in kelvin. The tests read the
        /// outputs straight after, without calling Recalculate.
        /// </summary>
        private static PerformanceModel Predict(Model type, double irradiance, double celsius, int series = 1, int parallel = 1)
        {
            PerformanceModel model = PerformanceModel.Create(type);
            model.Module = Module();
            model.IrradianceInputMethod = InputMethod.Manual;
            model.Emeas = irradiance;
            model.TemperatureInputMethod = InputMethod.Measured;
            model.TmMeas = celsius + 273.15;
            model.NumModulesInString = series;
            model.NumStringsInParallel = parallel;
            return model;
        }

        /// <summary>
        /// The tolerance is relative to expected, so an expected 0 passes only on an exact match. A
        /// null actual fails before the comparison.
        /// </summary>
        private static void Near(double expected, double? actual, double relative)
        {
            Assert.NotNull(actual);
            Assert.True(Math.Abs(actual.Value - expected) <= Math.Abs(expected) * relative,
                        string.Format("expected {0}, got {1}", expected, actual));
        }

        [Theory]
        [InlineData(Model.Sandia)]
        [InlineData(Model.FiveParameter)]
        [InlineData(Model.Simple)]
        public void EachModelGivesTheDatasheetAtStcAndFollowsTheCoefficients(Model type)
        {
            var stc = Predict(type, 1000, 25);
            Assert.Equal(type, PerformanceModel.GetModelType(stc));
            Near(37.8, stc.Voc, 0.001);
            Near(8.9, stc.Isc, 0.001);
            Near(250.1, stc.Pmax, 0.001);
            Near(T0, stc.Teff, 1e-9);
            Near(1000, stc.Eeff, 1e-9);

            var warm = Predict(type, 1000, 35);
            // Beta Voc of -0.32 %/K over 10 K gives 37.8 × 0.968 = 36.59 V; alpha Isc of 0.05 %/K
            // gives 8.9 × 1.005 = 8.9445 A.
            Near(37.8 * (1 - 0.0032 * 10), warm.Voc, 0.002);
            Near(8.9 * (1 + 0.0005 * 10), warm.Isc, 0.002);
            Assert.True(warm.Pmax < stc.Pmax);

            var half = Predict(type, 500, 25);
            // Half the irradiance halves Isc to 4.45 A and Pmax to about 125 W; Pmax gets a looser
            // 2 % tolerance.
            Near(8.9 / 2, half.Isc, 0.003);
            Near(250.1 / 2, half.Pmax, 0.02);
        }

        [Fact]
        public void NoPredictionWithoutItsInputsOrDefinition()
        {
            // Template yields no model instance, and a null model reports the type None.
            Assert.Null(PerformanceModel.Create(Model.Template));
            Assert.Equal(Model.None, PerformanceModel.GetModelType(null));

            var model = Predict(Model.Sandia, 1000, 25);
            // Clearing the temperature alone makes Voc null at once.
            model.TmMeas = null;
            Assert.Null(model.Voc);
            model.TmMeas = T0;
            model.Module.SandiaDefinition.Isco = null;
            // The edit is made inside the module definition, so Recalculate is called explicitly
            // before Pmax is read.
            model.Recalculate();
            Assert.Null(model.Pmax);
        }

        [Fact]
        public void StringsAndParallelScaleTheArrayAndTheWireLowersVmp()
        {
            var one = Predict(Model.FiveParameter, 800, 40);
            var array = Predict(Model.FiveParameter, 800, 40, 10, 3);
            // Ten modules in series and three strings in parallel scale voltages by 10, currents
            // by 3 and power by 30.
            Near(one.Voc.Value * 10, array.Voc, 1e-9);
            Near(one.Isc.Value * 3, array.Isc, 1e-9);
            Near(one.Vmp.Value * 10, array.Vmp, 1e-6);
            Near(one.Pmax.Value * 30, array.Pmax, 1e-6);

            // 100 ft of 10 AWG copper out and back: 2 x 0.0999 ohm.
            var wire = new WireResistanceModel { WireGauge = 10, WireLength = 100 };
            wire.Recalculate();
            Near(0.1998, wire.WireResistance, 0.002);

            array.WireResistance = wire.WireResistance;
            // Voc stays the same because no current flows through the wire at open circuit, while
            // Vmp drops by Imp times the wire resistance.
            Near(one.Voc.Value * 10, array.Voc, 1e-9);
            Near(one.Vmp.Value * 10 - array.Imp.Value * wire.WireResistance, array.Vmp, 1e-6);
            Assert.True(array.Pmax < one.Pmax * 30);
        }

        [Theory]
        [InlineData(Model.Sandia)]
        [InlineData(Model.FiveParameter)]
        [InlineData(Model.Simple)]
        public void TemperatureAndIrradianceFollowFromTheMeasuredCurve(Model type)
        {
            var expected = Predict(type, 800, 45, 12, 2);
            PerformanceModel model = PerformanceModel.Create(type);
            // With the flag set, Recalculate leaves Teff null. The value is captured and the flag
            // cleared before asserting, so a failing assert cannot leave every model suspended.
            PerformanceModel.SuspendAllModelCalculations = true;
            model.Module = Module();
            model.NumModulesInString = 12;
            model.NumStringsInParallel = 2;
            // Only the array's measured Isc and Voc are given; from them the model must recover
            // 318.15 K and 800 W/m2.
            model.IscMeas = expected.Isc;
            model.VocMeas = expected.Voc;
            model.Recalculate();
            double? whileSuspended = model.Teff;
            PerformanceModel.SuspendAllModelCalculations = false;
            Assert.Null(whileSuspended);
            model.Recalculate();

            Near(45 + 273.15, model.Teff, 1e-5);
            Near(800, model.Eeff, 1e-5);
            Near(expected.Pmax.Value, model.Pmax, 1e-5);
        }

        [Fact]
        public void SunPositionGivesAngleOfIncidenceAndAirMass()
        {
            // NREL SPA report's example (Reda and Andreas 2008): Golden, Colorado, 17 Oct 2003
            // 12:30:30 at UTC-7; zenith 50.11 degrees, incidence 25.19 degrees on a 30-degree
            // slope facing 10 degrees east of south.
            var solPos = new SolPos { Latitude = 39.742476, Longitude = -105.1786, TimeZone = -7, Tilt = 30, Azimuth = 170 };
            // With OnTheFlyCalculation set, assigning DateTime alone yields Aoi and AMa.
            solPos.OnTheFlyCalculation = true;
            solPos.DateTime = new DateTime(2003, 10, 17, 12, 30, 30);
            Assert.InRange(solPos.Aoi.Value, 25.15, 25.25);
            Assert.InRange(solPos.AMa.Value, 1.555, 1.562);

            solPos.DateTime = new DateTime(2003, 10, 17, 7, 30, 0, DateTimeKind.Utc);
            Assert.Null(solPos.Aoi);

            // A flat sensor's 700 W/m2 reach the array as 700 cos(aoi) / cos(zenith).
            var model = Predict(Model.Simple, 700, 25);
            model.IrradianceSensorOrientation = PerformanceModel.SensorOrientation.Horizontal;
            model.Aoi = 25.187;
            model.AMa = 1.5570222; // Kasten and Young at zenith 50.112
            // cos 25.187° ≈ 0.9049 and cos 50.112° ≈ 0.6413, so Eeff ≈ 700 × 1.411 ≈ 988 W/m2.
            Near(700 * Math.Cos(25.187 * Math.PI / 180) / Math.Cos(50.112 * Math.PI / 180), model.Eeff, 1e-6);
        }
    }
}
