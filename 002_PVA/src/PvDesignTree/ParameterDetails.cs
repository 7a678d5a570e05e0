/*
 * Holds one shared ParameterDetail instance for each PV design parameter. Each instance is built
 * from a localized-string resource key and a second string that is either a unit resource key or
 * empty. Most numeric entries also pass a ParameterRange, and some pass a trailing integer as
 * well. Entries built with the two-argument constructor, or with an explicit null range, supply no
 * bounds at this level. The fields are static readonly, so each object is created once, no later
 * than the first access to the class, and all callers share the same instances and cannot replace
 * them.
 */
using System;
using PVA;
using PVA.ViewModels;
using ManagedLocale;
using PVA.Utils;

namespace PVA.PvDesignTree
{
    public static class ParameterDetails
    {
        /// <summary>
        /// Text entries such as Model and Manufacturer use the two-argument constructor with an
        /// empty second argument, so they pass neither a unit key nor a range.
        /// </summary>
        public static readonly ParameterDetail<string> Model =
            new ParameterDetail<string>("PVA:Resources:IDS_Model", string.Empty);

        public static readonly ParameterDetail<string> Manufacturer =
            new ParameterDetail<string>("PVA:Resources:IDS_Manufacturer", string.Empty);

        /// <summary>
        /// The system limit, tolerance and dimension entries that follow pass an explicit null
        /// range, so they set only a label key and a unit key and supply no bounds here.
        /// </summary>
        public static readonly ParameterDetail<double> MaxSystemVoltage =
            new ParameterDetail<double>("PVA:Resources:IDS_MaxSystemVoltage", "PVA:Resources:IDS_UnitsV", null);

        public static readonly ParameterDetail<double> MaxSystemCurrent =
            new ParameterDetail<double>("PVA:Resources:IDS_MaxSystemCurrent", "PVA:Resources:IDS_UnitsA", null);

        /// <summary>
        /// Both tolerance entries share the percent unit key and pass a null range.
        /// </summary>
        public static readonly ParameterDetail<double> UpperPowerTolerance =
            new ParameterDetail<double>("PVA:Resources:IDS_UpperPowerTolerance", "PVA:Resources:IDS_UnitsPercent", null);

        public static readonly ParameterDetail<double> LowerPowerTolerance =
            new ParameterDetail<double>("PVA:Resources:IDS_LowerPowerTolerance", "PVA:Resources:IDS_UnitsPercent", null);

        /// <summary>
        /// Length, Width and Depth all use the millimetre unit key together with a null range.
        /// </summary>
        public static readonly ParameterDetail<double> Length =
            new ParameterDetail<double>("PVA:Resources:IDS_Length", "PVA:Resources:IDS_UnitsMm", null);

        public static readonly ParameterDetail<double> Width =
            new ParameterDetail<double>("PVA:Resources:IDS_Width", "PVA:Resources:IDS_UnitsMm", null);

        public static readonly ParameterDetail<double> Depth =
            new ParameterDetail<double>("PVA:Resources:IDS_Depth", "PVA:Resources:IDS_UnitsMm", null);

        /// <summary>
        /// MaxPowerDc, NominalDcPower and MaxPowerAc share the watt unit key, the range 50 to
        /// 5000000 and the trailing integer 0. A value of 40 therefore falls below their range.
        /// </summary>
        public static readonly ParameterDetail<double> MaxPowerDc =
            new ParameterDetail<double>("PVA:Resources:IDS_MaxPowerDc",
                                                       "PVA:Resources:IDS_UnitsW",
                                                       new ParameterRange<double>(50, 5000000),
                                                       0);

        public static readonly ParameterDetail<double> NominalDcPower =
            new ParameterDetail<double>("PVA:Resources:IDS_NominalDcPower",
                                                       "PVA:Resources:IDS_UnitsW",
                                                       new ParameterRange<double>(50, 5000000),
                                                       0);

        /// <summary>
        /// MaxDcVoltage, MinOperatingVoltage and MaxOperatingVoltage share the volt unit key, the
        /// range 20 to 2000 and the trailing integer 1. A value of 10 lies outside that range, and
        /// 20 and 2000 are its ends.
        /// </summary>
        public static readonly ParameterDetail<double> MaxDcVoltage =
            new ParameterDetail<double>("PVA:Resources:IDS_MaxDcVoltage",
                                                   "PVA:Resources:IDS_UnitsV",
                                                   new ParameterRange<double>(20, 2000),
                                                   1);

        public static readonly ParameterDetail<double> MinOperatingVoltage =
            new ParameterDetail<double>("PVA:Resources:IDS_MinOperatingVoltage",
                                                       "PVA:Resources:IDS_UnitsV",
                                                       new ParameterRange<double>(20, 2000),
                                                       1);

        /// <summary>
        /// Nothing in this entry ties it to MinOperatingVoltage; the two are independent objects
        /// with identical bounds.
        /// </summary>
        public static readonly ParameterDetail<double> MaxOperatingVoltage =
            new ParameterDetail<double>("PVA:Resources:IDS_MaxOperatingVoltage",
                                                        "PVA:Resources:IDS_UnitsV",
                                                        new ParameterRange<double>(20, 2000),
                                                        1);

        /// <summary>
        /// Uses the ampere unit key with the range 1 to 10000, which is far wider than the 0.1 to
        /// 50 used by the current entries further down.
        /// </summary>
        public static readonly ParameterDetail<double> MaxCurrentDc =
            new ParameterDetail<double>("PVA:Resources:IDS_MaxCurrentDc",
                                                   "PVA:Resources:IDS_UnitsA",
                                                   new ParameterRange<double>(1, 10000),
                                                   1);

        /// <summary>
        /// Uses the same range and trailing integer as MaxPowerDc, even though it is a separate
        /// entry with its own label key.
        /// </summary>
        public static readonly ParameterDetail<double> MaxPowerAc =
            new ParameterDetail<double>("PVA:Resources:IDS_MaxPowerAc",
                                            "PVA:Resources:IDS_UnitsW",
                                            new ParameterRange<double>(50, 5000000), 0);

        /// <summary>
        /// Grid voltage and grid frequency pass a null range, like the system limits above.
        /// </summary>
        public static readonly ParameterDetail<double> GridVoltageRange =
            new ParameterDetail<double>("PVA:Resources:IDS_GridVoltageRange", "PVA:Resources:IDS_UnitsV", null);

        public static readonly ParameterDetail<double> GridFrequency =
            new ParameterDetail<double>("PVA:Resources:IDS_GridFrequency", "PVA:Resources:IDS_UnitsHz", null);

        /// <summary>
        /// Both efficiency entries use the percent unit key, the range 0.1 to 100 and the trailing
        /// integer 3. A value of 0 lies outside the range, and 100 is its upper end.
        /// </summary>
        public static readonly ParameterDetail<double> MaxEfficiency =
            new ParameterDetail<double>("PVA:Resources:IDS_MaxEfficiency",
                                                       "PVA:Resources:IDS_UnitsPercent",
                                                       new ParameterRange<double>(0.1, 100),
                                                       3);


        public static readonly ParameterDetail<double> WeightedEffeciency =
            new ParameterDetail<double>("PVA:Resources:IDS_WeightedEffeciency",
                                                       "PVA:Resources:IDS_UnitsPercent",
                                                       new ParameterRange<double>(0.1, 100),
                                                       3);

        /// <summary>
        /// Integer counts use ParameterDetail&lt;int&gt; with an empty unit argument and an integer
        /// range. NumberOfInputsDc and NumberOfMppTrackers share 1 to 20 and pass no trailing
        /// integer.
        /// </summary>
        public static readonly ParameterDetail<int> NumberOfInputsDc =
            new ParameterDetail<int>("PVA:Resources:IDS_NumberOfInputsDc",
                                        string.Empty,
                                        new ParameterRange<int>(1, 20));

        public static readonly ParameterDetail<int> NumberOfMppTrackers =
            new ParameterDetail<int>("PVA:Resources:IDS_NumberOfMppTrackers",
                                        string.Empty,
                                        new ParameterRange<int>(1, 20));

        /// <summary>
        /// Uses the square metre unit key with the range 0.01 to 100 and no trailing integer.
        /// </summary>
        public static readonly ParameterDetail<double> Area =
            new ParameterDetail<double>("PVA:Resources:IDS_Area",
                                                   "PVA:Resources:IDS_UnitsSquareM",
                                                   new ParameterRange<double>(0.01, 100));

        /// <summary>
        /// Uses the volt unit key with the range 4 to 1000. Its upper end is lower than the 2000
        /// allowed for the DC voltage entries above.
        /// </summary>
        public static readonly ParameterDetail<double> OpenCircuitVoltage =
            new ParameterDetail<double>("PVA:Resources:IDS_OpenCircuitVoltage",
                                                       "PVA:Resources:IDS_UnitsV",
                                                       new ParameterRange<double>(4, 1000),
                                                       1);

        /// <summary>
        /// ShortCircuitCurrent and CurrentAtMPP share the ampere unit key, the range 0.1 to 50 and
        /// the trailing integer 1.
        /// </summary>
        public static readonly ParameterDetail<double> ShortCircuitCurrent =
            new ParameterDetail<double>("PVA:Resources:IDS_ShortCircuitCurrent",
                                                       "PVA:Resources:IDS_UnitsA",
                                                       new ParameterRange<double>(0.1, 50),
                                                       1);

        /// <summary>
        /// The percent-per-kelvin coefficients use the range -2 to 2. This entry passes the
        /// trailing integer 1, while AlphaIscPercent, AlphaImppPercent and BetaMppPercent pass
        /// none.
        /// </summary>
        public static readonly ParameterDetail<double> TemperatureCoefficientOpenCircuitVoltage =
            new ParameterDetail<double>("PVA:Resources:IDS_TemperatureCoefficientOpenCircuitVoltage",
                                                       "PVA:Resources:IDS_UnitsPercentOverKelvin",
                                                       new ParameterRange<double>(-2, 2),
                                                       1);

        /// <summary>
        /// Same unit key and range as the entry above, but it has no trailing integer.
        /// </summary>
        public static readonly ParameterDetail<double> AlphaIscPercent =
            new ParameterDetail<double>("PVA:Resources:IDS_AlphaIscPercent",
                                                       "PVA:Resources:IDS_UnitsPercentOverKelvin",
                                                       new ParameterRange<double>(-2, 2));

        /// <summary>
        /// An integer entry with an empty unit argument and the range 1 to 1000.
        /// </summary>
        public static readonly ParameterDetail<int> CellCount =
            new ParameterDetail<int>("PVA:Resources:IDS_CellCount",
                                                   string.Empty,
                                                   new ParameterRange<int>(1, 1000));

        /// <summary>
        /// Uses the same range and trailing integer as ShortCircuitCurrent.
        /// </summary>
        public static readonly ParameterDetail<double> CurrentAtMPP =
            new ParameterDetail<double>("PVA:Resources:IDS_CurrentAtMPP",
                                                   "PVA:Resources:IDS_UnitsA",
                                                   new ParameterRange<double>(0.1, 50),
                                                   1);

        /// <summary>
        /// Allows 2 to 1000 volts, a lower floor than the 4 used by OpenCircuitVoltage.
        /// </summary>
        public static readonly ParameterDetail<double> VoltageAtMPP =
            new ParameterDetail<double>("PVA:Resources:IDS_VoltageAtMPP",
                                                   "PVA:Resources:IDS_UnitsV",
                                                   new ParameterRange<double>(2, 1000),
                                                   1);

        /// <summary>
        /// Uses its own Wp unit key and the range 4 to 1000, unlike the watt entries above, whose
        /// range is 50 to 5000000.
        /// </summary>
        public static readonly ParameterDetail<double> NominalPower =
            new ParameterDetail<double>("PVA:Resources:IDS_NominalPower",
                                                   "PVA:Resources:IDS_UnitsWp",
                                                   new ParameterRange<double>(4, 1000),
                                                   1);

        /// <summary>
        /// This coefficient's range is asymmetric, -5 to 2, and the entry passes the trailing
        /// integer 2. So -4 lies inside the range while 3 lies outside it.
        /// </summary>
        public static readonly ParameterDetail<double> TemperatureCoefficientNominalPower =
            new ParameterDetail<double>("PVA:Resources:IDS_TemperatureCoefficientNominalPower",
                                                       "PVA:Resources:IDS_UnitsPercentOverKelvin",
                                                       new ParameterRange<double>(-5, 2),
                                                       2);

        /// <summary>
        /// A bool entry built with the two-argument constructor, so it has no unit key and no
        /// range.
        /// </summary>
        public static readonly ParameterDetail<bool> Bipv =
            new ParameterDetail<bool>("PVA:Resources:IDS_Bipv", string.Empty);

        /// <summary>
        /// A DateTime entry that passes an empty unit argument and an explicit null range.
        /// </summary>
        public static readonly ParameterDetail<DateTime> MeasurementDate =
            new ParameterDetail<DateTime>("PVA:Resources:IDS_MeasurementDate",
                                                        string.Empty,
                                                        null);

        /// <summary>
        /// Has no unit key but does have the range 20 to 70 and the trailing integer 1.
        /// </summary>
        public static readonly ParameterDetail<double> Noct =
            new ParameterDetail<double>("PVA:Resources:IDS_Noct",
                                                   string.Empty,
                                                   new ParameterRange<double>(20, 70),
                                                   1);

        /// <summary>
        /// The FiveParam entries pass no unit key and no trailing integer, and each has its own
        /// range; this one allows 0.1 to 10.
        /// </summary>
        public static readonly ParameterDetail<double> FiveParamAref =
            new ParameterDetail<double>("PVA:Resources:IDS_FiveParamAref",
                                                       string.Empty,
                                                       new ParameterRange<double>(0.1, 10));

        /// <summary>
        /// Allows 0.1 to 20, which is twice the upper end of FiveParamAref.
        /// </summary>
        public static readonly ParameterDetail<double> FiveParamILref =
            new ParameterDetail<double>("PVA:Resources:IDS_FiveParamILref",
                                                       string.Empty,
                                                       new ParameterRange<double>(0.1, 20));

        /// <summary>
        /// The range 1e-20 to 1e-6 spans fourteen powers of ten. A value such as 1e-10 lies inside
        /// it, while 1e-5 is above it.
        /// </summary>
        public static readonly ParameterDetail<double> FiveParamIoref =
            new ParameterDetail<double>("PVA:Resources:IDS_FiveParamIoref",
                                                       string.Empty,
                                                       new ParameterRange<double>(1e-20, 1e-6));

        /// <summary>
        /// The range here is 0.001 to 100, and FiveParamRshref below uses 10 to 1e6, so the two
        /// ranges overlap only between 10 and 100.
        /// </summary>
        public static readonly ParameterDetail<double> FiveParamRs =
            new ParameterDetail<double>("PVA:Resources:IDS_FiveParamRs",
                                                       string.Empty,
                                                       new ParameterRange<double>(0.001, 100));

        public static readonly ParameterDetail<double> FiveParamRshref =
            new ParameterDetail<double>("PVA:Resources:IDS_FiveParamRshref",
                                                       string.Empty,
                                                       new ParameterRange<double>(10, 1e6));

        /// <summary>
        /// The only FiveParam range that allows negative values, from -100 to 100.
        /// </summary>
        public static readonly ParameterDetail<double> FiveParamAdjust =
            new ParameterDetail<double>("PVA:Resources:IDS_FiveParamAdjust",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        /// <summary>
        /// Stored as a string detail with no range, unlike MeasurementDate, which is typed
        /// DateTime.
        /// </summary>
        public static readonly ParameterDetail<string> ManufactureDate =
            new ParameterDetail<string>("PVA:Resources:IDS_ManufactureDate",
                                                        string.Empty);

        /// <summary>
        /// A text entry with an empty second argument, like Model and Manufacturer.
        /// </summary>
        public static readonly ParameterDetail<string> CellTechnology =
            new ParameterDetail<string>("PVA:Resources:IDS_CellTechnology",
                                                        string.Empty);

        /// <summary>
        /// An integer entry with an empty unit argument and the range 1 to 100.
        /// </summary>
        public static readonly ParameterDetail<int> ParallelSubstrings =
            new ParameterDetail<int>("PVA:Resources:IDS_ParallelSubstrings",
                                                    string.Empty,
                                                    new ParameterRange<int>(1, 100));

        /// <summary>
        /// Shares the percent-per-kelvin unit key and the range -2 to 2 with AlphaIscPercent.
        /// </summary>
        public static readonly ParameterDetail<double> AlphaImppPercent =
            new ParameterDetail<double>("PVA:Resources:IDS_AlphaImppPercent",
                                                       "PVA:Resources:IDS_UnitsPercentOverKelvin",
                                                       new ParameterRange<double>(-2, 2));

        /// <summary>
        /// The Sandia entries pass no unit key and no trailing integer. SandiaMbVoc and
        /// SandiaMbVmpp share the range -10 to 10.
        /// </summary>
        public static readonly ParameterDetail<double> SandiaMbVoc =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaMbVoc",
                                                       string.Empty,
                                                       new ParameterRange<double>(-10, 10));

        /// <summary>
        /// Shares the unit key and range of the other Alpha and Beta percent entries.
        /// </summary>
        public static readonly ParameterDetail<double> BetaMppPercent =
            new ParameterDetail<double>("PVA:Resources:IDS_BetaMppPercent",
                                                       "PVA:Resources:IDS_UnitsPercentOverKelvin",
                                                       new ParameterRange<double>(-2, 2));

        public static readonly ParameterDetail<double> SandiaMbVmpp =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaMbVmpp",
                                                       string.Empty,
                                                       new ParameterRange<double>(-10, 10));

        /// <summary>
        /// SandiaDiodeFactor and SandiaThermalVoltage share the range 0.1 to 10, which
        /// FiveParamAref also uses.
        /// </summary>
        public static readonly ParameterDetail<double> SandiaDiodeFactor =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaDiodeFactor",
                                                       string.Empty,
                                                       new ParameterRange<double>(0.1, 10));

        /// <summary>
        /// The range -5 to -1 lies entirely below zero, so 0 and every positive value fall outside
        /// it.
        /// </summary>
        public static readonly ParameterDetail<double> SandiaParamA =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamA",
                                                       string.Empty,
                                                       new ParameterRange<double>(-5, -1));

        /// <summary>
        /// SandiaParamA0 to A4, B0 to B5 and C0 to C7 all use the same symmetric range, -100 to
        /// 100.
        /// </summary>
        public static readonly ParameterDetail<double> SandiaParamA0 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamA0",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamA1 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamA1",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamA2 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamA2",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamA3 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamA3",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamA4 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamA4",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        /// <summary>
        /// The range -1 to -0.01 is also entirely negative and ends short of zero, so -0.5 lies
        /// inside it but -0.001 does not.
        /// </summary>
        public static readonly ParameterDetail<double> SandiaParamB =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamB",
                                                       string.Empty,
                                                       new ParameterRange<double>(-1, -0.01));

        /// <summary>
        /// Back to the symmetric range -100 to 100 shared by the numbered Sandia parameters.
        /// </summary>
        public static readonly ParameterDetail<double> SandiaParamB0 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamB0",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamB1 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamB1",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamB2 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamB2",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamB3 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamB3",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamB4 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamB4",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamB5 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamB5",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        /// <summary>
        /// The C series runs from C0 to C7, eight entries, each built the same way as the B series.
        /// </summary>
        public static readonly ParameterDetail<double> SandiaParamC0 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamC0",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamC1 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamC1",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamC2 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamC2",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamC3 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamC3",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamC4 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamC4",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamC5 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamC5",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamC6 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamC6",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        public static readonly ParameterDetail<double> SandiaParamC7 =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaParamC7",
                                                       string.Empty,
                                                       new ParameterRange<double>(-100, 100));

        /// <summary>
        /// Shares the range 0.1 to 10 with SandiaDiodeFactor.
        /// </summary>
        public static readonly ParameterDetail<double> SandiaThermalVoltage =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaThermalVoltage",
                                                       string.Empty,
                                                       new ParameterRange<double>(0.1, 10));

        /// <summary>
        /// The range 0 to 1 starts at zero, as do the ranges of SandiaIxo and SandiaIxxo below.
        /// </summary>
        public static readonly ParameterDetail<double> SandiaDiffuseAcceptanceFactor =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaDiffuseAcceptanceFactor",
                                                       string.Empty,
                                                       new ParameterRange<double>(0, 1));

        /// <summary>
        /// SandiaIxo and SandiaIxxo share the range 0 to 1000.
        /// </summary>
        public static readonly ParameterDetail<double> SandiaIxo =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaIxo",
                                                       string.Empty,
                                                       new ParameterRange<double>(0, 1000));

        public static readonly ParameterDetail<double> SandiaIxxo =
            new ParameterDetail<double>("PVA:Resources:IDS_SandiaIxxo",
                                                       string.Empty,
                                                       new ParameterRange<double>(0, 1000));
    }
}
