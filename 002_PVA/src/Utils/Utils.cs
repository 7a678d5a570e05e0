/*
 * Static helpers for the PVA window code: they walk the WPF visual tree up by type or down by
 * name, list characters a file name may not contain, format numbers to significant digits, and
 * build TraceData records. GetTraceData copies a controller's snapshot, sensor settings, model
 * predictions, conversion factors and raw dongle data while holding the measurement lock.
 * AddProjectInfoToTraceData adds project, inverter, string and wire details and recomputes
 * predictions through SetModelInputs. ResaveActiveMeasurementTraceData rebuilds the active
 * measurement's trace and rewrites it for each of its nodes. SetModelInputs also toggles a static
 * flag on PerformanceModel.
 */
using KivaCore;
using static KivaCore.Equipment.Measurement;
using KivaCore.Equipment.Mh;
using KivaCore.Equipment.Sensors;
using KivaCore.TraceData;
using KivaCore.Physics;
using PVA.ViewModels;
using PVA.ViewModels.SchemaViewModels;
using PVA.PvDesignTree;
using PVA.PvDesignTree.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;


namespace PVA.Utils
{
    static class Utils
    {
        /// <summary>
        /// Returns obj itself when it is already of the requested type, otherwise the nearest
        /// ancestor that is, or null once the top of the tree is passed. A null type returns just
        /// the immediate parent, with no type check.
        /// </summary>
        public static DependencyObject FindVisualParent(this DependencyObject obj, Type type)
        {
            if (type == null) return VisualTreeHelper.GetParent(obj);
            while (obj != null && type.IsInstanceOfType(obj) == false)
                obj = VisualTreeHelper.GetParent(obj);
            return obj;
        }

        /// <summary>
        /// Each invalid character appears once, as a key mapped to itself, however often it occurs;
        /// an empty name gives an empty dictionary. The set comes from
        /// Path.GetInvalidFileNameChars, so it depends on the platform.
        /// </summary>
        public static Dictionary<char, char> FindInvalidCharsInFileName(string fileName)
        {
            Dictionary<char, char> invalid = new Dictionary<char, char>();
            char[] userInput = fileName.ToCharArray();
            char[] invalidChars = Path.GetInvalidFileNameChars();
            foreach (char c in userInput)
                foreach (char i in invalidChars)
                    if (c == i && !invalid.ContainsKey(c))
                        invalid.Add(c, c);
            return invalid;
        }

        /// <summary>
        /// Fills project-level fields of an existing trace. The measured values and input methods
        /// that SetModelInputs reads are not set here, so traceData must already carry them, for
        /// example from GetTraceData.
        /// </summary>
        public static void AddProjectInfoToTraceData(PvaPcProjectZip pvaProjectZip, TraceData traceData,
                                                     List<HierarchicalItemViewModel> items)
        {
            if (pvaProjectZip == null) return;

            // Add project properties
            traceData.PvSystemName = Path.GetFileNameWithoutExtension(pvaProjectZip.PvaPcProjectSetting.FileName);
            traceData.PvSystemNotes = pvaProjectZip.PvaPcProjectSetting.Notes;
            traceData.PvSystemLatitude = pvaProjectZip.PvaPcProjectSetting.Latitude;
            traceData.PvSystemLongitude = pvaProjectZip.PvaPcProjectSetting.Longitude;
            // Only the whole hours of the zone's base offset are kept, so a +05:30 zone records 5
            // and daylight saving is not applied.
            traceData.PvSystemTimeZone = pvaProjectZip.PvaPcProjectSetting.TimeZone.BaseUtcOffset.Hours;
            traceData.PvSystemModuleManufacturer = pvaProjectZip.PvaPcProjectSetting.KivaModuleDefinition.Manufacturer;
            traceData.PvSystemModuleModel = pvaProjectZip.PvaPcProjectSetting.KivaModuleDefinition.Model;
            // This ModelType decides which PerformanceModel is created further down.
            traceData.ModelType = pvaProjectZip.PvaPcProjectSetting.MeasureModel;

            // Add Arm properties
            traceData.PvSystemArraySlope = pvaProjectZip.PvaPcProjectSetting.Tilt;
            traceData.PvSystemArrayAzimuth = pvaProjectZip.PvaPcProjectSetting.Azimuth;
            
            // Add the inverter, wire, string, parallel properties
            if (items == null || items.Count == 0) return;

            // Reached only with at least one item; with none, the trace keeps only the project and
            // array properties, without inverter, counts, wire data or predictions.
            PvDesignViewModel project = new PvDesignViewModel(pvaProjectZip.PvaPcProjectSetting.PvDesignTree,
                                                              pvaProjectZip.PvaPcProjectSetting.KivaModuleDefinition);

            // The inverter comes from the first item's parent inverter only, even when several
            // items are passed.
            PvInverterDefinitionViewModel inv = project.GetInverterDefinition(items[0].GetParentInverter().Id);
            traceData.PvSystemInverterManufacturer = inv.Manufacturer;
            traceData.PvSystemInverterModel = inv.Model;

            // These counts must be in traceData before SetModelInputs, which copies them into the
            // model.
            PvDesignModelCounter modelCounter = new PvDesignModelCounter().Run(items);
            traceData.PvSystemModulesInString = modelCounter.NumModulesInFirstString;
            traceData.PvSystemStringsInParallel = modelCounter.NumStringsInParallel;
            // Gauge and length are copied only when every item matches the first item in both;
            // otherwise the trace fields keep their previous values. For example, gauges 10, 10,
            // 12 leave both unchanged.
            if (items.All(x => x.SystemNodeViewModel.WireGauge == items[0].SystemNodeViewModel.WireGauge) &&
                items.All(x => x.SystemNodeViewModel.WireLength == items[0].SystemNodeViewModel.WireLength))
            {
                traceData.PvSystemWireGauge = items[0].SystemNodeViewModel.WireGauge;
                traceData.PvSystemWireLength = items[0].SystemNodeViewModel.WireLength;
            }
            
            // Add performance model results
            PerformanceModel model = PerformanceModel.Create(traceData.ModelType);
            // When Create returns null for this model type, the trace gets no predicted values or
            // performance ratio.
            if (model == null) return;

            // The model always uses the first item's gauge and length, even when the items differ
            // and the trace's wire fields were left untouched above.
            SetModelInputs(model, traceData, items[0].SystemNodeViewModel.WireGauge, items[0].SystemNodeViewModel.WireLength, App.Current.Controller);
            traceData.PredictedVoc = model.Voc;
            traceData.PredictedIoc = model.Ioc;
            traceData.PredictedIsc = model.Isc;
            traceData.PredictedVsc = model.Vsc;
            traceData.PredictedVmpp = model.Vmp;
            traceData.PredictedImpp = model.Imp;
            traceData.PredictedPmax = model.Pmax;
            traceData.PredictedIx = model.Ix;
            traceData.PredictedVx = model.Vx;
            traceData.PredictedIxx = model.Ixx;
            traceData.PredictedVxx = model.Vxx;
            // A null Teff leaves the predicted temperature at its previous value.
            if (model.Teff != null)
                traceData.PredictedPvTemperature = (double) model.Teff;
            traceData.PredictedIrradiance = model.Eeff;
            // Measured over predicted maximum power as a percentage; for example, 4750 over 5000
            // gives 95.
            traceData.PerformanceRatio = traceData.MeasuredPmax/model.Pmax*100;
        }

        /// <summary>
        /// Sets the model's inputs from the trace's measured values and methods, the wires and the
        /// controller's module, sensor orientation and sun, then recalculates it once.
        /// </summary>
        internal static void SetModelInputs(PerformanceModel model, TraceData traceData, int wireGauge, int wireLength, Controller controller)
        {
            // The flag is static, so it is shared by every caller of PerformanceModel. It is
            // raised while the inputs are assigned and lowered just before the single Recalculate
            // at the end.
            PerformanceModel.SuspendAllModelCalculations = true;

            model.IscMeas = traceData.MeasuredIsc;
            model.VocMeas = traceData.MeasuredVoc;
            // A null method clears TmMeas and leaves TemperatureInputMethod as it was. A method
            // other than None, Measured or Manual leaves TmMeas unchanged.
            if (traceData.PvSystemTemperatureMethod != null)
            {
                model.TemperatureInputMethod = (PerformanceModel.InputMethod) traceData.PvSystemTemperatureMethod;
                if (model.TemperatureInputMethod == PerformanceModel.InputMethod.None)
                    model.TmMeas = null;
                else if (model.TemperatureInputMethod == PerformanceModel.InputMethod.Measured)
                    model.TmMeas = traceData.MeasuredPvTemperature;
                else if (model.TemperatureInputMethod == PerformanceModel.InputMethod.Manual)
                    model.TmMeas = (double) traceData.ManualPvTemperature;
            }
            else
                model.TmMeas = null;
            model.DeltaT = traceData.TemperatureOffset;
            // Same rules as for temperature: a null method clears Emeas without touching
            // IrradianceInputMethod.
            if (traceData.PvSystemIrradianceMethod != null)
            {
                model.IrradianceInputMethod = (PerformanceModel.InputMethod) traceData.PvSystemIrradianceMethod;
                if (model.IrradianceInputMethod == PerformanceModel.InputMethod.None)
                    model.Emeas = null;
                else if (model.IrradianceInputMethod == PerformanceModel.InputMethod.Measured)
                    model.Emeas = traceData.MeasuredIrradiance;
                else if (model.IrradianceInputMethod == PerformanceModel.InputMethod.Manual)
                    model.Emeas = traceData.ManualIrradiance;
            }
            else
                model.Emeas = null;
            // Wire resistance comes from its own model, which is recalculated once its gauge and
            // length are set and before its result is read.
            WireResistanceModel wireModel = new WireResistanceModel();
            wireModel.WireGauge = wireGauge;
            wireModel.WireLength = wireLength;
            wireModel.Recalculate();
            model.WireResistance = wireModel.WireResistance;
            model.NumModulesInString = traceData.PvSystemModulesInString;
            model.NumStringsInParallel = traceData.PvSystemStringsInParallel;

            model.Module = controller.SystemSettings.Design.Module;
            model.IrradianceSensorOrientation = controller.SystemSettings.Sensors.Orientation;
            SolPos solPos = controller.SolPos;
            // Without a sun position or an array slope, Aoi and AMa are cleared rather than
            // keeping earlier values.
            if (solPos == null || traceData.PvSystemArraySlope == null)
            {
                model.Aoi = null;
                model.AMa = null;
            }
            else
            {
                // On-the-fly calculation is off while DateTime and Tilt are set, then turned back
                // on with one Recalculate. The controller's shared SolPos keeps this trace's date
                // and tilt afterwards.
                solPos.OnTheFlyCalculation = false;
                solPos.DateTime = traceData.DateTime;
                solPos.Tilt = (float) traceData.PvSystemArraySlope;
                solPos.OnTheFlyCalculation = true;
                solPos.Recalculate();
                model.Aoi = solPos.Aoi;
                model.AMa = solPos.AMa;
            }
            PerformanceModel.SuspendAllModelCalculations = false;
            model.Recalculate();
        }

        /// <summary>
        /// Uses the application's current controller.
        /// </summary>
        public static TraceData GetTraceData()
        {
            return GetTraceData(App.Current.Controller);
        }

        /// <summary>
        /// Builds a fresh TraceData from the controller's live state. Every read happens while
        /// holding the measurement's data lock, so the values agree with each other as far as other
        /// code takes the same lock.
        /// </summary>
        internal static TraceData GetTraceData(Controller controller)
        {
            MhMeasurement mh = controller.Measurement.MhMeasurement;
            TraceData traceData = new TraceData();
            lock (mh.MeasurementDataLock)
            {
                MeasurementSnapshot snapshot = controller.Measurement.CurrentMeasurementSnapshot;
                PerformanceModel model = controller.PerformanceModel;
                ConversionFactorsMhDongleRecord conversionFactors = mh.CurrentConversionFactorsRecord;
                MeasurementMhDongleRecord measureMhDongleRecord = mh.CurrentMeasurementRecord;

                // Add traces
                if (snapshot != null)
                {
                    // Without a snapshot, the date, measured values and series resistance stay at
                    // their defaults.
                    traceData.DateTime = snapshot.MeasureDateTime;
                    traceData.MeasuredVoc = snapshot.Voc;
                    traceData.MeasuredIsc = snapshot.Isc;
                    traceData.MeasuredVmpp = snapshot.Vmp;
                    traceData.MeasuredImpp = snapshot.Imp;
                    traceData.MeasuredPmax = snapshot.Pmax;
                    traceData.MeasuredPvTemperature = snapshot.Tpv;
                    traceData.TemperatureOffset = snapshot.TemperatureOffset;
                    traceData.MeasuredIrradianceNoCal = snapshot.IrradianceNoCal;
                    traceData.IrradianceCalFactor = snapshot.IrradianceCalFactor;
                    traceData.SeriesResistance = snapshot.WireResistance;
                }

                // Add settings
                Sensors sensors = controller.SystemSettings.Sensors;

                // Input methods and manual values come from the sensor settings whether or not a
                // snapshot exists.
                traceData.PvSystemIrradianceMethod = sensors.IrradianceSource;
                traceData.PvSystemTemperatureMethod = sensors.TemperatureSource;
                traceData.ManualIrradiance = sensors.Irradiance;
                traceData.ManualPvTemperature = sensors.PvTemperature;

                // Add model
                if (model != null)
                {
                    // Without a model, the predictions, model class and ModelType stay unset.
                    traceData.PredictedVoc = model.Voc;
                    traceData.PredictedIoc = model.Ioc;
                    traceData.PredictedIsc = model.Isc;
                    traceData.PredictedVsc = model.Vsc;
                    traceData.PredictedVmpp = model.Vmp;
                    traceData.PredictedImpp = model.Imp;
                    traceData.PredictedPmax = model.Pmax;
                    traceData.PredictedIx = model.Ix;
                    traceData.PredictedVx = model.Vx;
                    traceData.PredictedIxx = model.Ixx;
                    traceData.PredictedVxx = model.Vxx;
                    if (model.Teff != null)
                        traceData.PredictedPvTemperature = (double) model.Teff;
                    traceData.PredictedIrradiance = model.Eeff;
                    traceData.PvSystemModelType = model.GetType();
                    traceData.ModelType = PerformanceModel.GetModelType(model);
                }
                // The controller's ratio is scaled by 100, the same percentage scale as in
                // AddProjectInfoToTraceData.
                traceData.PerformanceRatio = controller.PerformanceRatio * 100;

                // Add conversion factors
                if (conversionFactors != null)
                {
                    traceData.PvaMac = conversionFactors.MacAddress;
                    traceData.LowVoltageAlpha = conversionFactors.LowVoltageAlpha;
                    traceData.LowVoltageBeta = conversionFactors.LowVoltageBeta;
                    traceData.HighVoltageAlpha = conversionFactors.HighVoltageAlpha;
                    traceData.HighVoltageBeta = conversionFactors.HighVoltageBeta;
                    traceData.LowCurrentAlpha = conversionFactors.LowCurrentAlpha;
                    traceData.LowCurrentBeta = conversionFactors.LowCurrentBeta;
                    traceData.HighCurrentAlpha = conversionFactors.HighCurrentAlpha;
                    traceData.HighCurrentBeta = conversionFactors.HighCurrentBeta;
                }
                // The dongle version is read even when no conversion factors are present.
                traceData.PvaSwVersion = mh.Dongle.Version;

                if (measureMhDongleRecord != null)
                {
                    traceData.IsHighCurrentRange = measureMhDongleRecord.IsHiCurrentRange;
                    traceData.IsHighVoltageRange = measureMhDongleRecord.IsHiVoltageRange;
                    // Raw ADC samples are widened into double arrays, one entry per sample.
                    traceData.MhAdcI = measureMhDongleRecord.I.Select(x => (double) x).ToArray();
                    traceData.MhAdcV = measureMhDongleRecord.V.Select(x => (double) x).ToArray();
                }

                // Cloning gives the trace its own array instance rather than the measurement's.
                if (mh.Points != null)
                    traceData.MhMeasurementPoints = (MhMeasurement.MeasurementPoint[]) mh.Points.Clone();
            }
            return traceData;
        }

        public static void ResaveActiveMeasurementTraceData(Controller controller)
        {
            // Only a measurement already saved to the project file is rewritten; an unsaved one is
            // left alone.
            PvaMeasuresManager measureManager = controller.PvaPcProjectZip.MeasureManager;
            if (!measureManager.ActiveMeasurement.IsSavedToProjectFile())
                return;

            // The node list is materialized before anything changes, so both loops below work on
            // the same nodes.
            var nodes = measureManager.ActiveMeasurement.Nodes.Cast<HierarchicalItemViewModel>().ToList();
            // The trace is rebuilt from the controller's current state, then given the
            // measurement's note.
            measureManager.ActiveMeasurement.TraceData = GetTraceData(controller);
            measureManager.ActiveMeasurement.TraceData.PvMeasurementNote = measureManager.ActiveMeasurement.Note;

            // Every node's stored copy for this measurement time is deleted before any new copy is
            // added.
            foreach (HierarchicalItemViewModel node in nodes)
            {
                IMeasureStore store = node as IMeasureStore;
                controller.PvaPcProjectZip.MeasureManager.DeleteMeasurement(
                    measureManager.ActiveMeasurement.DateTime, store.NodeId);
            }
            // Each node gets the new trace under its id and path.
            foreach (HierarchicalItemViewModel node in nodes)
            {
                IMeasureStore store = node as IMeasureStore;
                controller.PvaPcProjectZip.MeasureManager.AddMeasurement(
                    measureManager.ActiveMeasurement.TraceData, store.NodeId, node.Path);
            }
        }

        /// <summary>
        /// Depth-first search below parent, with parent itself not checked. Each child's name is
        /// tested before its own children are searched, so the first match in that order wins. A
        /// name match that is not a T ends the search with null instead of continuing.
        /// </summary>
        public static T FindVisualChildByName<T>(this DependencyObject parent, string name) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                string controlName = child.GetValue(FrameworkElement.NameProperty) as string;
                if (controlName == name)
                    return child as T;

                T result = FindVisualChildByName<T>(child, name);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Rounds d to the given number of significant digits and returns the result as
        /// invariant-culture text.
        /// </summary>
        public static string SigDigitsFormatter(double d, int digits)
        {
            // The scale is a power of ten that leaves the given number of significant digits
            // before the point; for d = 1234.5 and 3 digits the scale is 10^(3+1-3) = 10, so
            // rounded = 1230. A zero is scaled as a value of order one (3 digits give "0.00").
            double scale = Math.Pow(10, Math.Floor(d == 0 ? 0 : Math.Log10(Math.Abs(d))) + 1 - digits);
            // Math.Round sends halves to even, so 1225 with 3 digits gives 122 and then 1220.
            // Rounding can also add a digit: 999.6 with 3 digits gives 1000.
            double rounded = scale * Math.Truncate(Math.Round(d / scale));
            // Below one the leading zeros are not significant, so the decimals run on to the last
            // significant digit; e.g. 0.01234 with 3 digits becomes "0.0123".
            if (rounded != 0 && Math.Abs(rounded) < 1)
                return rounded.ToString(string.Format("F{0}", digits - 1 - (int)Math.Floor(Math.Log10(Math.Abs(rounded)))), System.Globalization.CultureInfo.InvariantCulture);

            var isNegative = rounded < 0;
            // Formatting with the digit count as the number of decimals always leaves enough
            // characters to cut down to; e.g. 12.345 with 3 digits becomes "12.3".
            var format = string.Format("F{0}", digits);
            var candidate = rounded.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
            // Text with no point, as from digits 0 or a NaN input, is returned as is.
            int radixPosition = candidate.IndexOf('.');
            if (radixPosition == -1)
                return candidate;

            if (isNegative) // The negative symbol occupies a visible slot
                radixPosition -= 1;

            // For example, 1230 with 3 digits has its point at position 4, so "1230" is returned.
            if (radixPosition >= digits) // don't show decimals if we've already got more digits than desired
                return rounded.ToString("F0");

            // account for the radix position
            var len = isNegative ? digits + 2 : digits + 1;
            // The cut keeps the wanted digits plus the point, and the minus sign when negative.
            // For example, -12.345 with 3 digits gives "-12.300"; its radix of 3 becomes 2 after
            // the sign adjustment, and the cut gives "-12.3".
            return candidate.Substring(0, len);
        }
    }
}
