/*
 * Turns catalogue module records into three parallel parameter sets for the performance models.
 * Each Init method takes one source's record and fills its definition property with a new object.
 * That object falls back, value by value, to the mixed record built from all sources. The simple
 * set is taken from the mixed record alone. Every Init call also sets Manufacturer and Model, so
 * the last one called decides the names, and Id is derived from them. The nested definitions
 * report whether they hold anything through one shared reflection check.
 */
using System;
using System.Globalization;
using System.Linq;
using Lanlevio.Equipment;

namespace KivaCore.PvEquipmentDatabase
{
    /// <summary>
    /// A module type for the performance models: its Sandia, five-parameter and simple
    /// definitions side by side. Values keep the catalogue's units (coefficients in percent per
    /// kelvin, area in square metres). Custom modules are saved as binary files of this class.
    /// </summary>
    [Serializable]
    public class ModuleDefinition
    {
        public string Manufacturer { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// The id the design's modules refer to: manufacturer and model with the spaces removed,
        /// the same rule as for the catalogue's module definitions.
        /// </summary>
        public string Id
        {
            // Concatenates before removing spaces, so Manufacturer "Maker X" and Model "M 250"
            // give "MakerXM250"; a null part counts as empty, so a null Manufacturer gives just
            // "M250".
            get { return (Manufacturer + Model).Replace(" ", string.Empty); }
        }

        /// <summary>
        /// File name (without extension) a custom module was loaded from or is saved to.
        /// </summary>
        public string CustomFileNameAttribute { get; set; }

        /// <summary>
        /// Like the other two definitions, this is null until its Init method runs; each call
        /// replaces the object, so values set by hand on the old one are lost.
        /// </summary>
        public SandiaModuleDefinition SandiaDefinition { get; set; }

        public FiveParameterModuleDefinition FiveParameterDefinition { get; set; }

        public SimpleModuleDefinition SimpleDefinition { get; set; }

        /// <summary>
        /// Fills the Sandia definition from the catalogue's Sandia record; values it lacks come
        /// from the mixed record.
        /// </summary>
        public void InitSandiaDefinitionFields(ModuleData sandia, ModuleData mixed)
        {
            // Names come from mixed when there is one, else from the Sandia record; this must run
            // before the next line, which would otherwise hand SetNames an empty record.
            SetNames(mixed ?? sandia);
            // Replacing a null mixed record with a new one lets every fallback below read it
            // without a null check; sandia is read without one and must not be null.
            mixed = mixed ?? new ModuleData();
            // Each value is the Sandia record's own where it is not null, else the mixed record's;
            // a Sandia record without CellCount takes SeriesCells from mixed, which itself prefers
            // the datasheet value.
            SandiaDefinition = new SandiaModuleDefinition
            {
                Vintage = sandia.ModuleManufDate ?? mixed.ModuleManufDate,
                Area = Area(sandia) ?? Area(mixed),
                Material = sandia.CellTechnology ?? mixed.CellTechnology,
                SeriesCells = sandia.CellCount ?? mixed.CellCount,
                ParallelCs = sandia.ParallelSubstrings ?? mixed.ParallelSubstrings,
                Isco = sandia.Isc ?? mixed.Isc,
                Voco = sandia.Voc ?? mixed.Voc,
                Impo = sandia.Impp ?? mixed.Impp,
                Vmpo = sandia.Vmpp ?? mixed.Vmpp,
                AIsc = sandia.AlphaIscPercent ?? mixed.AlphaIscPercent,
                AImp = sandia.AlphaImppPercent ?? mixed.AlphaImppPercent,
                BVoco = sandia.BetaVocPercent ?? mixed.BetaVocPercent,
                BVmpo = sandia.BetaMppPercent ?? mixed.BetaMppPercent,
                GammaPmppPercent = sandia.GammaPmppPercent ?? mixed.GammaPmppPercent,
                MbVoc = sandia.SandiaMbVoc ?? mixed.SandiaMbVoc,
                MbVmp = sandia.SandiaMbVmpp ?? mixed.SandiaMbVmpp,
                N = sandia.SandiaDiodeFactor ?? mixed.SandiaDiodeFactor,
                A = sandia.SandiaTempFactorA ?? mixed.SandiaTempFactorA,
                B = sandia.SandiaTempFactorB ?? mixed.SandiaTempFactorB,
                A0 = sandia.SandiaCoefA0 ?? mixed.SandiaCoefA0,
                A1 = sandia.SandiaCoefA1 ?? mixed.SandiaCoefA1,
                A2 = sandia.SandiaCoefA2 ?? mixed.SandiaCoefA2,
                A3 = sandia.SandiaCoefA3 ?? mixed.SandiaCoefA3,
                A4 = sandia.SandiaCoefA4 ?? mixed.SandiaCoefA4,
                B0 = sandia.SandiaCoefB0 ?? mixed.SandiaCoefB0,
                B1 = sandia.SandiaCoefB1 ?? mixed.SandiaCoefB1,
                B2 = sandia.SandiaCoefB2 ?? mixed.SandiaCoefB2,
                B3 = sandia.SandiaCoefB3 ?? mixed.SandiaCoefB3,
                B4 = sandia.SandiaCoefB4 ?? mixed.SandiaCoefB4,
                B5 = sandia.SandiaCoefB5 ?? mixed.SandiaCoefB5,
                C0 = sandia.SandiaCoefC0 ?? mixed.SandiaCoefC0,
                C1 = sandia.SandiaCoefC1 ?? mixed.SandiaCoefC1,
                C2 = sandia.SandiaCoefC2 ?? mixed.SandiaCoefC2,
                C3 = sandia.SandiaCoefC3 ?? mixed.SandiaCoefC3,
                C4 = sandia.SandiaCoefC4 ?? mixed.SandiaCoefC4,
                C5 = sandia.SandiaCoefC5 ?? mixed.SandiaCoefC5,
                C6 = sandia.SandiaCoefC6 ?? mixed.SandiaCoefC6,
                C7 = sandia.SandiaCoefC7 ?? mixed.SandiaCoefC7,
                DTc = sandia.SandiaThermalVoltage ?? mixed.SandiaThermalVoltage,
                Fd = sandia.SandiaDiffuseAcceptanceFactor ?? mixed.SandiaDiffuseAcceptanceFactor,
                Ixo = sandia.SandiaIxo ?? mixed.SandiaIxo,
                Ixxo = sandia.SandiaIxxo ?? mixed.SandiaIxxo
            };
        }

        /// <summary>
        /// Fills the five-parameter definition from the catalogue's CEC record; values it lacks
        /// come from the mixed record.
        /// </summary>
        public void InitFiveParameterDefinitionFields(ModuleData cec, ModuleData mixed)
        {
            // As in the Sandia case, names come from mixed when given, else from the CEC record,
            // and cec must not be null.
            SetNames(mixed ?? cec);
            mixed = mixed ?? new ModuleData();
            // ToBool and ToDate run on both records, so a cec text they cannot read falls through
            // to mixed just like a missing one: Bipv "maybe" in cec and "Y" in mixed gives true.
            FiveParameterDefinition = new FiveParameterModuleDefinition
            {
                Bipv = ToBool(cec.Bipv) ?? ToBool(mixed.Bipv),
                DateTime = ToDate(cec.MeasurementDate) ?? ToDate(mixed.MeasurementDate),
                Tnoct = cec.Noct ?? mixed.Noct,
                Ac = Area(cec) ?? Area(mixed),
                Ns = cec.CellCount ?? mixed.CellCount,
                IScRef = cec.Isc ?? mixed.Isc,
                VOcRef = cec.Voc ?? mixed.Voc,
                IMpRef = cec.Impp ?? mixed.Impp,
                VMpRef = cec.Vmpp ?? mixed.Vmpp,
                AlphaSc = cec.AlphaIscPercent ?? mixed.AlphaIscPercent,
                BetaOc = cec.BetaVocPercent ?? mixed.BetaVocPercent,
                GammaR = cec.GammaPmppPercent ?? mixed.GammaPmppPercent,
                ARef = cec.FiveParamAref ?? mixed.FiveParamAref,
                ILRef = cec.FiveParamILref ?? mixed.FiveParamILref,
                IORef = cec.FiveParamIoref ?? mixed.FiveParamIoref,
                Rs = cec.FiveParamRs ?? mixed.FiveParamRs,
                RShRef = cec.FiveParamRshref ?? mixed.FiveParamRshref,
                Adjust = cec.FiveParamAdjust ?? mixed.FiveParamAdjust
            };
        }

        /// <summary>
        /// Fills the simple definition from the mixed record.
        /// </summary>
        public void InitSimpleDefinitionFields(ModuleData mixed)
        {
            // Unlike the other two, this takes no source record and has no fallback: mixed must
            // not be null, and a value missing from it stays null here.
            SetNames(mixed);
            SimpleDefinition = new SimpleModuleDefinition
            {
                PMaxRef = mixed.Pmpp,
                VOcRef = mixed.Voc,
                IScRef = mixed.Isc,
                GammaMpp = mixed.GammaPmppPercent,
                BetaOc = mixed.BetaVocPercent,
                AlphaSc = mixed.AlphaIscPercent
            };
        }

        /// <summary>
        /// Copies null names as given, so a record without names clears the ones set before.
        /// </summary>
        private void SetNames(ModuleData record)
        {
            Manufacturer = record.Manufacturer;
            Model = record.Model;
        }

        /// <summary>
        /// Length and width are in millimetres; the area in square metres.
        /// </summary>
        private static double? Area(ModuleData record)
        {
            // A module 1650 mm by 992 mm gives 1636800 / 1e6 = 1.6368 square metres.
            return record.Length * record.Width / 1e6;
        }

        private static bool? ToBool(string text)
        {
            // Trims and upper-cases before matching, so " yes ", "Yes" and "1" all give true; null
            // is read as an empty string, which like any unlisted text gives null rather than
            // false.
            switch ((text ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "Y": case "YES": case "TRUE": case "1": return true;
                case "N": case "NO": case "FALSE": case "0": return false;
                default: return null;
            }
        }

        private static DateTime? ToDate(string text)
        {
            DateTime date;
            // Parses with the invariant culture, so the result does not depend on the machine's
            // regional settings; null or unparsable text gives null.
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : (DateTime?)null;
        }

        private static bool AnyNotNull(object definition)
        {
            // Reads every public property by reflection and stops at the first non-null one; the
            // nested definitions hold only strings and nullable values, so a fresh definition
            // gives false and any single value set gives true.
            return definition.GetType().GetProperties().Any(p => p.GetValue(definition, null) != null);
        }

        /// <summary>
        /// Marked Serializable because the outer class is saved in binary form, and every object it
        /// holds must be serializable too.
        /// </summary>
        [Serializable]
        public class SandiaModuleDefinition
        {
            /// <summary>
            /// Copied from the record's ModuleManufDate text without parsing.
            /// </summary>
            public string Vintage { get; set; }
            public double? Area { get; set; }
            public string Material { get; set; }
            public int? SeriesCells { get; set; }
            public int? ParallelCs { get; set; }
            public double? Isco { get; set; }
            public double? Voco { get; set; }
            public double? Impo { get; set; }
            public double? Vmpo { get; set; }
            public double? AIsc { get; set; }
            public double? AImp { get; set; }
            public double? BVoco { get; set; }
            public double? BVmpo { get; set; }
            /// <summary>
            /// Holds the same catalogue value as GammaR in the five-parameter definition and
            /// GammaMpp in the simple one.
            /// </summary>
            public double? GammaPmppPercent { get; set; }
            public double? MbVoc { get; set; }
            public double? MbVmp { get; set; }
            public double? N { get; set; }
            public double? A { get; set; }
            public double? B { get; set; }
            public double? A0 { get; set; }
            public double? A1 { get; set; }
            public double? A2 { get; set; }
            public double? A3 { get; set; }
            public double? A4 { get; set; }
            public double? B0 { get; set; }
            public double? B1 { get; set; }
            public double? B2 { get; set; }
            public double? B3 { get; set; }
            public double? B4 { get; set; }
            public double? B5 { get; set; }
            public double? C0 { get; set; }
            public double? C1 { get; set; }
            public double? C2 { get; set; }
            public double? C3 { get; set; }
            public double? C4 { get; set; }
            public double? C5 { get; set; }
            public double? C6 { get; set; }
            public double? C7 { get; set; }
            public double? DTc { get; set; }
            public double? Fd { get; set; }
            public double? Ixo { get; set; }
            public double? Ixxo { get; set; }

            /// <summary>
            /// Lets a caller tell an unfilled definition from one with data, such as when neither
            /// the Sandia nor the mixed record supplied any value.
            /// </summary>
            public bool HasAtLeastOneNotNullValue()
            {
                return AnyNotNull(this);
            }
        }

        [Serializable]
        public class FiveParameterModuleDefinition
        {
            /// <summary>
            /// True, false or null, as ToBool reads the Bipv text.
            /// </summary>
            public bool? Bipv { get; set; }
            /// <summary>
            /// Parsed by ToDate from the MeasurementDate text.
            /// </summary>
            public DateTime? DateTime { get; set; }
            /// <summary>
            /// Taken from the record's Noct value.
            /// </summary>
            public double? Tnoct { get; set; }
            public double? Ac { get; set; }
            public int? Ns { get; set; }
            public double? IScRef { get; set; }
            public double? VOcRef { get; set; }
            public double? IMpRef { get; set; }
            public double? VMpRef { get; set; }
            public double? AlphaSc { get; set; }
            public double? BetaOc { get; set; }
            public double? GammaR { get; set; }
            public double? ARef { get; set; }
            public double? ILRef { get; set; }
            public double? IORef { get; set; }
            public double? Rs { get; set; }
            public double? RShRef { get; set; }
            /// <summary>
            /// Copied without change from FiveParamAdjust, like the other five-parameter values.
            /// </summary>
            public double? Adjust { get; set; }

            /// <summary>
            /// False when neither the CEC nor the mixed record gave any of these values.
            /// </summary>
            public bool HasAtLeastOneNotNullValue()
            {
                return AnyNotNull(this);
            }
        }

        [Serializable]
        public class SimpleModuleDefinition
        {
            /// <summary>
            /// Taken from Pmpp; this is the only definition that stores maximum power directly.
            /// </summary>
            public double? PMaxRef { get; set; }
            public double? VOcRef { get; set; }
            public double? IScRef { get; set; }
            public double? GammaMpp { get; set; }
            public double? BetaOc { get; set; }
            /// <summary>
            /// Takes AlphaIscPercent, the same value as AIsc and AlphaSc in the other definitions.
            /// </summary>
            public double? AlphaSc { get; set; }

            /// <summary>
            /// False when the mixed record had none of these six values.
            /// </summary>
            public bool HasAtLeastOneNotNullValue()
            {
                return AnyNotNull(this);
            }
        }
    }
}
