/*
 * Holds the parametric data set of one inverter as bindable properties and converts it to and from
 * PvInverterParametricDataSetType. The schema type marks each numeric value with a companion
 * Specified flag. Here that pair is folded into one nullable field: the constructor turns an unset
 * flag into null, and ToPvInverterParametricDataSetType turns null back into a false flag. Text
 * values are copied as they are in both directions, with no flag. Each setter stores the value and
 * raises a change notification under the property's own name. The view model therefore holds the
 * state between loading and saving, and nothing is written back until the conversion method is
 * called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ionic.Zip;
using KivaCore.ViewModel;
using Lanlevio.SchemaUtils;


namespace PVA.ViewModels.SchemaViewModels
{
    public class PvInverterParametricDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Text fields map one to one onto string members of the schema type. A null here is passed
        /// through unchanged, in both directions.
        /// </summary>
        private string _notes;
        private string _countryOfOrigin;
        /// <summary>
        /// Each nullable numeric field replaces a value plus Specified flag pair. Null means the
        /// flag was false, or still is after an edit.
        /// </summary>
        private double? _maxArrayInputPower;
        private double? _maxDcInputPower;
        private double? _nominalPowerDc;
        private double? _maxDcVoltage;
        private double? _minOperatingVoltage;
        private double? _maxOperatingVoltage;
        private double? _maxCurrentDc;
        private double? _maxPowerAc;
        private double? _nominalPowerAc;
        private string _gridVoltageRange;
        private double? _gridFrequency;
        private double? _maxEffeciency;
        private double? _euroEtaEffeciency;
        private double? _cedWeightedEffeciency;
        private double? _length;
        private double? _width;
        private double? _height;
        private double? _weight;
        private string _boxMaterial;
        private string _euProtectionClass;
        private string _usProtectionClass;
        private string _dcConnection;
        private double? _maxCableDiameterDc;
        /// <summary>
        /// The two counts use int? instead of double?. They are read and written through the
        /// schema's int members and cast back with (int) when saving.
        /// </summary>
        private int? _numberInputsDc;
        private int? _numberMppTrackers;
        private string _acConnection;
        private double? _maxCableDiameterAc;
        private string _gridFeed;
        private string _fan;
        private string _transformer;
        private string _msd;
        private string _residualCurrentProtection;
        private string _integratedDcCircuitBreaker;
        private string _overvoltageProtection;
        private string _display;
        private string _warranty1;
        private string _warranty2;
        private string _warranty3;
        private string _warranty4;

        /// <summary>
        /// Leaves every field at its default, so all text values and numbers are null. Converting
        /// this instance produces a data set with every Specified flag false.
        /// </summary>
        public PvInverterParametricDataViewModel()
        {
        }
        /// <summary>
        /// Copies each member from the schema object without checking the argument, so passing null
        /// fails on the first read. Numeric values are taken only when their Specified flag is set.
        /// </summary>
        public PvInverterParametricDataViewModel(PvInverterParametricDataSetType pvInverterParametricData)
        {
            // Text members carry no flag, so they are copied directly. An empty string stays
            // empty, and null stays null.
            _notes = pvInverterParametricData.Notes;
            _countryOfOrigin = pvInverterParametricData.CountryOfOrigin;
            // The (Double?) cast gives both branches of the conditional one type. Without it, a
            // double and a bare null have no common type. If MaxArrayInputPowerSpecified is false,
            // the field becomes null even when MaxArrayInputPower holds a number.
            _maxArrayInputPower = pvInverterParametricData.MaxArrayInputPowerSpecified ? pvInverterParametricData.MaxArrayInputPower : (Double?) null;
            _maxDcInputPower = pvInverterParametricData.MaxDcInputPowerSpecified ? pvInverterParametricData.MaxDcInputPower : (Double?) null;
            _nominalPowerDc = pvInverterParametricData.NominalPowerDcSpecified ? pvInverterParametricData.NominalPowerDc : (Double?) null;
            _maxDcVoltage = pvInverterParametricData.MaxDcVoltageSpecified ? pvInverterParametricData.MaxDcVoltage : (Double?) null;
            _minOperatingVoltage = pvInverterParametricData.MinOperatingVoltageSpecified ? pvInverterParametricData.MinOperatingVoltage : (Double?) null;
            _maxOperatingVoltage = pvInverterParametricData.MaxOperatingVoltageSpecified ? pvInverterParametricData.MaxOperatingVoltage : (Double?) null;
            _maxCurrentDc = pvInverterParametricData.MaxCurrentDcSpecified ? pvInverterParametricData.MaxCurrentDc : (Double?) null;
            _maxPowerAc = pvInverterParametricData.MaxPowerAcSpecified ? pvInverterParametricData.MaxPowerAc : (Double?) null;
            _nominalPowerAc = pvInverterParametricData.NominalPowerAcSpecified ? pvInverterParametricData.NominalPowerAc : (Double?) null;
            // GridVoltageRange is text, not a number, so unlike GridFrequency on the next line it
            // has no Specified check.
            _gridVoltageRange = pvInverterParametricData.GridVoltageRange;
            _gridFrequency = pvInverterParametricData.GridFrequencySpecified ? pvInverterParametricData.GridFrequency : (Double?) null;
            _maxEffeciency = pvInverterParametricData.MaxEffeciencySpecified ? pvInverterParametricData.MaxEffeciency : (Double?) null;
            _euroEtaEffeciency = pvInverterParametricData.EuroEtaEffeciencySpecified ? pvInverterParametricData.EuroEtaEffeciency : (Double?) null;
            _cedWeightedEffeciency = pvInverterParametricData.CedWeightedEffeciencySpecified ? pvInverterParametricData.CedWeightedEffeciency : (Double?) null;
            _length = pvInverterParametricData.LengthSpecified ? pvInverterParametricData.Length : (Double?) null;
            _width = pvInverterParametricData.WidthSpecified ? pvInverterParametricData.Width : (Double?) null;
            _height = pvInverterParametricData.HeightSpecified ? pvInverterParametricData.Height : (Double?) null;
            _weight = pvInverterParametricData.WeightSpecified ? pvInverterParametricData.Weight : (Double?) null;
            _boxMaterial = pvInverterParametricData.BoxMaterial;
            _euProtectionClass = pvInverterParametricData.EuProtectionClass;
            _usProtectionClass = pvInverterParametricData.UsProtectionClass;
            _dcConnection = pvInverterParametricData.DcConnection;
            _maxCableDiameterDc = pvInverterParametricData.MaxCableDiameterDcSpecified ? pvInverterParametricData.MaxCableDiameterDc : (Double?) null;
            // Example: with NumberInputsDcSpecified true and NumberInputsDc 4, the field becomes
            // 4. With the flag false, the field is null, and a later save writes the flag as false
            // again.
            _numberInputsDc = pvInverterParametricData.NumberInputsDcSpecified ? pvInverterParametricData.NumberInputsDc : (Int32?) null;
            _numberMppTrackers = pvInverterParametricData.NumberMppTrackersSpecified ? pvInverterParametricData.NumberMppTrackers : (Int32?) null;
            _acConnection = pvInverterParametricData.AcConnection;
            _maxCableDiameterAc = pvInverterParametricData.MaxCableDiameterAcSpecified ? pvInverterParametricData.MaxCableDiameterAc : (Double?) null;
            _gridFeed = pvInverterParametricData.GridFeed;
            _fan = pvInverterParametricData.Fan;
            _transformer = pvInverterParametricData.Transformer;
            _msd = pvInverterParametricData.Msd;
            _residualCurrentProtection = pvInverterParametricData.ResidualCurrentProtection;
            _integratedDcCircuitBreaker = pvInverterParametricData.IntegratedDcCircuitBreaker;
            _overvoltageProtection = pvInverterParametricData.OvervoltageProtection;
            _display = pvInverterParametricData.Display;
            _warranty1 = pvInverterParametricData.Warranty1;
            _warranty2 = pvInverterParametricData.Warranty2;
            _warranty3 = pvInverterParametricData.Warranty3;
            _warranty4 = pvInverterParametricData.Warranty4;
        }

        /// <summary>
        /// Every setter in this class stores the value and then calls OnPropertyChanged with a
        /// literal name. The call happens even when the new value equals the old one, because there
        /// is no equality check.
        /// </summary>
        public string Notes
        {
            get
            {
                return _notes;
            }
            set
            {
                _notes = value; 
                // The string must match the property name exactly. Renaming the property without
                // updating this literal makes the notification name a different member.
                OnPropertyChanged("Notes");
            }
        }

        public string CountryOfOrigin
        {
            get
            {
                return _countryOfOrigin;
            }
            set
            {
                _countryOfOrigin = value; 
                OnPropertyChanged("CountryOfOrigin");
            }
        }
        
        /// <summary>
        /// Assigning null here, and not zero, is what clears the value. The saved data set then
        /// gets MaxArrayInputPowerSpecified false, whereas 0 would be saved as a specified zero.
        /// </summary>
        public double? MaxArrayInputPower
        {
            get { return _maxArrayInputPower; }
            set 
            { 
                _maxArrayInputPower = value;
                OnPropertyChanged("MaxArrayInputPower");
            }
        }

        public double? MaxDcInputPower
        {
            get
            {
                return _maxDcInputPower;
            }
            set
            {
                _maxDcInputPower = value;
                OnPropertyChanged("MaxDcInputPower");
            }
        }

        public double? NominalPowerDc
        {
            get
            {
                return _nominalPowerDc;
            }
            set
            {
                _nominalPowerDc = value;
                OnPropertyChanged("NominalPowerDc");
            }
        }

        public double? MaxDcVoltage
        {
            get
            {
                return _maxDcVoltage;
            }
            set
            {
                _maxDcVoltage = value;
                OnPropertyChanged("MaxDcVoltage");
            }
        }

        public double? MinOperatingVoltage
        {
            get
            {
                return _minOperatingVoltage;
            }
            set
            {
                _minOperatingVoltage = value;
                OnPropertyChanged("MinOperatingVoltage");
            }
        }

        public double? MaxOperatingVoltage
        {
            get
            {
                return _maxOperatingVoltage;
            }
            set
            {
                _maxOperatingVoltage = value;
                OnPropertyChanged("MaxOperatingVoltage");
            }
        }

        public double? MaxCurrentDc
        {
            get
            {
                return _maxCurrentDc;
            }
            set
            {
                _maxCurrentDc = value;
                OnPropertyChanged("MaxCurrentDc");
            }
        }

        public double? MaxPowerAc
        {
            get
            {
                return _maxPowerAc;
            }
            set
            {
                _maxPowerAc = value;
                OnPropertyChanged("MaxPowerAc");
            }
        }

        public double? NominalPowerAc
        {
            get
            {
                return _nominalPowerAc;
            }
            set
            {
                _nominalPowerAc = value;
                OnPropertyChanged("NominalPowerAc");
            }
        }

        /// <summary>
        /// This property is declared with String, not string. Both are the same type, and it holds
        /// free text rather than a numeric range.
        /// </summary>
        public String GridVoltageRange
        {
            get { return _gridVoltageRange; }
            set
            {
                _gridVoltageRange = value;
                OnPropertyChanged("GridVoltageRange");
            }
        }

        /// <summary>
        /// Null here means no frequency. The value is saved with GridFrequencySpecified false, as
        /// the save method shows.
        /// </summary>
        public double? GridFrequency
        {
            get { return _gridFrequency; }
            set
            {
                _gridFrequency = value;
                OnPropertyChanged("GridFrequency");
            }
        }

        /// <summary>
        /// The three efficiency properties keep the schema's spelling, so their notification
        /// literals and the schema member names must stay spelled the same way.
        /// </summary>
        public double? MaxEffeciency
        {
            get
            {
                return _maxEffeciency;
            }
            set
            {
                _maxEffeciency = value;
                OnPropertyChanged("MaxEffeciency");
            }
        }

        public double? EuroEtaEffeciency
        {
            get
            {
                return _euroEtaEffeciency;
            }
            set
            {
                _euroEtaEffeciency = value;
                OnPropertyChanged("EuroEtaEffeciency");
            }
        }

        public double? CedWeightedEffeciency
        {
            get
            {
                return _cedWeightedEffeciency;
            }
            set
            {
                _cedWeightedEffeciency = value;
                OnPropertyChanged("CedWeightedEffeciency");
            }
        }

        /// <summary>
        /// Length, Width, Height and Weight are independent nullable values. Setting one of them
        /// does not touch or check the others.
        /// </summary>
        public double? Length
        {
            get { return _length; }
            set
            {
                _length = value;
                OnPropertyChanged("Length");
            }
        }

        public double? Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        public double? Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged("Height");
            }
        }

        public double? Weight
        {
            get { return _weight; }
            set
            {
                _weight = value;
                OnPropertyChanged("Weight");
            }
        }

        public string BoxMaterial
        {
            get
            {
                return _boxMaterial;
            }
            set
            {
                _boxMaterial = value;
                OnPropertyChanged("BoxMaterial");
            }
        }

        public string EuProtectionClass
        {
            get
            {
                return _euProtectionClass;
            }
            set
            {
                _euProtectionClass = value;
                OnPropertyChanged("EuProtectionClass");
            }
        }

        public string UsProtectionClass
        {
            get
            {
                return _usProtectionClass;
            }
            set
            {
                _usProtectionClass = value;
                OnPropertyChanged("UsProtectionClass");
            }
        }

        public string DcConnection
        {
            get
            {
                return _dcConnection;
            }
            set
            {
                _dcConnection = value;
                OnPropertyChanged("DcConnection");
            }
        }

        /// <summary>
        /// Like every nullable number here, a null diameter is written back only as a false
        /// Specified flag. No number is assigned to the schema member.
        /// </summary>
        public double? MaxCableDiameterDc
        {
            get
            {
                return _maxCableDiameterDc;
            }
            set
            {
                _maxCableDiameterDc = value;
                OnPropertyChanged("MaxCableDiameterDc");
            }
        }

        /// <summary>
        /// Int? rather than double?. A value set here round-trips through the (int) cast in the
        /// save method without conversion.
        /// </summary>
        public int? NumberInputsDc
        {
            get { return _numberInputsDc; }
            set
            {
                _numberInputsDc = value;
                OnPropertyChanged("NumberInputsDc");
            }
        }

        public int? NumberMppTrackers
        {
            get { return _numberMppTrackers; }
            set
            {
                _numberMppTrackers = value;
                OnPropertyChanged("NumberMppTrackers");
            }
        }

        public string AcConnection
        {
            get
            {
                return _acConnection;
            }
            set
            {
                _acConnection = value;
                OnPropertyChanged("AcConnection");
            }
        }

        public double? MaxCableDiameterAc
        {
            get
            {
                return _maxCableDiameterAc;
            }
            set
            {
                _maxCableDiameterAc = value;
                OnPropertyChanged("MaxCableDiameterAc");
            }
        }

        public string GridFeed
        {
            get
            {
                return _gridFeed;
            }
            set
            {
                _gridFeed = value;
                OnPropertyChanged("GridFeed");
            }
        }

        public string Fan
        {
            get
            {
                return _fan;
            }
            set
            {
                _fan = value;
                OnPropertyChanged("Fan");
            }
        }

        public string Transformer
        {
            get
            {
                return _transformer;
            }
            set
            {
                _transformer = value;
                OnPropertyChanged("Transformer");
            }
        }

        /// <summary>
        /// Plain text like the other equipment fields. It is saved as is, with no flag.
        /// </summary>
        public string Msd
        {
            get
            {
                return _msd;
            }
            set
            {
                _msd = value;
                OnPropertyChanged("Msd");
            }
        }

        public string ResidualCurrentProtection
        {
            get
            {
                return _residualCurrentProtection;
            }
            set
            {
                _residualCurrentProtection = value;
                OnPropertyChanged("ResidualCurrentProtection");
            }
        }

        public string IntegratedDcCircuitBreaker
        {
            get
            {
                return _integratedDcCircuitBreaker;
            }
            set
            {
                _integratedDcCircuitBreaker = value;
                OnPropertyChanged("IntegratedDcCircuitBreaker");
            }
        }

        public string OvervoltageProtection
        {
            get
            {
                return _overvoltageProtection;
            }
            set
            {
                _overvoltageProtection = value;
                OnPropertyChanged("OvervoltageProtection");
            }
        }

        public string Display
        {
            get
            {
                return _display;
            }
            set
            {
                _display = value;
                OnPropertyChanged("Display");
            }
        }

        /// <summary>
        /// The four warranty fields are separate strings, copied in the same order in both the
        /// constructor and the save method.
        /// </summary>
        public string Warranty1
        {
            get
            {
                return _warranty1;
            }
            set
            {
                _warranty1 = value;
                OnPropertyChanged("Warranty1");
            }
        }

        public string Warranty2
        {
            get
            {
                return _warranty2;
            }
            set
            {
                _warranty2 = value;
                OnPropertyChanged("Warranty2");
            }
        }

        public string Warranty3
        {
            get
            {
                return _warranty3;
            }
            set
            {
                _warranty3 = value;
                OnPropertyChanged("Warranty3");
            }
        }

        public string Warranty4
        {
            get
            {
                return _warranty4;
            }
            set
            {
                _warranty4 = value;
                OnPropertyChanged("Warranty4");
            }
        }

        /// <summary>
        /// Builds a new schema object on each call from the current field values, so later edits to
        /// this view model do not reach an object that has already been returned. Each numeric
        /// member is written as a pair: first its Specified flag from a null check, then the number
        /// only when one is present.
        /// </summary>
        public PvInverterParametricDataSetType ToPvInverterParametricDataSetType()
        {
            // A fresh instance is used, so any number left unassigned keeps whatever the new
            // object starts with. The Specified flag set beside it says whether that number
            // counts.
            PvInverterParametricDataSetType pvInverterParametricData = new PvInverterParametricDataSetType();
            pvInverterParametricData.Notes = _notes;
            pvInverterParametricData.CountryOfOrigin = _countryOfOrigin;
            // The flag is set before the guarded assignment, so it is written in both cases: true
            // when a value exists, false when the field is null.
            pvInverterParametricData.MaxArrayInputPowerSpecified = _maxArrayInputPower != null;
            if(_maxArrayInputPower != null)
            {
                // The explicit (double) conversion of a double? throws when the value is null. The
                // surrounding null check is what keeps it from running in that case.
                pvInverterParametricData.MaxArrayInputPower = (double) _maxArrayInputPower;
            }
            pvInverterParametricData.MaxDcInputPowerSpecified = _maxDcInputPower != null;
            if (_maxDcInputPower != null)
            {
                pvInverterParametricData.MaxDcInputPower = (double)_maxDcInputPower;
            }
            pvInverterParametricData.NominalPowerDcSpecified = _nominalPowerDc != null;
            if (_nominalPowerDc != null)
            {
                pvInverterParametricData.NominalPowerDc = (double)_nominalPowerDc;
            }
            pvInverterParametricData.MaxDcVoltageSpecified = _maxDcVoltage != null;
            if (_maxDcVoltage != null)
            {
                pvInverterParametricData.MaxDcVoltage = (double)_maxDcVoltage;
            }
            pvInverterParametricData.MinOperatingVoltageSpecified = _minOperatingVoltage != null;
            if (_minOperatingVoltage != null)
            {
                pvInverterParametricData.MinOperatingVoltage = (double)_minOperatingVoltage;
            }
            pvInverterParametricData.MaxOperatingVoltageSpecified = _maxOperatingVoltage != null;
            if (_maxOperatingVoltage != null)
            {
                pvInverterParametricData.MaxOperatingVoltage = (double)_maxOperatingVoltage;
            }
            pvInverterParametricData.MaxCurrentDcSpecified = _maxCurrentDc != null;
            if (_maxCurrentDc != null)
            {
                pvInverterParametricData.MaxCurrentDc = (double)_maxCurrentDc;
            }
            pvInverterParametricData.MaxPowerAcSpecified = _maxPowerAc != null;
            if (_maxPowerAc != null)
            {
                pvInverterParametricData.MaxPowerAc = (double)_maxPowerAc;
            }
            pvInverterParametricData.NominalPowerAcSpecified = _nominalPowerAc != null;
            if (_nominalPowerAc != null)
            {
                pvInverterParametricData.NominalPowerAc = (double)_nominalPowerAc;
            }
            // GridVoltageRange is copied straight across with no flag, matching the way the
            // constructor read it.
            pvInverterParametricData.GridVoltageRange = _gridVoltageRange;
            pvInverterParametricData.GridFrequencySpecified = _gridFrequency != null;
            if (_gridFrequency != null)
            {
                pvInverterParametricData.GridFrequency = (double)_gridFrequency;
            }
            pvInverterParametricData.MaxEffeciencySpecified = _maxEffeciency != null;
            if (_maxEffeciency != null)
            {
                pvInverterParametricData.MaxEffeciency = (double)_maxEffeciency;
            }
            pvInverterParametricData.EuroEtaEffeciencySpecified = _euroEtaEffeciency != null;
            if (_euroEtaEffeciency != null)
            {
                pvInverterParametricData.EuroEtaEffeciency = (double)_euroEtaEffeciency;
            }
            pvInverterParametricData.CedWeightedEffeciencySpecified = _cedWeightedEffeciency != null;
            if (_cedWeightedEffeciency != null)
            {
                pvInverterParametricData.CedWeightedEffeciency = (double)_cedWeightedEffeciency;
            }
            // Example: after Length is set to null and Width to 600, this call yields
            // LengthSpecified false with Length not assigned, and WidthSpecified true with Width
            // equal to 600.
            pvInverterParametricData.LengthSpecified = _length != null;
            if (_length != null)
            {
                pvInverterParametricData.Length = (double)_length;
            }
            pvInverterParametricData.WidthSpecified = _width != null;
            if (_width != null)
            {
                pvInverterParametricData.Width = (double)_width;
            }
            pvInverterParametricData.HeightSpecified = _height != null;
            if (_height != null)
            {
                pvInverterParametricData.Height = (double)_height;
            }
            pvInverterParametricData.WeightSpecified = _weight != null;
            if (_weight != null)
            {
                pvInverterParametricData.Weight = (double)_weight;
            }
            // These four text members are copied directly. Null stays null here, just as the
            // constructor read them.
            pvInverterParametricData.BoxMaterial = _boxMaterial;
            pvInverterParametricData.EuProtectionClass = _euProtectionClass;
            pvInverterParametricData.UsProtectionClass = _usProtectionClass;
            pvInverterParametricData.DcConnection = _dcConnection;
            pvInverterParametricData.MaxCableDiameterDcSpecified = _maxCableDiameterDc != null;
            if (_maxCableDiameterDc != null)
            {
                pvInverterParametricData.MaxCableDiameterDc = (double)_maxCableDiameterDc;
            }
            pvInverterParametricData.NumberInputsDcSpecified = _numberInputsDc != null;
            if (_numberInputsDc != null)
            {
                // The (int) conversion of an int? throws on null, so it stays inside the null
                // check, as the double casts above do.
                pvInverterParametricData.NumberInputsDc = (int)_numberInputsDc;
            }
            pvInverterParametricData.NumberMppTrackersSpecified = _numberMppTrackers != null;
            if (_numberMppTrackers != null)
            {
                pvInverterParametricData.NumberMppTrackers = (int)_numberMppTrackers;
            }
            pvInverterParametricData.AcConnection = _acConnection;
            pvInverterParametricData.MaxCableDiameterAcSpecified = _maxCableDiameterAc != null;
            if (_maxCableDiameterAc != null)
            {
                pvInverterParametricData.MaxCableDiameterAc = (double)_maxCableDiameterAc;
            }
            // The remaining members are all text, copied directly in the same order in which the
            // constructor reads them.
            pvInverterParametricData.GridFeed = _gridFeed;
            pvInverterParametricData.Fan = _fan;
            pvInverterParametricData.Transformer = _transformer;
            pvInverterParametricData.Msd = _msd;
            pvInverterParametricData.ResidualCurrentProtection = _residualCurrentProtection;
            pvInverterParametricData.IntegratedDcCircuitBreaker = _integratedDcCircuitBreaker;
            pvInverterParametricData.OvervoltageProtection = _overvoltageProtection;
            pvInverterParametricData.Display = _display;
            pvInverterParametricData.Warranty1 = _warranty1;
            pvInverterParametricData.Warranty2 = _warranty2;
            pvInverterParametricData.Warranty3 = _warranty3;
            pvInverterParametricData.Warranty4 = _warranty4;
            // The caller receives a fully populated, independent object. Nothing in this view
            // model keeps a reference to it.
            return pvInverterParametricData;
        }
    }
}
