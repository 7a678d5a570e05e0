/*
 * Holds one set of module parametric data as bindable properties and converts it to and from a
 * Lanlevio.SchemaUtils.PvModuleParametericDataSetType object. The constructor that takes a schema
 * object reads each value once into the backing fields. For every numeric value it checks the
 * matching Specified flag and stores null when the flag is false. ToPvModuleParametericDataSetType
 * walks the same fields in the same order and builds a new schema object, setting each Specified
 * flag from HasValue. In between, the private fields are the only state: every setter stores its
 * value and then calls OnPropertyChanged, and text values pass through both directions unchanged,
 * null included.
 */
namespace PVA.ViewModels.SchemaViewModels
{
    /// <summary>
    /// Each property has the same shape: a private backing field, a getter that returns it, and a
    /// setter that assigns it and then calls the base class's OnPropertyChanged with the property
    /// name. Setters do no validation, no range check and no equality test, so assigning the value
    /// already held still calls OnPropertyChanged. The name is passed as a string literal the
    /// compiler does not check, so renaming a property without also editing its literal leaves the
    /// call carrying the old name.
    /// </summary>
    public class PvModuleParametricDataViewModel : KivaCore.ViewModel.ViewModelBase
    {
        //All the class member declarations
        private string _notes;
        /// <summary>
        /// Free text with no length or content rule here. Null and an empty string are both kept as
        /// they are, and both are written back unchanged by ToPvModuleParametericDataSetType.
        /// </summary>
        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                OnPropertyChanged("Notes");
            }
        }
        /// <summary>
        /// Dates are kept as plain strings. Neither direction parses or checks a format, so
        /// whatever text the schema object carries is what a view shows and what gets written back.
        /// </summary>
        private string _moduleManufDate;
        public string ModuleManufDate
        {
            get { return _moduleManufDate; }
            set
            {
                _moduleManufDate = value;
                OnPropertyChanged("ModuleManufDate");
            }
        }
        /// <summary>
        /// Handled like the manufacture date. Nothing here compares the two dates, so no order
        /// between them is enforced.
        /// </summary>
        private string _measurementDate;
        public string MeasurementDate
        {
            get { return _measurementDate; }
            set
            {
                _measurementDate = value;
                OnPropertyChanged("MeasurementDate");
            }
        }
        /// <summary>
        /// Plain text copied as-is; no set of allowed values is checked in this class.
        /// </summary>
        private string _cellTechnology;
        public string CellTechnology
        {
            get { return _cellTechnology; }
            set
            {
                _cellTechnology = value;
                OnPropertyChanged("CellTechnology");
            }
        }
        /// <summary>
        /// The integer fields are nullable so that "not given" stays distinct from 0. For example,
        /// a schema object with CellCountSpecified false yields null here whatever CellCount holds,
        /// and writing null back sets CellCountSpecified to false again.
        /// </summary>
        private int? _cellCount;
        public int? CellCount
        {
            get { return _cellCount; }
            set
            {
                _cellCount = value;
                OnPropertyChanged("CellCount");
            }
        }
        /// <summary>
        /// Accepts any int, including zero or negative. Nothing here relates it to CellCount or
        /// BypassDiodeCount.
        /// </summary>
        private int? _parallelSubstrings;
        public int? ParallelSubstrings
        {
            get { return _parallelSubstrings; }
            set
            {
                _parallelSubstrings = value;
                OnPropertyChanged("ParallelSubstrings");
            }
        }
        /// <summary>
        /// Text field, copied directly in both conversions with no mapping or check.
        /// </summary>
        private string _connectorType;
        public string ConnectorType
        {
            get { return _connectorType; }
            set
            {
                _connectorType = value;
                OnPropertyChanged("ConnectorType");
            }
        }
        /// <summary>
        /// Nullable count under the same Specified rule as CellCount. It is not checked against
        /// CellCount or ParallelSubstrings.
        /// </summary>
        private int? _bypassDiodeCount;
        public int? BypassDiodeCount
        {
            get { return _bypassDiodeCount; }
            set
            {
                _bypassDiodeCount = value;
                OnPropertyChanged("BypassDiodeCount");
            }
        }
        /// <summary>
        /// Held as a string, not a bool, and copied as-is. Its accepted values are whatever the
        /// schema object's BIPV field carries.
        /// </summary>
        private string _bIPV;
        public string BIPV
        {
            get { return _bIPV; }
            set
            {
                _bIPV = value;
                OnPropertyChanged("BIPV");
            }
        }
        /// <summary>
        /// Text field; the mounting, module, construction and frame fields below all follow the
        /// same direct string copy.
        /// </summary>
        private string _mountingType;
        public string MountingType
        {
            get { return _mountingType; }
            set
            {
                _mountingType = value;
                OnPropertyChanged("MountingType");
            }
        }
        /// <summary>
        /// Stored and returned exactly as given; no lookup or normalization is applied.
        /// </summary>
        private string _moduleType;
        public string ModuleType
        {
            get { return _moduleType; }
            set
            {
                _moduleType = value;
                OnPropertyChanged("ModuleType");
            }
        }
        /// <summary>
        /// Copied directly to and from the schema object's ModuleConstruction.
        /// </summary>
        private string _moduleConstruction;
        public string ModuleConstruction
        {
            get { return _moduleConstruction; }
            set
            {
                _moduleConstruction = value;
                OnPropertyChanged("ModuleConstruction");
            }
        }
        /// <summary>
        /// Copied directly to and from the schema object's FrameMaterial.
        /// </summary>
        private string _frameMaterial;
        public string FrameMaterial
        {
            get { return _frameMaterial; }
            set 
            {
                _frameMaterial = value;
                OnPropertyChanged("FrameMaterial");
            }
        }
        /// <summary>
        /// This is the first of the double? fields. Each one follows the null-means-unspecified
        /// rule: null is written out as a false Specified flag, and any number, zero included, as
        /// true.
        /// </summary>
        private double? _cableDiameter;
        public double? CableDiameter
        {
            get { return _cableDiameter; }
            set
            {
                _cableDiameter = value;
                OnPropertyChanged("CableDiameter");
            }
        }
        /// <summary>
        /// Nullable double; zero is a real value here and is written with FuseRatingSpecified true,
        /// unlike null.
        /// </summary>
        private double? _fuseRating;
        public double? FuseRating
        {
            get { return _fuseRating; }
            set
            {
                _fuseRating = value;
                OnPropertyChanged("FuseRating");
            }
        }
        /// <summary>
        /// Warranty years are strings, not numbers. A value such as "10" is not parsed, and
        /// non-numeric text is kept as it is.
        /// </summary>
        private string _materialsWarrantyYears;
        public string MaterialsWarrantyYears
        {
            get { return _materialsWarrantyYears; }
            set
            {
                _materialsWarrantyYears = value;
                OnPropertyChanged("MaterialsWarrantyYears");
            }
        }
        /// <summary>
        /// Same string handling as the materials warranty; the two are independent.
        /// </summary>
        private string _powerWarrantyYears;
        public string PowerWarrantyYears
        {
            get { return _powerWarrantyYears; }
            set
            {
                _powerWarrantyYears = value;
                OnPropertyChanged("PowerWarrantyYears");
            }
        }
        /// <summary>
        /// Nullable double. Nothing in this class derives it from or checks it against Pmpp.
        /// </summary>
        private double? _pptc;
        public double? Pptc
        {
            get { return _pptc; }
            set
            {
                _pptc = value;
                OnPropertyChanged("Pptc");
            }
        }
        /// <summary>
        /// Stored value only. For example, 250 read from a schema object with PmppSpecified true
        /// comes back as 250; with PmppSpecified false it comes back as null.
        /// </summary>
        private double? _pmpp;
        public double? Pmpp
        {
            get { return _pmpp; }
            set
            {
                _pmpp = value;
                OnPropertyChanged("Pmpp");
            }
        }
        /// <summary>
        /// The high and low tolerances are independent fields. Nothing here requires low to be
        /// below high or either one to be set, and any sign the value carries is kept.
        /// </summary>
        private double? _pmppToleranceHighPercent;
        public double? PmppToleranceHighPercent
        {
            get { return _pmppToleranceHighPercent; }
            set
            {
                _pmppToleranceHighPercent = value;
                OnPropertyChanged("PmppToleranceHighPercent");
            }
        }
        /// <summary>
        /// Paired in name with the high tolerance but read and written separately, so one can be
        /// null while the other has a value.
        /// </summary>
        private double? _pmppToleranceLowPercent;
        public double? PmppToleranceLowPercent
        {
            get { return _pmppToleranceLowPercent; }
            set
            {
                _pmppToleranceLowPercent = value;
                OnPropertyChanged("PmppToleranceLowPercent");
            }
        }
        /// <summary>
        /// None of the voltage and current values is derived from another here. Setting Vmpp does
        /// not change Impp, Pmpp or any Cec-prefixed value.
        /// </summary>
        private double? _vmpp;
        public double? Vmpp
        {
            get { return _vmpp; }
            set
            {
                _vmpp = value;
                OnPropertyChanged("Vmpp");
            }
        }
        /// <summary>
        /// The Cec-prefixed values map one to one to like-named schema fields, each with its own
        /// Specified flag.
        /// </summary>
        private double? _cecVmppLowLight;
        public double? CecVmppLowLight
        {
            get { return _cecVmppLowLight; }
            set
            {
                _cecVmppLowLight = value;
                OnPropertyChanged("CecVmppLowLight");
            }
        }
        /// <summary>
        /// Nullable double read and written under CecImppLowLightSpecified.
        /// </summary>
        private double? _cecImppLowLight;
        public double? CecImppLowLight
        {
            get { return _cecImppLowLight; }
            set
            {
                _cecImppLowLight = value;
                OnPropertyChanged("CecImppLowLight");
            }
        }
        /// <summary>
        /// Independent of Vmpp; each is stored and converted on its own.
        /// </summary>
        private double? _cecVmppNoct;
        public double? CecVmppNoct
        {
            get { return _cecVmppNoct; }
            set
            {
                _cecVmppNoct = value;
                OnPropertyChanged("CecVmppNoct");
            }
        }
        /// <summary>
        /// Nullable double; the product of Vmpp and Impp is not compared with Pmpp anywhere here.
        /// </summary>
        private double? _impp;
        public double? Impp
        {
            get { return _impp; }
            set
            {
                _impp = value;
                OnPropertyChanged("Impp");
            }
        }
        /// <summary>
        /// Nullable double read and written under CecImppNoctSpecified.
        /// </summary>
        private double? _cecImppNoct;
        public double? CecImppNoct
        {
            get { return _cecImppNoct; }
            set
            {
                _cecImppNoct = value;
                OnPropertyChanged("CecImppNoct");
            }
        }
        /// <summary>
        /// Nullable double. No comparison with MaxSystemVoltage or Vmpp is made.
        /// </summary>
        private double? _voc;
        public double? Voc
        {
            get { return _voc; }
            set
            {
                _voc = value;
                OnPropertyChanged("Voc");
            }
        }
        /// <summary>
        /// Nullable double read and written under IscSpecified.
        /// </summary>
        private double? _isc;
        public double? Isc
        {
            get { return _isc; }
            set
            {
                _isc = value;
                OnPropertyChanged("Isc");
            }
        }
        /// <summary>
        /// Stored as given, with no limit check against Voc or any other field.
        /// </summary>
        private double? _maxSystemVoltage;
        public double? MaxSystemVoltage
        {
            get { return _maxSystemVoltage; }
            set
            {
                _maxSystemVoltage = value;
                OnPropertyChanged("MaxSystemVoltage");
            }
        }
        /// <summary>
        /// Nullable double read and written under MaxSystemCurrentSpecified.
        /// </summary>
        private double? _maxSystemCurrent;
        public double? MaxSystemCurrent
        {
            get { return _maxSystemCurrent; }
            set
            {
                _maxSystemCurrent = value;
                OnPropertyChanged("MaxSystemCurrent");
            }
        }
        /// <summary>
        /// Stored value only. It is not computed from Pmpp, Width and Length, so it can disagree
        /// with them.
        /// </summary>
        private double? _powerSqFt;
        public double? PowerSqFt
        {
            get { return _powerSqFt; }
            set
            {
                _powerSqFt = value;
                OnPropertyChanged("PowerSqFt");
            }
        }
        /// <summary>
        /// Stored value only. Any scale, whether a fraction or a percent, is whatever the schema
        /// object holds, since no conversion is done here.
        /// </summary>
        private double? _efficiency;
        public double? Efficiency
            
        {
            get { return _efficiency; }
            set
            {
                _efficiency = value;
                OnPropertyChanged("Efficiency");
            }
        }
        /// <summary>
        /// The FiveParam-prefixed values are read and written field by field like the rest. They
        /// are not checked as a set, so a schema object with only some of them specified leaves the
        /// others null.
        /// </summary>
        private double? _fiveParamAref;
        public double? FiveParamAref
        {
            get { return _fiveParamAref; }
            set
            {
                _fiveParamAref = value;
                OnPropertyChanged("FiveParamAref");
            }
        }
        /// <summary>
        /// Nullable double read and written under FiveParamILrefSpecified.
        /// </summary>
        private double? _fiveParamILref;
        public double? FiveParamILref
        {
            get { return _fiveParamILref; }
            set
            {
                _fiveParamILref = value;
                OnPropertyChanged("FiveParamILref");
            }
        }
        /// <summary>
        /// Nullable double read and written under FiveParamIorefSpecified.
        /// </summary>
        private double? _fiveParamIoref;
        public double? FiveParamIoref
        {
            get { return _fiveParamIoref; }
            set
            {
                _fiveParamIoref = value;
                OnPropertyChanged("FiveParamIoref");
            }
        }
        /// <summary>
        /// Nullable double; no sign or range rule is applied.
        /// </summary>
        private double? _fiveParamRs;
        public double? FiveParamRs
        {
            get { return _fiveParamRs; }
            set
            {
                _fiveParamRs = value;
                OnPropertyChanged("FiveParamRs");
            }
        }
        /// <summary>
        /// Nullable double read and written under FiveParamRshrefSpecified.
        /// </summary>
        private double? _fiveParamRshref;
        public double? FiveParamRshref
        {
            get { return _fiveParamRshref; }
            set
            {
                _fiveParamRshref = value;
                OnPropertyChanged("FiveParamRshref");
            }
        }
        /// <summary>
        /// Nullable double; it is not applied to any other FiveParam value in this class.
        /// </summary>
        private double? _fiveParamAdjust;
        public double? FiveParamAdjust
        {
            get { return _fiveParamAdjust; }
            set
            {
                _fiveParamAdjust = value;
                OnPropertyChanged("FiveParamAdjust");
            }
        }
        /// <summary>
        /// The Sandia-prefixed values, like the FiveParam ones, are independent nullable doubles
        /// with no cross-check between them.
        /// </summary>
        private double? _sandiaIxo;
        public double? SandiaIxo
        {
            get { return _sandiaIxo; }
            set
            {
                _sandiaIxo = value;
                OnPropertyChanged("SandiaIxo");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaIxxoSpecified.
        /// </summary>
        private double? _sandiaIxxo;
        public double? SandiaIxxo
        {
            get { return _sandiaIxxo; }
            set
            {
                _sandiaIxxo = value;
                OnPropertyChanged("SandiaIxxo");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaDiodeFactorSpecified.
        /// </summary>
        private double? _sandiaDiodeFactor;
        public double? SandiaDiodeFactor
        {
            get { return _sandiaDiodeFactor; }
            set
            {
                _sandiaDiodeFactor = value;
                OnPropertyChanged("SandiaDiodeFactor");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaThermalVoltageSpecified.
        /// </summary>
        private double? _sandiaThermalVoltage;
        public double? SandiaThermalVoltage
        {
            get { return _sandiaThermalVoltage; }
            set
            {
                _sandiaThermalVoltage = value;
                OnPropertyChanged("SandiaThermalVoltage");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaMbVocSpecified.
        /// </summary>
        private double? _sandiaMbVoc;
        public double? SandiaMbVoc
        {
            get { return _sandiaMbVoc; }
            set
            {
                _sandiaMbVoc = value;
                OnPropertyChanged("SandiaMbVoc");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaMbVmppSpecified.
        /// </summary>
        private double? _sandiaMbVmpp;
        public double? SandiaMbVmpp
        {
            get { return _sandiaMbVmpp; }
            set
            {
                _sandiaMbVmpp = value;
                OnPropertyChanged("SandiaMbVmpp");
            }
        }
        /// <summary>
        /// Nullable double with no unit or range enforced here.
        /// </summary>
        private double? _noct;
        public double? Noct
        {
            get { return _noct; }
            set
            {
                _noct = value;
                OnPropertyChanged("Noct");
            }
        }
        /// <summary>
        /// The coefficients named with Percent are stored as given, with no scaling. A value of
        /// -0.4 stays -0.4 in both directions.
        /// </summary>
        private double? _gammaPmppPercent;
        public double? GammaPmppPercent
        {
            get { return _gammaPmppPercent; }
            set
            {
                _gammaPmppPercent = value;
                OnPropertyChanged("GammaPmppPercent");
            }
        }
        /// <summary>
        /// Nullable double read and written under BetaVocPercentSpecified.
        /// </summary>
        private double? _betaVocPercent;
        public double? BetaVocPercent
        {
            get { return _betaVocPercent; }
            set
            {
                _betaVocPercent = value;
                OnPropertyChanged("BetaVocPercent");
            }
        }
        /// <summary>
        /// Nullable double, independent of BetaVocPercent.
        /// </summary>
        private double? _betaMppPercent;
        public double? BetaMppPercent
        {
            get { return _betaMppPercent; }
            set
            {
                _betaMppPercent = value;
                OnPropertyChanged("BetaMppPercent");
            }
        }
        /// <summary>
        /// Nullable double read and written under AlphaIscPercentSpecified.
        /// </summary>
        private double? _alphaIscPercent;
        public double? AlphaIscPercent
        {
            get { return _alphaIscPercent; }
            set
            {
                _alphaIscPercent = value;
                OnPropertyChanged("AlphaIscPercent");
            }
        }
        /// <summary>
        /// Nullable double, independent of AlphaIscPercent.
        /// </summary>
        private double? _alphaImppPercent;
        public double? AlphaImppPercent
        {
            get { return _alphaImppPercent; }
            set
            {
                _alphaImppPercent = value;
                OnPropertyChanged("AlphaImppPercent");
            }
        }
        /// <summary>
        /// The Sandia temperature factors A and B are separate nullable doubles; either may be set
        /// without the other.
        /// </summary>
        private double? _sandiaTempFactorA;
        public double? SandiaTempFactorA
        {
            get { return _sandiaTempFactorA; }
            set
            {
                _sandiaTempFactorA = value;
                OnPropertyChanged("SandiaTempFactorA");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaTempFactorBSpecified.
        /// </summary>
        private double? _sandiaTempFactorB;
        public double? SandiaTempFactorB
        {
            get { return _sandiaTempFactorB; }
            set
            {
                _sandiaTempFactorB = value;
                OnPropertyChanged("SandiaTempFactorB");
            }
        }
        /// <summary>
        /// The coefficients SandiaCoefA0 to A4, B0 to B5 and C0 to C7 are each independent. Gaps
        /// survive a round trip: A0 set with A1 null is written as A0Specified true and A1Specified
        /// false.
        /// </summary>
        private double? _sandiaCoefA0;
        public double? SandiaCoefA0
        {
            get { return _sandiaCoefA0; }
            set
            {
                _sandiaCoefA0 = value;
                OnPropertyChanged("SandiaCoefA0");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefA1Specified.
        /// </summary>
        private double? _sandiaCoefA1;
        public double? SandiaCoefA1
        {
            get { return _sandiaCoefA1; }
            set
            {
                _sandiaCoefA1 = value;
                OnPropertyChanged("SandiaCoefA1");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefA2Specified.
        /// </summary>
        private double? _sandiaCoefA2;
        public double? SandiaCoefA2
        {
            get { return _sandiaCoefA2; }
            set
            {
                _sandiaCoefA2 = value;
                OnPropertyChanged("SandiaCoefA2");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefA3Specified.
        /// </summary>
        private double? _sandiaCoefA3;
        public double? SandiaCoefA3
        {
            get { return _sandiaCoefA3; }
            set
            {
                _sandiaCoefA3 = value;
                OnPropertyChanged("SandiaCoefA3");
            }
        }
        /// <summary>
        /// Last of the A series; there is no A5 field in this class.
        /// </summary>
        private double? _sandiaCoefA4;
        public double? SandiaCoefA4
        {
            get { return _sandiaCoefA4; }
            set
            {
                _sandiaCoefA4 = value;
                OnPropertyChanged("SandiaCoefA4");
            }
        }
        /// <summary>
        /// The B series runs from B0 to B5, one index longer than the A series.
        /// </summary>
        private double? _sandiaCoefB0;
        public double? SandiaCoefB0
        {
            get { return _sandiaCoefB0; }
            set
            {
                _sandiaCoefB0 = value;
                OnPropertyChanged("SandiaCoefB0");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefB1Specified.
        /// </summary>
        private double? _sandiaCoefB1;
        public double? SandiaCoefB1
        {
            get { return _sandiaCoefB1; }
            set
            {
                _sandiaCoefB1 = value;
                OnPropertyChanged("SandiaCoefB1");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefB2Specified.
        /// </summary>
        private double? _sandiaCoefB2;
        public double? SandiaCoefB2
        {
            get { return _sandiaCoefB2; }
            set
            {
                _sandiaCoefB2 = value;
                OnPropertyChanged("SandiaCoefB2");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefB3Specified.
        /// </summary>
        private double? _sandiaCoefB3;
        public double? SandiaCoefB3
        {
            get { return _sandiaCoefB3; }
            set
            {
                _sandiaCoefB3 = value;
                OnPropertyChanged("SandiaCoefB3");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefB4Specified.
        /// </summary>
        private double? _sandiaCoefB4;
        public double? SandiaCoefB4
        {
            get { return _sandiaCoefB4; }
            set
            {
                _sandiaCoefB4 = value;
                OnPropertyChanged("SandiaCoefB4");
            }
        }
        /// <summary>
        /// Last of the B series.
        /// </summary>
        private double? _sandiaCoefB5;
        public double? SandiaCoefB5
        {
            get { return _sandiaCoefB5; }
            set
            {
                _sandiaCoefB5 = value;
                OnPropertyChanged("SandiaCoefB5");
            }
        }
        /// <summary>
        /// The C series runs from C0 to C7.
        /// </summary>
        private double? _sandiaCoefC0;
        public double? SandiaCoefC0
        {
            get { return _sandiaCoefC0; }
            set
            {
                _sandiaCoefC0 = value;
                OnPropertyChanged("SandiaCoefC0");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefC1Specified.
        /// </summary>
        private double? _sandiaCoefC1;
        public double? SandiaCoefC1
        {
            get { return _sandiaCoefC1; }
            set
            {
                _sandiaCoefC1 = value;
                OnPropertyChanged("SandiaCoefC1");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefC2Specified.
        /// </summary>
        private double? _sandiaCoefC2;
        public double? SandiaCoefC2
        {
            get { return _sandiaCoefC2; }
            set
            {
                _sandiaCoefC2 = value;
                OnPropertyChanged("SandiaCoefC2");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefC3Specified.
        /// </summary>
        private double? _sandiaCoefC3;
        public double? SandiaCoefC3
        {
            get { return _sandiaCoefC3; }
            set
            {
                _sandiaCoefC3 = value;
                OnPropertyChanged("SandiaCoefC3");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefC4Specified.
        /// </summary>
        private double? _sandiaCoefC4;
        public double? SandiaCoefC4
        {
            get { return _sandiaCoefC4; }
            set
            {
                _sandiaCoefC4 = value;
                OnPropertyChanged("SandiaCoefC4");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefC5Specified.
        /// </summary>
        private double? _sandiaCoefC5;
        public double? SandiaCoefC5
        {
            get { return _sandiaCoefC5; }
            set
            {
                _sandiaCoefC5 = value;
                OnPropertyChanged("SandiaCoefC5");
            }
        }
        /// <summary>
        /// Nullable double read and written under SandiaCoefC6Specified.
        /// </summary>
        private double? _sandiaCoefC6;
        public double? SandiaCoefC6
        {
            get { return _sandiaCoefC6; }
            set
            {
                _sandiaCoefC6 = value;
                OnPropertyChanged("SandiaCoefC6");
            }
        }
        /// <summary>
        /// Last of the C series.
        /// </summary>
        private double? _sandiaCoefC7;
        public double? SandiaCoefC7
        {
            get { return _sandiaCoefC7; }
            set
            {
                _sandiaCoefC7 = value;
                OnPropertyChanged("SandiaCoefC7");
            }
        }
        /// <summary>
        /// No unit is recorded or converted in this class; the number moves as-is between the view
        /// and the schema object.
        /// </summary>
        private double? _width;
        public double? Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
            }
        }
        /// <summary>
        /// Nullable double; it is not multiplied with Width anywhere here.
        /// </summary>
        private double? _length;
        public double? Length
        {
            get { return _length; }
            set
            {
                _length = value;
                OnPropertyChanged("Length");
            }
        }
        /// <summary>
        /// Nullable double read and written under DepthSpecified.
        /// </summary>
        private double? _depth;
        public double? Depth
        {
            get { return _depth; }
            set
            {
                _depth = value;
                OnPropertyChanged("Depth");
            }
        }
        /// <summary>
        /// Not checked against Depth, so it may be smaller than Depth or set while Depth is null.
        /// </summary>
        private double? _depthWithConnectionBox;
        public double? DepthWithConnectionBox
        {
            get { return _depthWithConnectionBox; }
            set
            {
                _depthWithConnectionBox = value;
                OnPropertyChanged("DepthWithConnectionBox");
            }
        }
        /// <summary>
        /// Nullable double with no unit conversion.
        /// </summary>
        private double? _weight;
        public double? Weight
        {
            get { return _weight; }
            set
            {
                _weight = value;
                OnPropertyChanged("Weight");
            }
        }
        /// <summary>
        /// Kept as a string, unlike Width and Length. It has no Specified flag and is copied
        /// directly, null included.
        /// </summary>
        private string _cellDimensions;
        public string CellDimensions
        {
            get { return _cellDimensions; }
            set
            {
                _cellDimensions = value;
                OnPropertyChanged("CellDimensions");
            }
        }
        /// <summary>
        /// Nullable double read and written under CecGeometricMultiplSpecified.
        /// </summary>
        private double? _cecGeometricMultipl;
        public double? CecGeometricMultipl
        {
            get { return _cecGeometricMultipl; }
            set
            {
                _cecGeometricMultipl = value;
                OnPropertyChanged("CecGeometricMultipl");
            }
        }
        /// <summary>
        /// This is the last field. A new field must also be added to the schema constructor and to
        /// ToPvModuleParametericDataSetType, or it is dropped in that direction without any error.
        /// </summary>
        private double? _sandiaDiffuseAcceptanceFactor;
        public double? SandiaDiffuseAcceptanceFactor
        {
            get { return _sandiaDiffuseAcceptanceFactor; }
            set
            {
                _sandiaDiffuseAcceptanceFactor = value;
                OnPropertyChanged("SandiaDiffuseAcceptanceFactor");
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public PvModuleParametricDataViewModel()
        {

        }

        /// <summary>
        /// Construct this ViewModel using a PvModuleParametericDataSetType schema object
        /// </summary>
        /// <param name="pvModuleParametericData"></param>
        public PvModuleParametricDataViewModel(Lanlevio.SchemaUtils.PvModuleParametericDataSetType pvModuleParametericData)
        {
           // Assigns backing fields rather than properties, so no OnPropertyChanged calls happen
           // during construction. A null argument throws a NullReferenceException on this first
           // member access.
           _notes = pvModuleParametericData.Notes;
           _moduleManufDate = pvModuleParametericData.ModuleManufDate;
           _measurementDate = pvModuleParametericData.MeasurementDate;
           _cellTechnology = pvModuleParametericData.CellTechnology;
           // The (int?) cast gives both branches of the conditional a common type. When
           // CellCountSpecified is false, the value in CellCount is ignored and null is stored.
           _cellCount = (!pvModuleParametericData.CellCountSpecified) ? (int?)null : pvModuleParametericData.CellCount;
           _parallelSubstrings = (!pvModuleParametericData.ParallelSubstringsSpecified) ? (int?)null : pvModuleParametericData.ParallelSubstrings;
           // Strings carry no Specified flag and are copied directly; since strings are immutable,
           // sharing the reference with the schema object is harmless.
           _connectorType = pvModuleParametericData.ConnectorType;
           _bypassDiodeCount = (!pvModuleParametericData.BypassDiodeCountSpecified) ? (int?)null : pvModuleParametericData.BypassDiodeCount;
           _bIPV = pvModuleParametericData.BIPV;
           _mountingType = pvModuleParametericData.MountingType;
           _moduleType = pvModuleParametericData.ModuleType;
           _moduleConstruction = pvModuleParametericData.ModuleConstruction;
           _frameMaterial = pvModuleParametericData.FrameMaterial;
           // The double fields use the same rule with a (double?) cast. For example,
           // CableDiameterSpecified true with 6.5 stores 6.5, and false stores null.
           _cableDiameter = (!pvModuleParametericData.CableDiameterSpecified) ? (double?)null : pvModuleParametericData.CableDiameter;
           _fuseRating = (!pvModuleParametericData.FuseRatingSpecified) ? (double?)null : pvModuleParametericData.FuseRating;
           // Both warranty strings are copied without parsing.
           _materialsWarrantyYears = pvModuleParametericData.MaterialsWarrantyYears;
           _powerWarrantyYears = pvModuleParametericData.PowerWarrantyYears;
           _pptc = (!pvModuleParametericData.PptcSpecified) ? (double?)null : pvModuleParametericData.Pptc;
           // For example, PmppSpecified true with Pmpp 250 stores 250 here, and
           // ToPvModuleParametericDataSetType later writes PmppSpecified true with Pmpp 250.
           _pmpp = (!pvModuleParametericData.PmppSpecified) ? (double?)null : pvModuleParametericData.Pmpp;
           _pmppToleranceHighPercent = (!pvModuleParametericData.PmppToleranceHighPercentSpecified) ? (double?)null : pvModuleParametericData.PmppToleranceHighPercent;
           _pmppToleranceLowPercent = (!pvModuleParametericData.PmppToleranceLowPercentSpecified) ? (double?)null : pvModuleParametericData.PmppToleranceLowPercent;
           _vmpp = (!pvModuleParametericData.VmppSpecified) ? (double?)null : pvModuleParametericData.Vmpp;
           // The Cec-prefixed reads are interleaved with Vmpp and Impp in the same order as the
           // properties; the order has no effect on the result, since each line reads only its own
           // pair.
           _cecVmppLowLight = (!pvModuleParametericData.CecVmppLowLightSpecified) ? (double?)null : pvModuleParametericData.CecVmppLowLight;
           _cecImppLowLight = (!pvModuleParametericData.CecImppLowLightSpecified) ? (double?)null : pvModuleParametericData.CecImppLowLight;
           _cecVmppNoct = (!pvModuleParametericData.CecVmppNoctSpecified) ? (double?)null : pvModuleParametericData.CecVmppNoct;
           _impp = (!pvModuleParametericData.ImppSpecified) ? (double?)null : pvModuleParametericData.Impp;
           _cecImppNoct = (!pvModuleParametericData.CecImppNoctSpecified) ? (double?)null : pvModuleParametericData.CecImppNoct;
           _voc = (!pvModuleParametericData.VocSpecified) ? (double?)null : pvModuleParametericData.Voc;
           _isc = (!pvModuleParametericData.IscSpecified) ? (double?)null : pvModuleParametericData.Isc;
           // The system limits are read independently, with no comparison against Voc or Isc.
           _maxSystemVoltage = (!pvModuleParametericData.MaxSystemVoltageSpecified) ? (double?)null : pvModuleParametericData.MaxSystemVoltage;
           _maxSystemCurrent = (!pvModuleParametericData.MaxSystemCurrentSpecified) ? (double?)null : pvModuleParametericData.MaxSystemCurrent;
           _powerSqFt = (!pvModuleParametericData.PowerSqFtSpecified) ? (double?)null : pvModuleParametericData.PowerSqFt;
           _efficiency = (!pvModuleParametericData.EfficiencySpecified) ? (double?)null : pvModuleParametericData.Efficiency;
           // Each FiveParam value is read under its own flag, so a partly specified group leaves
           // the rest null.
           _fiveParamAref = (!pvModuleParametericData.FiveParamArefSpecified) ? (double?)null : pvModuleParametericData.FiveParamAref;
           _fiveParamILref = (!pvModuleParametericData.FiveParamILrefSpecified) ? (double?)null : pvModuleParametericData.FiveParamILref;
           _fiveParamIoref = (!pvModuleParametericData.FiveParamIorefSpecified) ? (double?)null : pvModuleParametericData.FiveParamIoref;
           _fiveParamRs = (!pvModuleParametericData.FiveParamRsSpecified) ? (double?)null : pvModuleParametericData.FiveParamRs;
           _fiveParamRshref = (!pvModuleParametericData.FiveParamRshrefSpecified) ? (double?)null : pvModuleParametericData.FiveParamRshref;
           _fiveParamAdjust = (!pvModuleParametericData.FiveParamAdjustSpecified) ? (double?)null : pvModuleParametericData.FiveParamAdjust;
           // The Sandia values follow the same per-field flag check.
           _sandiaIxo = (!pvModuleParametericData.SandiaIxoSpecified) ? (double?)null : pvModuleParametericData.SandiaIxo;
           _sandiaIxxo = (!pvModuleParametericData.SandiaIxxoSpecified) ? (double?)null : pvModuleParametericData.SandiaIxxo;
           _sandiaDiodeFactor = (!pvModuleParametericData.SandiaDiodeFactorSpecified) ? (double?)null : pvModuleParametericData.SandiaDiodeFactor;
           _sandiaThermalVoltage = (!pvModuleParametericData.SandiaThermalVoltageSpecified) ? (double?)null : pvModuleParametericData.SandiaThermalVoltage;
           _sandiaMbVoc = (!pvModuleParametericData.SandiaMbVocSpecified) ? (double?)null : pvModuleParametericData.SandiaMbVoc;
           _sandiaMbVmpp = (!pvModuleParametericData.SandiaMbVmppSpecified) ? (double?)null : pvModuleParametericData.SandiaMbVmpp;
           _noct = (!pvModuleParametericData.NoctSpecified) ? (double?)null : pvModuleParametericData.Noct;
           // The Percent coefficients are copied without scaling.
           _gammaPmppPercent = (!pvModuleParametericData.GammaPmppPercentSpecified) ? (double?)null : pvModuleParametericData.GammaPmppPercent;
           _betaVocPercent = (!pvModuleParametericData.BetaVocPercentSpecified) ? (double?)null : pvModuleParametericData.BetaVocPercent;
           _betaMppPercent = (!pvModuleParametericData.BetaMppPercentSpecified) ? (double?)null : pvModuleParametericData.BetaMppPercent;
           _alphaIscPercent = (!pvModuleParametericData.AlphaIscPercentSpecified) ? (double?)null : pvModuleParametericData.AlphaIscPercent;
           _alphaImppPercent = (!pvModuleParametericData.AlphaImppPercentSpecified) ? (double?)null : pvModuleParametericData.AlphaImppPercent;
           _sandiaTempFactorA = (!pvModuleParametericData.SandiaTempFactorASpecified) ? (double?)null : pvModuleParametericData.SandiaTempFactorA;
           _sandiaTempFactorB = (!pvModuleParametericData.SandiaTempFactorBSpecified) ? (double?)null : pvModuleParametericData.SandiaTempFactorB;
           // Each coefficient from A0 through C7 is read under its own Specified flag, so gaps in
           // the series stay null.
           _sandiaCoefA0 = (!pvModuleParametericData.SandiaCoefA0Specified) ? (double?)null : pvModuleParametericData.SandiaCoefA0;
           _sandiaCoefA1 = (!pvModuleParametericData.SandiaCoefA1Specified) ? (double?)null : pvModuleParametericData.SandiaCoefA1;
           _sandiaCoefA2 = (!pvModuleParametericData.SandiaCoefA2Specified) ? (double?)null : pvModuleParametericData.SandiaCoefA2;
           _sandiaCoefA3 = (!pvModuleParametericData.SandiaCoefA3Specified) ? (double?)null : pvModuleParametericData.SandiaCoefA3;
           _sandiaCoefA4 = (!pvModuleParametericData.SandiaCoefA4Specified) ? (double?)null : pvModuleParametericData.SandiaCoefA4;
           _sandiaCoefB0 = (!pvModuleParametericData.SandiaCoefB0Specified) ? (double?)null : pvModuleParametericData.SandiaCoefB0;
           _sandiaCoefB1 = (!pvModuleParametericData.SandiaCoefB1Specified) ? (double?)null : pvModuleParametericData.SandiaCoefB1;
           _sandiaCoefB2 = (!pvModuleParametericData.SandiaCoefB2Specified) ? (double?)null : pvModuleParametericData.SandiaCoefB2;
           _sandiaCoefB3 = (!pvModuleParametericData.SandiaCoefB3Specified) ? (double?)null : pvModuleParametericData.SandiaCoefB3;
           _sandiaCoefB4 = (!pvModuleParametericData.SandiaCoefB4Specified) ? (double?)null : pvModuleParametericData.SandiaCoefB4;
           _sandiaCoefB5 = (!pvModuleParametericData.SandiaCoefB5Specified) ? (double?)null : pvModuleParametericData.SandiaCoefB5;
           _sandiaCoefC0 = (!pvModuleParametericData.SandiaCoefC0Specified) ? (double?)null : pvModuleParametericData.SandiaCoefC0;
           _sandiaCoefC1 = (!pvModuleParametericData.SandiaCoefC1Specified) ? (double?)null : pvModuleParametericData.SandiaCoefC1;
           _sandiaCoefC2 = (!pvModuleParametericData.SandiaCoefC2Specified) ? (double?)null : pvModuleParametericData.SandiaCoefC2;
           _sandiaCoefC3 = (!pvModuleParametericData.SandiaCoefC3Specified) ? (double?)null : pvModuleParametericData.SandiaCoefC3;
           _sandiaCoefC4 = (!pvModuleParametericData.SandiaCoefC4Specified) ? (double?)null : pvModuleParametericData.SandiaCoefC4;
           _sandiaCoefC5 = (!pvModuleParametericData.SandiaCoefC5Specified) ? (double?)null : pvModuleParametericData.SandiaCoefC5;
           _sandiaCoefC6 = (!pvModuleParametericData.SandiaCoefC6Specified) ? (double?)null : pvModuleParametericData.SandiaCoefC6;
           _sandiaCoefC7 = (!pvModuleParametericData.SandiaCoefC7Specified) ? (double?)null : pvModuleParametericData.SandiaCoefC7;
           // The dimension values are read in the order Width, Length, Depth,
           // DepthWithConnectionBox, Weight, with no cross-check between them.
           _width = (!pvModuleParametericData.WidthSpecified) ? (double?)null : pvModuleParametericData.Width;
           _length = (!pvModuleParametericData.LengthSpecified) ? (double?)null : pvModuleParametericData.Length;
           _depth = (!pvModuleParametericData.DepthSpecified) ? (double?)null : pvModuleParametericData.Depth;
           _depthWithConnectionBox = (!pvModuleParametericData.DepthWithConnectionBoxSpecified) ? (double?)null : pvModuleParametericData.DepthWithConnectionBox;
           _weight = (!pvModuleParametericData.WeightSpecified) ? (double?)null : pvModuleParametericData.Weight;
           // CellDimensions is the one string placed among the numeric reads; it is copied
           // directly, with no flag.
           _cellDimensions = pvModuleParametericData.CellDimensions;
           _cecGeometricMultipl = (!pvModuleParametericData.CecGeometricMultiplSpecified) ? (double?)null : pvModuleParametericData.CecGeometricMultipl;
           // Last read. The constructor ends without notifying, so a view bound after construction
           // sees these values when it first reads them.
           _sandiaDiffuseAcceptanceFactor = (!pvModuleParametericData.SandiaDiffuseAcceptanceFactorSpecified) ? (double?)null : pvModuleParametericData.SandiaDiffuseAcceptanceFactor;
        }

        /// <summary>
        /// Construct a PvModuleParametericDataSetType schema object
        /// </summary>
        /// <returns></returns>
        public Lanlevio.SchemaUtils.PvModuleParametericDataSetType ToPvModuleParametericDataSetType()
        {
            // Starts from a freshly constructed schema object. Any value field that is not written
            // below keeps that type's own default, and its Specified flag marks it as absent.
            Lanlevio.SchemaUtils.PvModuleParametericDataSetType pvModuleParametericData = new Lanlevio.SchemaUtils.PvModuleParametericDataSetType();
            // Strings are assigned directly, so null here becomes null on the schema object.
            pvModuleParametericData.Notes = _notes;
            pvModuleParametericData.ModuleManufDate = _moduleManufDate;
            pvModuleParametericData.MeasurementDate = _measurementDate;
            pvModuleParametericData.CellTechnology = _cellTechnology;
            // The flag is set from HasValue whether or not a value follows, so every Specified
            // flag ends up explicitly true or false.
            pvModuleParametericData.CellCountSpecified = _cellCount.HasValue;
            // The value is assigned only when present. With null, the schema object's CellCount is
            // left at its default, and the false flag written above is what marks it as absent.
            if(_cellCount.HasValue)
                pvModuleParametericData.CellCount = _cellCount.Value;
            // Same flag-then-value pattern as CellCount, for the remaining integer count.
            pvModuleParametericData.ParallelSubstringsSpecified = _parallelSubstrings.HasValue;
            if (_parallelSubstrings.HasValue)
                pvModuleParametericData.ParallelSubstrings = _parallelSubstrings.Value;
            pvModuleParametericData.ConnectorType = _connectorType;
            pvModuleParametericData.BypassDiodeCountSpecified = _bypassDiodeCount.HasValue;
            if (_bypassDiodeCount.HasValue)
                pvModuleParametericData.BypassDiodeCount = _bypassDiodeCount.Value;
            pvModuleParametericData.BIPV = _bIPV;
            pvModuleParametericData.MountingType = _mountingType;
            pvModuleParametericData.ModuleType = _moduleType;
            pvModuleParametericData.ModuleConstruction = _moduleConstruction;
            pvModuleParametericData.FrameMaterial = _frameMaterial;
            // The doubles repeat the integer pattern. For example, null writes
            // CableDiameterSpecified false and leaves CableDiameter untouched.
            pvModuleParametericData.CableDiameterSpecified = _cableDiameter.HasValue;
            if (_cableDiameter.HasValue)
                pvModuleParametericData.CableDiameter = _cableDiameter.Value;
            pvModuleParametericData.FuseRatingSpecified = _fuseRating.HasValue;
            if (_fuseRating.HasValue)
                pvModuleParametericData.FuseRating = _fuseRating.Value;
            // The warranty strings are written without parsing.
            pvModuleParametericData.MaterialsWarrantyYears = _materialsWarrantyYears;
            pvModuleParametericData.PowerWarrantyYears = _powerWarrantyYears;
            pvModuleParametericData.PptcSpecified = _pptc.HasValue;
            if (_pptc.HasValue)
                pvModuleParametericData.Pptc = _pptc.Value;
            // For example, _pmpp of 250 writes PmppSpecified true and Pmpp 250. Null writes
            // PmppSpecified false and skips the assignment.
            pvModuleParametericData.PmppSpecified = _pmpp.HasValue;
            if (_pmpp.HasValue)
                pvModuleParametericData.Pmpp = _pmpp.Value;
            pvModuleParametericData.PmppToleranceHighPercentSpecified = _pmppToleranceHighPercent.HasValue;
            if (_pmppToleranceHighPercent.HasValue)
                pvModuleParametericData.PmppToleranceHighPercent = _pmppToleranceHighPercent.Value;
            pvModuleParametericData.PmppToleranceLowPercentSpecified = _pmppToleranceLowPercent.HasValue;
            if (_pmppToleranceLowPercent.HasValue)
                pvModuleParametericData.PmppToleranceLowPercent = _pmppToleranceLowPercent.Value;
            pvModuleParametericData.VmppSpecified = _vmpp.HasValue;
            if (_vmpp.HasValue)
                pvModuleParametericData.Vmpp = _vmpp.Value;
            // The Cec-prefixed values are written under their own flags, independent of Vmpp and
            // Impp.
            pvModuleParametericData.CecVmppLowLightSpecified = _cecVmppLowLight.HasValue;
            if (_cecVmppLowLight.HasValue)
                pvModuleParametericData.CecVmppLowLight = _cecVmppLowLight.Value;
            pvModuleParametericData.CecImppLowLightSpecified = _cecImppLowLight.HasValue;
            if (_cecImppLowLight.HasValue)
                pvModuleParametericData.CecImppLowLight = _cecImppLowLight.Value;
            pvModuleParametericData.CecVmppNoctSpecified = _cecVmppNoct.HasValue;
            if (_cecVmppNoct.HasValue)
                pvModuleParametericData.CecVmppNoct = _cecVmppNoct.Value;
            pvModuleParametericData.ImppSpecified = _impp.HasValue;
            if (_impp.HasValue)
                pvModuleParametericData.Impp = _impp.Value;
            pvModuleParametericData.CecImppNoctSpecified = _cecImppNoct.HasValue;
            if (_cecImppNoct.HasValue)
                pvModuleParametericData.CecImppNoct = _cecImppNoct.Value;
            pvModuleParametericData.VocSpecified = _voc.HasValue;
            if (_voc.HasValue)
                pvModuleParametericData.Voc = _voc.Value;
            pvModuleParametericData.IscSpecified = _isc.HasValue;
            if (_isc.HasValue)
                pvModuleParametericData.Isc = _isc.Value;
            // The system limits are written as stored, with no check against Voc or Isc.
            pvModuleParametericData.MaxSystemVoltageSpecified = _maxSystemVoltage.HasValue;
            if (_maxSystemVoltage.HasValue)
                pvModuleParametericData.MaxSystemVoltage = _maxSystemVoltage.Value;
            pvModuleParametericData.MaxSystemCurrentSpecified = _maxSystemCurrent.HasValue;
            if (_maxSystemCurrent.HasValue)
                pvModuleParametericData.MaxSystemCurrent = _maxSystemCurrent.Value;
            pvModuleParametericData.PowerSqFtSpecified = _powerSqFt.HasValue;
            if (_powerSqFt.HasValue)
                pvModuleParametericData.PowerSqFt = _powerSqFt.Value;
            pvModuleParametericData.EfficiencySpecified = _efficiency.HasValue;
            if (_efficiency.HasValue)
                pvModuleParametericData.Efficiency = _efficiency.Value;
            // Each FiveParam value gets its own flag, so a partly filled group is written as a
            // partly specified one.
            pvModuleParametericData.FiveParamArefSpecified = _fiveParamAref.HasValue;
            if (_fiveParamAref.HasValue)
                pvModuleParametericData.FiveParamAref = _fiveParamAref.Value;
            pvModuleParametericData.FiveParamILrefSpecified = _fiveParamILref.HasValue;
            if (_fiveParamILref.HasValue)
                pvModuleParametericData.FiveParamILref = _fiveParamILref.Value;
            pvModuleParametericData.FiveParamIorefSpecified = _fiveParamIoref.HasValue;
            if (_fiveParamIoref.HasValue)
                pvModuleParametericData.FiveParamIoref = _fiveParamIoref.Value;
            pvModuleParametericData.FiveParamRsSpecified = _fiveParamRs.HasValue;
            if (_fiveParamRs.HasValue)
                pvModuleParametericData.FiveParamRs = _fiveParamRs.Value;
            pvModuleParametericData.FiveParamRshrefSpecified = _fiveParamRshref.HasValue;
            if (_fiveParamRshref.HasValue)
                pvModuleParametericData.FiveParamRshref = _fiveParamRshref.Value;
            pvModuleParametericData.FiveParamAdjustSpecified = _fiveParamAdjust.HasValue;
            if (_fiveParamAdjust.HasValue)
                pvModuleParametericData.FiveParamAdjust = _fiveParamAdjust.Value;
            // The Sandia values are written under per-field flags in the same order the
            // constructor reads them.
            pvModuleParametericData.SandiaIxoSpecified = _sandiaIxo.HasValue;
            if (_sandiaIxo.HasValue)
                pvModuleParametericData.SandiaIxo = _sandiaIxo.Value;
            pvModuleParametericData.SandiaIxxoSpecified = _sandiaIxxo.HasValue;
            if (_sandiaIxxo.HasValue)
                pvModuleParametericData.SandiaIxxo = _sandiaIxxo.Value;
            pvModuleParametericData.SandiaDiodeFactorSpecified = _sandiaDiodeFactor.HasValue;
            if (_sandiaDiodeFactor.HasValue)
                pvModuleParametericData.SandiaDiodeFactor = _sandiaDiodeFactor.Value;
            pvModuleParametericData.SandiaThermalVoltageSpecified = _sandiaThermalVoltage.HasValue;
            if (_sandiaThermalVoltage.HasValue)
                pvModuleParametericData.SandiaThermalVoltage = _sandiaThermalVoltage.Value;
            pvModuleParametericData.SandiaMbVocSpecified = _sandiaMbVoc.HasValue;
            if (_sandiaMbVoc.HasValue)
                pvModuleParametericData.SandiaMbVoc = _sandiaMbVoc.Value;
            pvModuleParametericData.SandiaMbVmppSpecified = _sandiaMbVmpp.HasValue;
            if (_sandiaMbVmpp.HasValue)
                pvModuleParametericData.SandiaMbVmpp = _sandiaMbVmpp.Value;
            pvModuleParametericData.NoctSpecified = _noct.HasValue;
            if (_noct.HasValue)
                pvModuleParametericData.Noct = _noct.Value;
            // The Percent coefficients are written without scaling, mirroring the constructor.
            pvModuleParametericData.GammaPmppPercentSpecified = _gammaPmppPercent.HasValue;
            if (_gammaPmppPercent.HasValue)
                pvModuleParametericData.GammaPmppPercent = _gammaPmppPercent.Value;
            pvModuleParametericData.BetaVocPercentSpecified = _betaVocPercent.HasValue;
            if (_betaVocPercent.HasValue)
                pvModuleParametericData.BetaVocPercent = _betaVocPercent.Value;
            pvModuleParametericData.BetaMppPercentSpecified = _betaMppPercent.HasValue;
            if (_betaMppPercent.HasValue)
                pvModuleParametericData.BetaMppPercent = _betaMppPercent.Value;
            pvModuleParametericData.AlphaIscPercentSpecified = _alphaIscPercent.HasValue;
            if (_alphaIscPercent.HasValue)
                pvModuleParametericData.AlphaIscPercent = _alphaIscPercent.Value;
            pvModuleParametericData.AlphaImppPercentSpecified = _alphaImppPercent.HasValue;
            if (_alphaImppPercent.HasValue)
                pvModuleParametericData.AlphaImppPercent = _alphaImppPercent.Value;
            pvModuleParametericData.SandiaTempFactorASpecified = _sandiaTempFactorA.HasValue;
            if (_sandiaTempFactorA.HasValue)
                pvModuleParametericData.SandiaTempFactorA = _sandiaTempFactorA.Value;
            pvModuleParametericData.SandiaTempFactorBSpecified = _sandiaTempFactorB.HasValue;
            if (_sandiaTempFactorB.HasValue)
                pvModuleParametericData.SandiaTempFactorB = _sandiaTempFactorB.Value;
            // The coefficient series is written entry by entry, so a null in the middle, such as
            // B2, becomes SandiaCoefB2Specified false while its neighbours stay true.
            pvModuleParametericData.SandiaCoefA0Specified = _sandiaCoefA0.HasValue;
            if (_sandiaCoefA0.HasValue)
                pvModuleParametericData.SandiaCoefA0 = _sandiaCoefA0.Value;
            pvModuleParametericData.SandiaCoefA1Specified = _sandiaCoefA1.HasValue;
            if (_sandiaCoefA1.HasValue)
                pvModuleParametericData.SandiaCoefA1 = _sandiaCoefA1.Value;
            pvModuleParametericData.SandiaCoefA2Specified = _sandiaCoefA2.HasValue;
            if (_sandiaCoefA2.HasValue)
                pvModuleParametericData.SandiaCoefA2 = _sandiaCoefA2.Value;
            pvModuleParametericData.SandiaCoefA3Specified = _sandiaCoefA3.HasValue;
            if (_sandiaCoefA3.HasValue)
                pvModuleParametericData.SandiaCoefA3 = _sandiaCoefA3.Value;
            pvModuleParametericData.SandiaCoefA4Specified = _sandiaCoefA4.HasValue;
            if (_sandiaCoefA4.HasValue)
                pvModuleParametericData.SandiaCoefA4 = _sandiaCoefA4.Value;
            pvModuleParametericData.SandiaCoefB0Specified = _sandiaCoefB0.HasValue;
            if (_sandiaCoefB0.HasValue)
                pvModuleParametericData.SandiaCoefB0 = _sandiaCoefB0.Value;
            pvModuleParametericData.SandiaCoefB1Specified = _sandiaCoefB1.HasValue;
            if (_sandiaCoefB1.HasValue)
                pvModuleParametericData.SandiaCoefB1 = _sandiaCoefB1.Value;
            pvModuleParametericData.SandiaCoefB2Specified = _sandiaCoefB2.HasValue;
            if (_sandiaCoefB2.HasValue)
                pvModuleParametericData.SandiaCoefB2 = _sandiaCoefB2.Value;
            pvModuleParametericData.SandiaCoefB3Specified = _sandiaCoefB3.HasValue;
            if (_sandiaCoefB3.HasValue)
                pvModuleParametericData.SandiaCoefB3 = _sandiaCoefB3.Value;
            pvModuleParametericData.SandiaCoefB4Specified = _sandiaCoefB4.HasValue;
            if (_sandiaCoefB4.HasValue)
                pvModuleParametericData.SandiaCoefB4 = _sandiaCoefB4.Value;
            pvModuleParametericData.SandiaCoefB5Specified = _sandiaCoefB5.HasValue;
            if (_sandiaCoefB5.HasValue)
                pvModuleParametericData.SandiaCoefB5 = _sandiaCoefB5.Value;
            pvModuleParametericData.SandiaCoefC0Specified = _sandiaCoefC0.HasValue;
            if (_sandiaCoefC0.HasValue)
                pvModuleParametericData.SandiaCoefC0 = _sandiaCoefC0.Value;
            pvModuleParametericData.SandiaCoefC1Specified = _sandiaCoefC1.HasValue;
            if (_sandiaCoefC1.HasValue)
                pvModuleParametericData.SandiaCoefC1 = _sandiaCoefC1.Value;
            pvModuleParametericData.SandiaCoefC2Specified = _sandiaCoefC2.HasValue;
            if (_sandiaCoefC2.HasValue)
                pvModuleParametericData.SandiaCoefC2 = _sandiaCoefC2.Value;
            pvModuleParametericData.SandiaCoefC3Specified = _sandiaCoefC3.HasValue;
            if (_sandiaCoefC3.HasValue)
                pvModuleParametericData.SandiaCoefC3 = _sandiaCoefC3.Value;
            pvModuleParametericData.SandiaCoefC4Specified = _sandiaCoefC4.HasValue;
            if (_sandiaCoefC4.HasValue)
                pvModuleParametericData.SandiaCoefC4 = _sandiaCoefC4.Value;
            pvModuleParametericData.SandiaCoefC5Specified = _sandiaCoefC5.HasValue;
            if (_sandiaCoefC5.HasValue)
                pvModuleParametericData.SandiaCoefC5 = _sandiaCoefC5.Value;
            pvModuleParametericData.SandiaCoefC6Specified = _sandiaCoefC6.HasValue;
            if (_sandiaCoefC6.HasValue)
                pvModuleParametericData.SandiaCoefC6 = _sandiaCoefC6.Value;
            pvModuleParametericData.SandiaCoefC7Specified = _sandiaCoefC7.HasValue;
            if (_sandiaCoefC7.HasValue)
                pvModuleParametericData.SandiaCoefC7 = _sandiaCoefC7.Value;
            // The dimensions are written as stored, in the same order they were read.
            pvModuleParametericData.WidthSpecified = _width.HasValue;
            if (_width.HasValue)
                pvModuleParametericData.Width = _width.Value;
            pvModuleParametericData.LengthSpecified = _length.HasValue;
            if (_length.HasValue)
                pvModuleParametericData.Length = _length.Value;
            pvModuleParametericData.DepthSpecified = _depth.HasValue;
            if (_depth.HasValue)
                pvModuleParametericData.Depth = _depth.Value;
            pvModuleParametericData.DepthWithConnectionBoxSpecified = _depthWithConnectionBox.HasValue;
            if (_depthWithConnectionBox.HasValue)
                pvModuleParametericData.DepthWithConnectionBox = _depthWithConnectionBox.Value;
            pvModuleParametericData.WeightSpecified = _weight.HasValue;
            if (_weight.HasValue)
                pvModuleParametericData.Weight = _weight.Value;
            // CellDimensions is copied directly, with no flag, like the other strings.
            pvModuleParametericData.CellDimensions = _cellDimensions;
            pvModuleParametericData.CecGeometricMultiplSpecified = _cecGeometricMultipl.HasValue;
            if (_cecGeometricMultipl.HasValue)
                pvModuleParametericData.CecGeometricMultipl = _cecGeometricMultipl.Value;
            // This is the last write. A field added to the class but not here would be missing
            // from every schema object this method produces.
            pvModuleParametericData.SandiaDiffuseAcceptanceFactorSpecified = _sandiaDiffuseAcceptanceFactor.HasValue;
            if (_sandiaDiffuseAcceptanceFactor.HasValue)
                pvModuleParametericData.SandiaDiffuseAcceptanceFactor = _sandiaDiffuseAcceptanceFactor.Value;
            // Returns a new object on each call. Later property changes do not reach it, and edits
            // to it do not flow back into this view model.
            return pvModuleParametericData;
        }
    }
}
