/*
 * Holds the module and inverter definitions of a design as XmlSerializer maps them. Each
 * definition's id is an XML attribute, and every other property is a child element named after the
 * property, so renaming a property changes which element it reads and writes. A PvModuleType or
 * PvInverterType in the design points to a definition by putting its id in idref. In the data
 * sets, each number has a bool ...Specified property that XmlSerializer checks before writing the
 * number and sets to true when it reads the element. XmlIgnore keeps the flag itself out of the
 * file.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Lanlevio.SchemaUtils
{
    /// <summary>
    /// A module type used by the design; modules refer to it by id.
    /// </summary>
    public class PvModuleDefinitionType
    {
        /// <summary>
        /// Matched by the idref of each PvModuleType in the design; nothing in these types checks
        /// that ids are unique or that every idref has a definition.
        /// </summary>
        [XmlAttribute]
        public string id { get; set; }

        /// <summary>
        /// Kept as the text found; a null string leaves the element out of the written file.
        /// </summary>
        public string Manufacturer { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// Null when the file has no ParametricData element, so readers must check it before using
        /// any datasheet value.
        /// </summary>
        public PvModuleParametericDataSetType ParametricData { get; set; }
    }

    /// <summary>
    /// An inverter type used by the design; inverters refer to it by id.
    /// </summary>
    public class PvInverterDefinitionType
    {
        /// <summary>
        /// Matched by the idref of each PvInverterType in the design.
        /// </summary>
        [XmlAttribute]
        public string id { get; set; }

        public string Manufacturer { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// Null when the file has no ParametricData element.
        /// </summary>
        public PvInverterParametricDataSetType ParametricData { get; set; }

        /// <summary>
        /// Holds every attribute of the element other than id, so those attributes survive a read
        /// and write. Utils.GetAttribute reads them. Utils.GetNewAttributeList returns a new array,
        /// which must be assigned back here for a change to be kept. The module definition has no
        /// such array, so extra attributes on it are dropped when it is read.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }
    }

    /// <summary>
    /// A module's datasheet values. A number is present only when its Specified flag is set.
    /// </summary>
    public class PvModuleParametericDataSetType
    {
        /// <summary>
        /// Strings have no Specified flag: a null string is left out when written, a missing
        /// element leaves it null, and an empty element reads as an empty string.
        /// </summary>
        public string Notes { get; set; }
        /// <summary>
        /// Dates are kept as the text found in the file and are not parsed here.
        /// </summary>
        public string ModuleManufDate { get; set; }
        public string MeasurementDate { get; set; }
        public string CellTechnology { get; set; }
        /// <summary>
        /// Read with XmlConvert, so the element must hold a whole number; text such as 60.0 makes
        /// Deserialize throw.
        /// </summary>
        public int CellCount { get; set; }
        /// <summary>
        /// Example: with CellCount 60 and this flag false, no CellCount element is written. Reading
        /// &lt;CellCount&gt;60&lt;/CellCount&gt; sets CellCount to 60 and this flag to true. Code
        /// that sets a value must also set its flag, or the value is lost on save.
        /// </summary>
        [XmlIgnore] public bool CellCountSpecified { get; set; }
        public int ParallelSubstrings { get; set; }
        [XmlIgnore] public bool ParallelSubstringsSpecified { get; set; }
        public string ConnectorType { get; set; }
        public int BypassDiodeCount { get; set; }
        [XmlIgnore] public bool BypassDiodeCountSpecified { get; set; }
        public string BIPV { get; set; }
        public string MountingType { get; set; }
        public string ModuleType { get; set; }
        public string ModuleConstruction { get; set; }
        public string FrameMaterial { get; set; }
        /// <summary>
        /// Doubles are read and written with XmlConvert, so the file always uses a dot as the
        /// decimal separator, whatever the current culture.
        /// </summary>
        public double CableDiameter { get; set; }
        [XmlIgnore] public bool CableDiameterSpecified { get; set; }
        public double FuseRating { get; set; }
        [XmlIgnore] public bool FuseRatingSpecified { get; set; }
        public string MaterialsWarrantyYears { get; set; }
        public string PowerWarrantyYears { get; set; }
        /// <summary>
        /// When the flag is false, the value is 0 after a read, so code must test the flag, not the
        /// value, to tell an absent number from a real zero.
        /// </summary>
        public double Pptc { get; set; }
        [XmlIgnore] public bool PptcSpecified { get; set; }
        public double Pmpp { get; set; }
        [XmlIgnore] public bool PmppSpecified { get; set; }
        /// <summary>
        /// The high and low tolerances each have their own flag, so either one can be present
        /// without the other.
        /// </summary>
        public double PmppToleranceHighPercent { get; set; }
        [XmlIgnore] public bool PmppToleranceHighPercentSpecified { get; set; }
        public double PmppToleranceLowPercent { get; set; }
        [XmlIgnore] public bool PmppToleranceLowPercentSpecified { get; set; }
        public double Vmpp { get; set; }
        [XmlIgnore] public bool VmppSpecified { get; set; }
        public double CecVmppLowLight { get; set; }
        [XmlIgnore] public bool CecVmppLowLightSpecified { get; set; }
        public double CecImppLowLight { get; set; }
        [XmlIgnore] public bool CecImppLowLightSpecified { get; set; }
        public double CecVmppNoct { get; set; }
        [XmlIgnore] public bool CecVmppNoctSpecified { get; set; }
        public double Impp { get; set; }
        [XmlIgnore] public bool ImppSpecified { get; set; }
        public double CecImppNoct { get; set; }
        [XmlIgnore] public bool CecImppNoctSpecified { get; set; }
        public double Voc { get; set; }
        [XmlIgnore] public bool VocSpecified { get; set; }
        public double Isc { get; set; }
        [XmlIgnore] public bool IscSpecified { get; set; }
        public double MaxSystemVoltage { get; set; }
        [XmlIgnore] public bool MaxSystemVoltageSpecified { get; set; }
        public double MaxSystemCurrent { get; set; }
        [XmlIgnore] public bool MaxSystemCurrentSpecified { get; set; }
        public double PowerSqFt { get; set; }
        [XmlIgnore] public bool PowerSqFtSpecified { get; set; }
        public double Efficiency { get; set; }
        [XmlIgnore] public bool EfficiencySpecified { get; set; }
        /// <summary>
        /// The FiveParam values and the Sandia values are independent optional numbers; nothing
        /// here requires either set to be complete, so a consumer must check each flag it needs.
        /// </summary>
        public double FiveParamAref { get; set; }
        [XmlIgnore] public bool FiveParamArefSpecified { get; set; }
        public double FiveParamILref { get; set; }
        [XmlIgnore] public bool FiveParamILrefSpecified { get; set; }
        public double FiveParamIoref { get; set; }
        [XmlIgnore] public bool FiveParamIorefSpecified { get; set; }
        public double FiveParamRs { get; set; }
        [XmlIgnore] public bool FiveParamRsSpecified { get; set; }
        public double FiveParamRshref { get; set; }
        [XmlIgnore] public bool FiveParamRshrefSpecified { get; set; }
        public double FiveParamAdjust { get; set; }
        [XmlIgnore] public bool FiveParamAdjustSpecified { get; set; }
        public double SandiaIxo { get; set; }
        [XmlIgnore] public bool SandiaIxoSpecified { get; set; }
        public double SandiaIxxo { get; set; }
        [XmlIgnore] public bool SandiaIxxoSpecified { get; set; }
        public double SandiaDiodeFactor { get; set; }
        [XmlIgnore] public bool SandiaDiodeFactorSpecified { get; set; }
        public double SandiaThermalVoltage { get; set; }
        [XmlIgnore] public bool SandiaThermalVoltageSpecified { get; set; }
        public double SandiaMbVoc { get; set; }
        [XmlIgnore] public bool SandiaMbVocSpecified { get; set; }
        public double SandiaMbVmpp { get; set; }
        [XmlIgnore] public bool SandiaMbVmppSpecified { get; set; }
        public double Noct { get; set; }
        [XmlIgnore] public bool NoctSpecified { get; set; }
        public double GammaPmppPercent { get; set; }
        [XmlIgnore] public bool GammaPmppPercentSpecified { get; set; }
        public double BetaVocPercent { get; set; }
        [XmlIgnore] public bool BetaVocPercentSpecified { get; set; }
        public double BetaMppPercent { get; set; }
        [XmlIgnore] public bool BetaMppPercentSpecified { get; set; }
        public double AlphaIscPercent { get; set; }
        [XmlIgnore] public bool AlphaIscPercentSpecified { get; set; }
        public double AlphaImppPercent { get; set; }
        [XmlIgnore] public bool AlphaImppPercentSpecified { get; set; }
        public double SandiaTempFactorA { get; set; }
        [XmlIgnore] public bool SandiaTempFactorASpecified { get; set; }
        public double SandiaTempFactorB { get; set; }
        [XmlIgnore] public bool SandiaTempFactorBSpecified { get; set; }
        /// <summary>
        /// The SandiaCoef values A0 to A4, B0 to B5 and C0 to C7 are separate properties, not
        /// arrays, so each coefficient is its own element with its own flag.
        /// </summary>
        public double SandiaCoefA0 { get; set; }
        [XmlIgnore] public bool SandiaCoefA0Specified { get; set; }
        public double SandiaCoefA1 { get; set; }
        [XmlIgnore] public bool SandiaCoefA1Specified { get; set; }
        public double SandiaCoefA2 { get; set; }
        [XmlIgnore] public bool SandiaCoefA2Specified { get; set; }
        public double SandiaCoefA3 { get; set; }
        [XmlIgnore] public bool SandiaCoefA3Specified { get; set; }
        public double SandiaCoefA4 { get; set; }
        [XmlIgnore] public bool SandiaCoefA4Specified { get; set; }
        public double SandiaCoefB0 { get; set; }
        [XmlIgnore] public bool SandiaCoefB0Specified { get; set; }
        public double SandiaCoefB1 { get; set; }
        [XmlIgnore] public bool SandiaCoefB1Specified { get; set; }
        public double SandiaCoefB2 { get; set; }
        [XmlIgnore] public bool SandiaCoefB2Specified { get; set; }
        public double SandiaCoefB3 { get; set; }
        [XmlIgnore] public bool SandiaCoefB3Specified { get; set; }
        public double SandiaCoefB4 { get; set; }
        [XmlIgnore] public bool SandiaCoefB4Specified { get; set; }
        public double SandiaCoefB5 { get; set; }
        [XmlIgnore] public bool SandiaCoefB5Specified { get; set; }
        public double SandiaCoefC0 { get; set; }
        [XmlIgnore] public bool SandiaCoefC0Specified { get; set; }
        public double SandiaCoefC1 { get; set; }
        [XmlIgnore] public bool SandiaCoefC1Specified { get; set; }
        public double SandiaCoefC2 { get; set; }
        [XmlIgnore] public bool SandiaCoefC2Specified { get; set; }
        public double SandiaCoefC3 { get; set; }
        [XmlIgnore] public bool SandiaCoefC3Specified { get; set; }
        public double SandiaCoefC4 { get; set; }
        [XmlIgnore] public bool SandiaCoefC4Specified { get; set; }
        public double SandiaCoefC5 { get; set; }
        [XmlIgnore] public bool SandiaCoefC5Specified { get; set; }
        public double SandiaCoefC6 { get; set; }
        [XmlIgnore] public bool SandiaCoefC6Specified { get; set; }
        public double SandiaCoefC7 { get; set; }
        [XmlIgnore] public bool SandiaCoefC7Specified { get; set; }
        /// <summary>
        /// Sizes are plain numbers; no unit is stored in the file.
        /// </summary>
        public double Width { get; set; }
        [XmlIgnore] public bool WidthSpecified { get; set; }
        public double Length { get; set; }
        [XmlIgnore] public bool LengthSpecified { get; set; }
        public double Depth { get; set; }
        [XmlIgnore] public bool DepthSpecified { get; set; }
        public double DepthWithConnectionBox { get; set; }
        [XmlIgnore] public bool DepthWithConnectionBoxSpecified { get; set; }
        public double Weight { get; set; }
        [XmlIgnore] public bool WeightSpecified { get; set; }
        /// <summary>
        /// Free text with no flag, unlike the numeric sizes around it.
        /// </summary>
        public string CellDimensions { get; set; }
        /// <summary>
        /// The element name is exactly CecGeometricMultipl, as the property is spelled.
        /// </summary>
        public double CecGeometricMultipl { get; set; }
        [XmlIgnore] public bool CecGeometricMultiplSpecified { get; set; }
        public double SandiaDiffuseAcceptanceFactor { get; set; }
        [XmlIgnore] public bool SandiaDiffuseAcceptanceFactorSpecified { get; set; }
    }

    /// <summary>
    /// An inverter's datasheet values. A number is present only when its Specified flag is set.
    /// </summary>
    public class PvInverterParametricDataSetType
    {
        /// <summary>
        /// Follows the same rules as the module data set: strings are omitted when null, and each
        /// number is paired with its Specified flag.
        /// </summary>
        public string Notes { get; set; }
        public string CountryOfOrigin { get; set; }
        public double MaxArrayInputPower { get; set; }
        [XmlIgnore] public bool MaxArrayInputPowerSpecified { get; set; }
        public double MaxDcInputPower { get; set; }
        [XmlIgnore] public bool MaxDcInputPowerSpecified { get; set; }
        public double NominalPowerDc { get; set; }
        [XmlIgnore] public bool NominalPowerDcSpecified { get; set; }
        public double MaxDcVoltage { get; set; }
        [XmlIgnore] public bool MaxDcVoltageSpecified { get; set; }
        public double MinOperatingVoltage { get; set; }
        [XmlIgnore] public bool MinOperatingVoltageSpecified { get; set; }
        public double MaxOperatingVoltage { get; set; }
        [XmlIgnore] public bool MaxOperatingVoltageSpecified { get; set; }
        public double MaxCurrentDc { get; set; }
        [XmlIgnore] public bool MaxCurrentDcSpecified { get; set; }
        public double MaxPowerAc { get; set; }
        [XmlIgnore] public bool MaxPowerAcSpecified { get; set; }
        public double NominalPowerAc { get; set; }
        [XmlIgnore] public bool NominalPowerAcSpecified { get; set; }
        /// <summary>
        /// Kept as one text element rather than two numbers, and not parsed here.
        /// </summary>
        public string GridVoltageRange { get; set; }
        public double GridFrequency { get; set; }
        [XmlIgnore] public bool GridFrequencySpecified { get; set; }
        /// <summary>
        /// Element names follow the property spelling exactly (MaxEffeciency, EuroEtaEffeciency,
        /// CedWeightedEffeciency), so files must use these names to fill the values.
        /// </summary>
        public double MaxEffeciency { get; set; }
        [XmlIgnore] public bool MaxEffeciencySpecified { get; set; }
        public double EuroEtaEffeciency { get; set; }
        [XmlIgnore] public bool EuroEtaEffeciencySpecified { get; set; }
        public double CedWeightedEffeciency { get; set; }
        [XmlIgnore] public bool CedWeightedEffeciencySpecified { get; set; }
        public double Length { get; set; }
        [XmlIgnore] public bool LengthSpecified { get; set; }
        public double Width { get; set; }
        [XmlIgnore] public bool WidthSpecified { get; set; }
        public double Height { get; set; }
        [XmlIgnore] public bool HeightSpecified { get; set; }
        public double Weight { get; set; }
        [XmlIgnore] public bool WeightSpecified { get; set; }
        public string BoxMaterial { get; set; }
        public string EuProtectionClass { get; set; }
        public string UsProtectionClass { get; set; }
        public string DcConnection { get; set; }
        public double MaxCableDiameterDc { get; set; }
        [XmlIgnore] public bool MaxCableDiameterDcSpecified { get; set; }
        /// <summary>
        /// Counts are ints, so their elements must hold whole numbers.
        /// </summary>
        public int NumberInputsDc { get; set; }
        [XmlIgnore] public bool NumberInputsDcSpecified { get; set; }
        public int NumberMppTrackers { get; set; }
        [XmlIgnore] public bool NumberMppTrackersSpecified { get; set; }
        public string AcConnection { get; set; }
        public double MaxCableDiameterAc { get; set; }
        [XmlIgnore] public bool MaxCableDiameterAcSpecified { get; set; }
        /// <summary>
        /// From GridFeed to Display the values are text, not flags or numbers, and are passed
        /// through as written.
        /// </summary>
        public string GridFeed { get; set; }
        public string Fan { get; set; }
        public string Transformer { get; set; }
        public string Msd { get; set; }
        public string ResidualCurrentProtection { get; set; }
        public string IntegratedDcCircuitBreaker { get; set; }
        public string OvervoltageProtection { get; set; }
        public string Display { get; set; }
        /// <summary>
        /// The four warranty entries are separate text elements, with no structure imposed here.
        /// </summary>
        public string Warranty1 { get; set; }
        public string Warranty2 { get; set; }
        public string Warranty3 { get; set; }
        public string Warranty4 { get; set; }
    }
}
