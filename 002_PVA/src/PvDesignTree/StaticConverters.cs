/*
 * Converts equipment-database records for inverters and modules into schema definition types, and
 * builds per-parameter display rows from module and inverter definitions. Each optional source
 * value is copied only when present, with a matching Specified flag raised beside it. Module
 * definitions are assembled from whichever keyed data sets a dictionary holds, with a
 * simple-parameter record applied last. ValueDescription formats each value with its unit and
 * carries the flags that decide whether a row is hidden, shown or shown as missing. A separate
 * multi-value converter shortens text in a TextBox by keeping its tail behind a leading ellipsis,
 * and runs again once the box has loaded and has a real width.
 */
using System;
using System.Windows.Data;
using Lanlevio.Equipment;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using PVA.Project;
using PVA.ViewModels.SchemaViewModels;
using System.Collections.Generic;
using KivaCore.PvEquipmentDatabase;


namespace PVA.PvDesignTree
{
    /// <summary>
    /// Stateless static helpers: every method builds new objects from its arguments and keeps
    /// nothing between calls.
    /// </summary>
    public static class PvDesignTreeConverter
    {
        /// <summary>
        /// A null record gives null; otherwise the definition's parametric data comes from
        /// InverterDataToPvInverterParametricDataSetType below.
        /// </summary>
        public static Lanlevio.SchemaUtils.PvInverterDefinitionType InverterDataToPvInverterDefinitionType(InverterData inverterData)
        {
            if (inverterData == null)
            {
                return null; 
            }
            // The id joins manufacturer and model with no separator and then strips every space,
            // e.g. "Ab Cd" and "M 1" give "AbCdM1"; a null part counts as an empty string in the
            // concatenation.
            var pvInverterDefType = new Lanlevio.SchemaUtils.PvInverterDefinitionType()
            {
                id = (inverterData.Manufacturer + inverterData.Model).Replace(" ", string.Empty),
                Manufacturer = inverterData.Manufacturer,
                Model = inverterData.Model,
                ParametricData = InverterDataToPvInverterParametricDataSetType(inverterData)
            };

            return pvInverterDefType;
        }

        /// <summary>
        /// Has no null check of its own, so the record must be non-null; the wrapper above only
        /// calls it after rejecting null. Thirteen optional values are copied, each only when the
        /// nullable source has a value.
        /// </summary>
        public static Lanlevio.SchemaUtils.PvInverterParametricDataSetType InverterDataToPvInverterParametricDataSetType(InverterData inverterData)
        {
            var pvInverterParametricDataSetType = new Lanlevio.SchemaUtils.PvInverterParametricDataSetType();
            // Value and Specified flag are set together; an absent source leaves the field at its
            // default and the flag false, so the optional field reads as not present rather than
            // as zero.
            if (inverterData.EuroEtaWeightedEfficiency.HasValue)
            {
                pvInverterParametricDataSetType.EuroEtaEffeciency = inverterData.EuroEtaWeightedEfficiency.Value;
                pvInverterParametricDataSetType.EuroEtaEffeciencySpecified = true;
            }
            // CecWeightedEfficieny on the record maps to CedWeightedEffeciency on the schema set;
            // both names are used exactly as the two types declare them.
            if (inverterData.CecWeightedEfficieny.HasValue)
            {
                pvInverterParametricDataSetType.CedWeightedEffeciency = inverterData.CecWeightedEfficieny.Value;
                pvInverterParametricDataSetType.CedWeightedEffeciencySpecified = true;
            }
            if (inverterData.NumberOfInputsDc.HasValue)
            {
                pvInverterParametricDataSetType.NumberInputsDc = inverterData.NumberOfInputsDc.Value;
                pvInverterParametricDataSetType.NumberInputsDcSpecified = true;
            }
            if (inverterData.MaxPowerAc.HasValue)
            {
                pvInverterParametricDataSetType.MaxPowerAc = inverterData.MaxPowerAc.Value;
                pvInverterParametricDataSetType.MaxPowerAcSpecified = true;
            }
            if (inverterData.MaxDcInputPower.HasValue)
            {
                pvInverterParametricDataSetType.MaxDcInputPower = inverterData.MaxDcInputPower.Value;
                pvInverterParametricDataSetType.MaxDcInputPowerSpecified = true;
            }
            if (inverterData.NominalPowerDc.HasValue)
            {
                pvInverterParametricDataSetType.NominalPowerDc = inverterData.NominalPowerDc.Value;
                pvInverterParametricDataSetType.NominalPowerDcSpecified = true;
            }
            if (inverterData.MaxDcVoltage.HasValue)
            {
                pvInverterParametricDataSetType.MaxDcVoltage = inverterData.MaxDcVoltage.Value;
                pvInverterParametricDataSetType.MaxDcVoltageSpecified = true;
            }
            if (inverterData.MinOperatingVoltage.HasValue)
            {
                pvInverterParametricDataSetType.MinOperatingVoltage = inverterData.MinOperatingVoltage.Value;
                pvInverterParametricDataSetType.MinOperatingVoltageSpecified = true;
            }
            if (inverterData.MaxOperatingVoltage.HasValue)
            {
                pvInverterParametricDataSetType.MaxOperatingVoltage = inverterData.MaxOperatingVoltage.Value;
                pvInverterParametricDataSetType.MaxOperatingVoltageSpecified = true;
            }
            if (inverterData.MaxCurrentDc.HasValue)
            {
                pvInverterParametricDataSetType.MaxCurrentDc = inverterData.MaxCurrentDc.Value;
                pvInverterParametricDataSetType.MaxCurrentDcSpecified = true;
            }
            if (inverterData.NominalPowerAc.HasValue)
            {
                pvInverterParametricDataSetType.NominalPowerAc = inverterData.NominalPowerAc.Value;
                pvInverterParametricDataSetType.NominalPowerAcSpecified = true;
            }
            if (inverterData.MaxEfficiency.HasValue)
            {
                pvInverterParametricDataSetType.MaxEffeciency = inverterData.MaxEfficiency.Value;
                pvInverterParametricDataSetType.MaxEffeciencySpecified = true;
            }
            if (inverterData.NumberOfMppTrackers.HasValue)
            {
                pvInverterParametricDataSetType.NumberMppTrackers = inverterData.NumberOfMppTrackers.Value;
                pvInverterParametricDataSetType.NumberMppTrackersSpecified = true;
            }

            // A record with no values still yields a non-null set, just with every Specified flag
            // false.
            return pvInverterParametricDataSetType;
        }

        /// <summary>
        /// Same shape as the inverter conversion: null in gives null out; otherwise id,
        /// manufacturer, model and a parametric set built by the private helper below.
        /// </summary>
        public static Lanlevio.SchemaUtils.PvModuleDefinitionType ModuleDataToPvModuleDefinitionType(ModuleData moduleData)
        {
            if (moduleData == null)
            {
                return null;
            }
            // Same id rule as for inverters: "Ab Cd" plus "M 1" becomes "AbCdM1".
            var pvModuleDefType = new Lanlevio.SchemaUtils.PvModuleDefinitionType()
                                    {
                                        id = (moduleData.Manufacturer + moduleData.Model).Replace(" ", string.Empty),
                                        Manufacturer = moduleData.Manufacturer,
                                        Model = moduleData.Model,
                                        ParametricData = ModuleDataToPvModuleParametricDataSetType(moduleData)
                                    };

            return pvModuleDefType;
        }

        /// <summary>
        /// Only reached through ModuleDataToPvModuleDefinitionType, which has already rejected a
        /// null record. PvModuleParametericDataSetType is the schema type's own spelling.
        /// </summary>
        private static Lanlevio.SchemaUtils.PvModuleParametericDataSetType ModuleDataToPvModuleParametricDataSetType(ModuleData moduleData)
        {
            var pvModuleParametricDataSetType = new Lanlevio.SchemaUtils.PvModuleParametericDataSetType();

            // Fifteen optional fields follow the same value-plus-Specified pattern as the inverter
            // set, each copied only when present.
            if (moduleData.BetaVocPercent.HasValue)
            {
                pvModuleParametricDataSetType.BetaVocPercent = moduleData.BetaVocPercent.Value;
                pvModuleParametricDataSetType.BetaVocPercentSpecified = true;
            }

            if (moduleData.Depth.HasValue)
            {
                pvModuleParametricDataSetType.Depth = moduleData.Depth.Value;
                pvModuleParametricDataSetType.DepthSpecified = true;
            }

            if (moduleData.GammaPmppPercent.HasValue)
            {
                pvModuleParametricDataSetType.GammaPmppPercent = moduleData.GammaPmppPercent.Value;
                pvModuleParametricDataSetType.GammaPmppPercentSpecified = true;
            }

            if (moduleData.Impp.HasValue)
            {
                pvModuleParametricDataSetType.Impp = moduleData.Impp.Value;
                pvModuleParametricDataSetType.ImppSpecified = true;
            }

            if (moduleData.Isc.HasValue)
            {
                pvModuleParametricDataSetType.Isc = moduleData.Isc.Value;
                pvModuleParametricDataSetType.IscSpecified = true;
            }

            if (moduleData.Length.HasValue)
            {
                pvModuleParametricDataSetType.Length = moduleData.Length.Value;
                pvModuleParametricDataSetType.LengthSpecified = true;
            }

            if (moduleData.MaxSystemVoltage.HasValue)
            {
                pvModuleParametricDataSetType.MaxSystemVoltage = moduleData.MaxSystemVoltage.Value;
                pvModuleParametricDataSetType.MaxSystemVoltageSpecified = true;
            }

            if (moduleData.MaxSystemCurrent.HasValue)
            {
                pvModuleParametricDataSetType.MaxSystemCurrent = moduleData.MaxSystemCurrent.Value;
                pvModuleParametricDataSetType.MaxSystemCurrentSpecified = true;
            }

            if (moduleData.Noct.HasValue)
            {
                pvModuleParametricDataSetType.Noct = moduleData.Noct.Value;
                pvModuleParametricDataSetType.NoctSpecified = true;
            }

            if (moduleData.Pmpp.HasValue)
            {
                pvModuleParametricDataSetType.Pmpp = moduleData.Pmpp.Value;
                pvModuleParametricDataSetType.PmppSpecified = true;
            }

            if (moduleData.PmppToleranceHighPercent.HasValue)
            {
                pvModuleParametricDataSetType.PmppToleranceHighPercent = moduleData.PmppToleranceHighPercent.Value;
                pvModuleParametricDataSetType.PmppToleranceHighPercentSpecified = true;
            }

            if (moduleData.PmppToleranceLowPercent.HasValue)
            {
                pvModuleParametricDataSetType.PmppToleranceLowPercent = moduleData.PmppToleranceLowPercent.Value;
                pvModuleParametricDataSetType.PmppToleranceLowPercentSpecified = true;
            }

            if (moduleData.Vmpp.HasValue)
            {
                pvModuleParametricDataSetType.Vmpp = moduleData.Vmpp.Value;
                pvModuleParametricDataSetType.VmppSpecified = true;
            }

            if (moduleData.Voc.HasValue)
            {
                pvModuleParametricDataSetType.Voc = moduleData.Voc.Value;
                pvModuleParametricDataSetType.VocSpecified = true;
            }

            if (moduleData.Width.HasValue)
            {
                pvModuleParametricDataSetType.Width = moduleData.Width.Value;
                pvModuleParametricDataSetType.WidthSpecified = true;
            }

            return pvModuleParametricDataSetType;
        }

        /// <summary>
        /// Builds a ModuleDefinition from module records keyed by data-set name, plus one
        /// simple-parameter record that every Init call also receives. The dictionary must be
        /// non-null; an empty one yields a definition filled only from the simple parameters.
        /// </summary>
        public static ModuleDefinition ModuleDataToKivaModuleeDefinitionType(Dictionary<string, ModuleData> equipmentModule, ModuleData pvaSimpleMixedParameters)
        {
            ModuleDefinition pvModuleDefinition = new ModuleDefinition();

            // The key must match exactly under the dictionary's comparer; records under any other
            // key are ignored.
            if (equipmentModule.ContainsKey("Sandia Labs"))
                pvModuleDefinition.InitSandiaDefinitionFields(equipmentModule["Sandia Labs"], pvaSimpleMixedParameters);

            // Independent of the Sandia check, so a dictionary holding both keys initialises both
            // sets of fields.
            if (equipmentModule.ContainsKey("CEC 5 Parameter"))
                pvModuleDefinition.InitFiveParameterDefinitionFields(equipmentModule["CEC 5 Parameter"], pvaSimpleMixedParameters);

            // Runs unconditionally and after both keyed data sets, so the simple definition fields
            // are always initialised last.
            pvModuleDefinition.InitSimpleDefinitionFields(pvaSimpleMixedParameters);

            return pvModuleDefinition;
        }
    }

    /// <summary>
    /// One display row for a single parameter: label and unit come from the parameter detail on
    /// each read, while the formatted value and the HasValue and Required flags are fixed at
    /// construction.
    /// </summary>
    public class ValueDescription
    {
        /// <summary>
        /// Decimal places kept when a double is formatted; being public and mutable, a change
        /// applies to every row built afterwards but not to rows already built.
        /// </summary>
        public static int MaxDoubleDigit = 6;

        /// <summary>
        /// Read on every Description or Unit access and never replaced after the constructor.
        /// </summary>
        private readonly IParameterDetail _parameterDetail;

        /// <summary>
        /// Returns an empty list, never null, when there is no definition or it has no Sandia data.
        /// Otherwise it always returns 42 rows in a fixed order, which is the order they are listed
        /// in.
        /// </summary>
        public static List<ValueDescription> CreateSandiaParamDescription(ModuleDefinition moduleDefinition)
        {
            List<ValueDescription> descriptions = new List<ValueDescription>();
            if (moduleDefinition == null || moduleDefinition.SandiaDefinition == null)
            {
                return descriptions;
            }

            ModuleDefinition.SandiaModuleDefinition sandiaDefinition = moduleDefinition.SandiaDefinition;
            descriptions.Add(new ValueDescription(ParameterDetails.ManufactureDate, sandiaDefinition.Vintage));
            descriptions.Add(new ValueDescription(ParameterDetails.Area, sandiaDefinition.Area));
            descriptions.Add(new ValueDescription(ParameterDetails.CellTechnology, sandiaDefinition.Material));
            // The third argument marks the row required: with a missing value the row still shows,
            // with NotFound true, instead of being hidden.
            descriptions.Add(new ValueDescription(ParameterDetails.CellCount, sandiaDefinition.SeriesCells, true));
            descriptions.Add(new ValueDescription(ParameterDetails.ParallelSubstrings, sandiaDefinition.ParallelCs));
            descriptions.Add(new ValueDescription(ParameterDetails.ShortCircuitCurrent, sandiaDefinition.Isco, true));
            descriptions.Add(new ValueDescription(ParameterDetails.OpenCircuitVoltage, sandiaDefinition.Voco, true));
            descriptions.Add(new ValueDescription(ParameterDetails.CurrentAtMPP, sandiaDefinition.Impo, true));
            descriptions.Add(new ValueDescription(ParameterDetails.VoltageAtMPP, sandiaDefinition.Vmpo, true));
            descriptions.Add(new ValueDescription(ParameterDetails.AlphaIscPercent, sandiaDefinition.AIsc, true));
            descriptions.Add(new ValueDescription(ParameterDetails.TemperatureCoefficientNominalPower, sandiaDefinition.GammaPmppPercent, true));
            descriptions.Add(new ValueDescription(ParameterDetails.AlphaImppPercent, sandiaDefinition.AImp, true));
            descriptions.Add(new ValueDescription(ParameterDetails.TemperatureCoefficientOpenCircuitVoltage, sandiaDefinition.BVoco, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaMbVoc, sandiaDefinition.MbVoc, true));
            descriptions.Add(new ValueDescription(ParameterDetails.BetaMppPercent, sandiaDefinition.BVmpo, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaMbVmpp, sandiaDefinition.MbVmp, true));
            // Rows without the flag, like this one, are hidden entirely when their value is null
            // or an empty string.
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaDiodeFactor, sandiaDefinition.N));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamA, sandiaDefinition.A));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamA0, sandiaDefinition.A0));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamA1, sandiaDefinition.A1));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamA2, sandiaDefinition.A2));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamA3, sandiaDefinition.A3));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamA4, sandiaDefinition.A4));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamB, sandiaDefinition.B));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamB0, sandiaDefinition.B0));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamB1, sandiaDefinition.B1));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamB2, sandiaDefinition.B2));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamB3, sandiaDefinition.B3));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamB4, sandiaDefinition.B4));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamB5, sandiaDefinition.B5));
            // All eight C coefficients are required, while the A and B coefficients above are not.
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamC0, sandiaDefinition.C0, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamC1, sandiaDefinition.C1, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamC2, sandiaDefinition.C2, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamC3, sandiaDefinition.C3, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamC4, sandiaDefinition.C4, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamC5, sandiaDefinition.C5, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamC6, sandiaDefinition.C6, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaParamC7, sandiaDefinition.C7, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaThermalVoltage, sandiaDefinition.DTc));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaDiffuseAcceptanceFactor, sandiaDefinition.Fd));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaIxo, sandiaDefinition.Ixo, true));
            descriptions.Add(new ValueDescription(ParameterDetails.SandiaIxxo, sandiaDefinition.Ixxo, true));

            return descriptions;
        }

        /// <summary>
        /// Same empty-list rule as the Sandia builder; when five-parameter data exists it yields 18
        /// rows.
        /// </summary>
        public static List<ValueDescription> CreateFiveParamDescription(ModuleDefinition moduleDefinition)
        {
            List<ValueDescription> descriptions = new List<ValueDescription>();
            if (moduleDefinition == null || moduleDefinition.FiveParameterDefinition == null)
            {
                return descriptions;
            }

            var fiveParameterDefinition = moduleDefinition.FiveParameterDefinition;

            descriptions.Add(new ValueDescription(ParameterDetails.Bipv, fiveParameterDefinition.Bipv));
            // A null date gives a missing-value row; a set date is formatted with its default text
            // under the current culture.
            descriptions.Add(new ValueDescription(ParameterDetails.MeasurementDate, fiveParameterDefinition.DateTime));
            descriptions.Add(new ValueDescription(ParameterDetails.Noct, fiveParameterDefinition.Tnoct));
            descriptions.Add(new ValueDescription(ParameterDetails.Area, fiveParameterDefinition.Ac));
            descriptions.Add(new ValueDescription(ParameterDetails.CellCount, fiveParameterDefinition.Ns));
            descriptions.Add(new ValueDescription(ParameterDetails.ShortCircuitCurrent, fiveParameterDefinition.IScRef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.OpenCircuitVoltage, fiveParameterDefinition.VOcRef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.CurrentAtMPP, fiveParameterDefinition.IMpRef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.VoltageAtMPP, fiveParameterDefinition.VMpRef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.AlphaIscPercent, fiveParameterDefinition.AlphaSc, true));
            descriptions.Add(new ValueDescription(ParameterDetails.TemperatureCoefficientOpenCircuitVoltage, fiveParameterDefinition.BetaOc, true));
            descriptions.Add(new ValueDescription(ParameterDetails.FiveParamAref, fiveParameterDefinition.ARef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.FiveParamILref, fiveParameterDefinition.ILRef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.FiveParamIoref, fiveParameterDefinition.IORef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.FiveParamRs, fiveParameterDefinition.Rs, true));
            descriptions.Add(new ValueDescription(ParameterDetails.FiveParamRshref, fiveParameterDefinition.RShRef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.FiveParamAdjust, fiveParameterDefinition.Adjust, true));
            // Unlike the simple description, the temperature coefficient of nominal power is not
            // required here.
            descriptions.Add(new ValueDescription(ParameterDetails.TemperatureCoefficientNominalPower, fiveParameterDefinition.GammaR));
            
            return descriptions;
        }

        /// <summary>
        /// Six rows, all required, so each is always visible and shows the missing-value state when
        /// empty.
        /// </summary>
        public static List<ValueDescription> CreateSimpleParamDescription(ModuleDefinition moduleDefinition)
        {
            List<ValueDescription> descriptions = new List<ValueDescription>();
            if (moduleDefinition == null || moduleDefinition.SimpleDefinition == null)
            {
                return descriptions;
            }

            var simpleParameterDefinition = moduleDefinition.SimpleDefinition;

            descriptions.Add(new ValueDescription(ParameterDetails.NominalPower, simpleParameterDefinition.PMaxRef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.OpenCircuitVoltage, simpleParameterDefinition.VOcRef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.ShortCircuitCurrent, simpleParameterDefinition.IScRef, true));
            descriptions.Add(new ValueDescription(ParameterDetails.TemperatureCoefficientNominalPower, simpleParameterDefinition.GammaMpp, true));
            descriptions.Add(new ValueDescription(ParameterDetails.TemperatureCoefficientOpenCircuitVoltage, simpleParameterDefinition.BetaOc, true));
            descriptions.Add(new ValueDescription(ParameterDetails.AlphaIscPercent, simpleParameterDefinition.AlphaSc, true));

            return descriptions;
        }

        /// <summary>
        /// Overload for the module view model: 17 rows, none required, so rows without a value are
        /// hidden. A null view model gives an empty list, but ParametricData is read without a
        /// check and must be non-null.
        /// </summary>
        public static List<ValueDescription> CreateDescription(PvModuleDefinitionViewModel moduleDefinition)
        {
            List<ValueDescription> descriptions = new List<ValueDescription>();
            if (moduleDefinition == null)
            {
                return descriptions;
            }

            // Model and Manufacturer are strings, so an empty name counts as missing just like
            // null.
            descriptions.Add(new ValueDescription(ParameterDetails.Model, moduleDefinition.Model));
            descriptions.Add(new ValueDescription(ParameterDetails.Manufacturer, moduleDefinition.Manufacturer));
            descriptions.Add(new ValueDescription(ParameterDetails.NominalPower, moduleDefinition.ParametricData.Pmpp));
            descriptions.Add(new ValueDescription(ParameterDetails.VoltageAtMPP, moduleDefinition.ParametricData.Vmpp));
            descriptions.Add(new ValueDescription(ParameterDetails.CurrentAtMPP, moduleDefinition.ParametricData.Impp));
            descriptions.Add(new ValueDescription(ParameterDetails.OpenCircuitVoltage, moduleDefinition.ParametricData.Voc));
            descriptions.Add(new ValueDescription(ParameterDetails.ShortCircuitCurrent, moduleDefinition.ParametricData.Isc));
            descriptions.Add(new ValueDescription(ParameterDetails.MaxSystemVoltage, moduleDefinition.ParametricData.MaxSystemVoltage));
            descriptions.Add(new ValueDescription(ParameterDetails.MaxSystemCurrent, moduleDefinition.ParametricData.MaxSystemCurrent));
            descriptions.Add(new ValueDescription(ParameterDetails.UpperPowerTolerance, moduleDefinition.ParametricData.PmppToleranceHighPercent));
            descriptions.Add(new ValueDescription(ParameterDetails.LowerPowerTolerance, moduleDefinition.ParametricData.PmppToleranceLowPercent));
            descriptions.Add(new ValueDescription(ParameterDetails.TemperatureCoefficientNominalPower, moduleDefinition.ParametricData.GammaPmppPercent));
            descriptions.Add(new ValueDescription(ParameterDetails.TemperatureCoefficientOpenCircuitVoltage, moduleDefinition.ParametricData.BetaVocPercent));
            descriptions.Add(new ValueDescription(ParameterDetails.Length, moduleDefinition.ParametricData.Length));
            descriptions.Add(new ValueDescription(ParameterDetails.Width, moduleDefinition.ParametricData.Width));
            descriptions.Add(new ValueDescription(ParameterDetails.Depth, moduleDefinition.ParametricData.Depth));
            descriptions.Add(new ValueDescription(ParameterDetails.Noct, moduleDefinition.ParametricData.Noct));
   
            return descriptions;
        }

        /// <summary>
        /// Inverter overload with 13 rows; only the minimum and maximum operating voltage rows are
        /// required. ParametricData must be non-null here too.
        /// </summary>
        public static List<ValueDescription> CreateDescription(PvInverterDefinitionViewModel inverterDefinition)
        {
            List<ValueDescription> descriptions = new List<ValueDescription>();
            if (inverterDefinition == null)
            {
                return descriptions;
            }
            
            descriptions.Add(new ValueDescription(ParameterDetails.MaxPowerDc, inverterDefinition.ParametricData.MaxDcInputPower));
            descriptions.Add(new ValueDescription(ParameterDetails.NominalDcPower, inverterDefinition.ParametricData.NominalPowerDc));
            descriptions.Add(new ValueDescription(ParameterDetails.MaxDcVoltage, inverterDefinition.ParametricData.MaxDcVoltage));
            descriptions.Add(new ValueDescription(ParameterDetails.MinOperatingVoltage, inverterDefinition.ParametricData.MinOperatingVoltage, true));
            descriptions.Add(new ValueDescription(ParameterDetails.MaxOperatingVoltage, inverterDefinition.ParametricData.MaxOperatingVoltage, true));
            descriptions.Add(new ValueDescription(ParameterDetails.MaxCurrentDc, inverterDefinition.ParametricData.MaxCurrentDc));
            descriptions.Add(new ValueDescription(ParameterDetails.MaxPowerAc, inverterDefinition.ParametricData.MaxPowerAc));
            descriptions.Add(new ValueDescription(ParameterDetails.GridVoltageRange, inverterDefinition.ParametricData.GridVoltageRange));
            descriptions.Add(new ValueDescription(ParameterDetails.GridFrequency, inverterDefinition.ParametricData.GridFrequency));
            descriptions.Add(new ValueDescription(ParameterDetails.MaxEfficiency, inverterDefinition.ParametricData.MaxEffeciency));
            // The weighted-efficiency row is filled from CedWeightedEffeciency; the Euro-weighted
            // value does not appear in this list.
            descriptions.Add(new ValueDescription(ParameterDetails.WeightedEffeciency, inverterDefinition.ParametricData.CedWeightedEffeciency));
            descriptions.Add(new ValueDescription(ParameterDetails.NumberOfInputsDc, inverterDefinition.ParametricData.NumberInputsDc));
            descriptions.Add(new ValueDescription(ParameterDetails.NumberOfMppTrackers, inverterDefinition.ParametricData.NumberMppTrackers));
            
            return descriptions;
        }

        /// <summary>
        /// Delegates to the parameter detail on every read; nothing is cached.
        /// </summary>
        public string Description 
        { 
            get
            { 
                return _parameterDetail.Description; 
            } 
        }
        public string Unit
        { 
            get
            {
                return _parameterDetail.Unit;
            }
        }
        /// <summary>
        /// Formatted once in the constructor; a later change to MaxDoubleDigit does not reach an
        /// existing row.
        /// </summary>
        public string Value { get; private set; }
        public bool HasValue { get; private set; }
        public bool Required{get; private set;} //This is from the UX design - If a required parameter is not found we display a warning icon instead of hiding the row

        /// <summary>
        /// A row with a value always shows whatever Required says; a row without one shows only
        /// when Required.
        /// </summary>
        public bool Visible
        {
            get
            {
                return HasValue || Required;
            }
        }

        /// <summary>
        /// Together with Visible this gives three states: hidden (missing and optional), shown with
        /// a value, and shown as not found (missing and required). A row with a value is never
        /// NotFound.
        /// </summary>
        public bool NotFound
        {
            get
            {
                return  Required && !HasValue;
            }
        }

        /// <summary>
        /// value can be any object; null and the empty string are the only inputs treated as
        /// missing, so a whitespace-only string or a zero number still counts as a value.
        /// </summary>
        public ValueDescription(IParameterDetail parameterDetail, object value, bool required = false)
        {
            Required = required;
            
            // Must be assigned before the branches below, because formatting reads Unit, which
            // goes through this field.
            _parameterDetail = parameterDetail;
            if (value == null || (value is string && string.IsNullOrEmpty((string)value)))
            {
                HasValue = false;
                // The missing-value text is a localized string looked up by resource key, and no
                // unit is appended to it.
                Value = ManagedLocale.Locale.LoadString("PVA:Resources:IDS_NoDataAvailable");
            }
            else
            {
                HasValue = true;
                // A nullable double that had a value arrives boxed as a plain double, so this test
                // matches both double and double? inputs; ints and other numbers fall to the plain
                // branch and are not rounded.
                if (value is double?)
                {
                    // Rounds to MaxDoubleDigit places, e.g. 12.3456789 with unit "V" gives
                    // "12.345679 V". The number is formatted under the current culture, and a null
                    // or empty unit leaves a trailing space.
                    Value = string.Format("{0} {1}", Math.Round((double)value, MaxDoubleDigit), Unit);
                }
                else
                {
                    // Strings, ints, dates and other values use their default text under the
                    // current culture, followed by a space and the unit.
                    Value = string.Format("{0} {1}", value, Unit);
                }
            }
        }
    }

}

namespace PVA.Project.Converters
{
    /// <summary>
    /// Multi-value converter for a TextBox's Text: the first bound value is the full text, and the
    /// second is the TextBox itself, which supplies the width and font used for measuring.
    /// </summary>
    public class TrimmingTextBoxConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects at least two values with the TextBox at index 1; textElem is used without a null
        /// check, so any other second value throws when its width is read.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // extract  values; a path that is not set yet shows as empty
            string path = values[0] as string ?? string.Empty;
            TextBox textElem = values[1] as TextBox;
            
            //the padding can change because the keyboard appears in tablet mode. 
            double maxSize = textElem.ActualWidth - 20;
            // Converting again after Loaded picks up the real ActualWidth, which is often 0 before
            // layout. The handler is taken off first, so each box has it once.
            textElem.Loaded -= textBox_Loaded;
            textElem.Loaded += textBox_Loaded;
            // A box narrower than 20 gives a negative limit; clamped to 0, any non-empty text
            // comes back as "..." because even one character plus the ellipsis cannot measure
            // below 0.
            if (maxSize < 0)
                maxSize = 0;

            // Measures with the TextBox's own font, so a font or size change moves the cut on the
            // next conversion.
            string s = GetStringWithEllipsis(textElem, path, maxSize);
            return s;
        }

        /// <summary>
        /// sender is the TextBox the handler was attached to in Convert.
        /// </summary>
        private void textBox_Loaded(object sender,RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Null when Text is not bound through a MultiBinding, in which case there is nothing
            // to refresh.
            var mbe = BindingOperations.GetMultiBindingExpression(textBox, TextBox.TextProperty);
            if (mbe != null)
            {
                // Sends the sources through Convert again, now with the laid-out ActualWidth.
                mbe.UpdateTarget();
            }
        }

        /// <summary>
        /// One-way only: the shortened text cannot be turned back into the full text, so a binding
        /// that writes back throws NotSupportedException.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        // Helper function to reverse a string
        private static string Reverse(string text)
        {
            // Null passes through, but the converter never sends null here, since the path is
            // coalesced to an empty string and the other calls pass concatenations.
            if (text == null) return null;

            // Works on UTF-16 code units; because the kept tail is reversed twice, its characters
            // end up in their original order.
            char[] charArray = text.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        // Helper function to calculate a TextBlock's width based on
        // its font properties and the length of the string it's showing.
        private static double GetExpectedWidth(TextBox textElem, string measString)
        {
            // The typeface copies the box's family, style, weight and stretch so the measurement
            // matches how the text renders.
            Typeface typeface = new Typeface(textElem.FontFamily,
                                             textElem.FontStyle,
                                             textElem.FontWeight,
                                             textElem.FontStretch);

            // Uses the current thread culture rather than the culture passed to Convert; the brush
            // affects only drawing, not width.
            var text = new FormattedText(measString, 
                                         System.Threading.Thread.CurrentThread.CurrentCulture, 
                                         textElem.FlowDirection,
                                         typeface, 
                                         textElem.FontSize, 
                                         textElem.Foreground);


            // Device-independent units, the same units as ActualWidth, so the two compare
            // directly.
            return text.Width;
        }

        // Helper function to crop a string and add an ellipsis if it would
        // not fit in a given space.
        private static string GetStringWithEllipsis(TextBox textElem, string measString, double maxSize)
        {
            // If the string will already fit, just return it
            if (GetExpectedWidth(textElem, measString) < maxSize)
            {
                // The comparison is strict: text exactly as wide as the limit is still cut.
                return measString;
            }

            // Reversing lets the loop walk the original text from its end, so the part that
            // survives is the tail, such as a file name at the end of a long path.
            string smallEnough = Reverse(measString);
            // Holds the kept characters in reversed order until the final Reverse.
            string smallString = "";
            // Counts kept characters; the check after the loop also uses it to tell whether every
            // character was accepted.
            int index = 0;
            // Each step adds one more trailing character while the candidate with it plus "..."
            // still fits. Every step re-measures the text, so the cost grows with the length of
            // the path.
            while (index < smallEnough.Length)
            {
                // The candidate is the reversed tail plus "...", the same characters as the text
                // finally returned. Whenever at least one character is kept, that returned text
                // was measured below maxSize.
                if (GetExpectedWidth(textElem, smallString + smallEnough[index] + "...") >= maxSize)
                {
                    break;
                }
                // A character is kept only after the candidate including it has fitted.
                smallString += smallEnough[index];
                index++;
            }

            // Reached when every character was accepted, as with an empty string and a limit of 0;
            // the input is then returned unchanged.
            if (index >= smallEnough.Length)
            {
                return measString;
            }

            // Reversing the reversed tail plus "..." puts the ellipsis in front and restores
            // order: for "C:\data\file.txt" with room for "txt.elif..." the loop keeps eight
            // characters and this returns "...file.txt".
            return Reverse(smallString + "...");
        }
    }
}
