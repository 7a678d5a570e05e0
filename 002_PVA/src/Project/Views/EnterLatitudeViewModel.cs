/*
 * Holds the state of a dialog that takes a latitude or a longitude as an unsigned magnitude plus a
 * choice between two hemisphere radio buttons. The constructor sets the upper limit, 90 or 180,
 * and the localized captions, and splits a signed starting value into text and radio state. The
 * window passes each edited text through IsValidDouble and CheckMinMax. GetLocation joins the
 * parsed magnitude with the radio choice into the signed result.
 */
using System;
using ManagedLocale;
using KivaCore.ViewModel;
using KivaCore.Utils;
using PVA.Project.ViewModels;
using System.Globalization;
using PVA.Controls;

namespace PVA.Project.Views
{
    public class EnterLatitudeViewModel : ViewModelBase
    {
        /// <summary>
        /// True selects the first, positive choice; IsRadio2Checked is always its negation, so
        /// exactly one radio is on.
        /// </summary>
        private bool _isRadio1Checked = true;
        private bool _isLatitude;
        private string _radio1Str;
        private string _radio2Str;
        private double _minValue;
        private double _maxValue;
        private string _title;
        private double? _value;
        private string _valueText;
        /// <summary>
        /// The current culture's separator, the same one that Double.TryParse uses in CheckMinMax
        /// and IsValidDouble.
        /// </summary>
        public string NumberDecimalSeparator { get { return NumberFormatInfo.CurrentInfo.NumberDecimalSeparator; } }

        public EnterLatitudeViewModel(bool isLatitude, double? initialValue)
        {
            _isLatitude = isLatitude;
            if (_isLatitude)
            {
                MaxValue = 90;
                _radio1Str = Locale.LoadString("PVA:Resources:IDS_North_Pos");
                _radio2Str = Locale.LoadString("PVA:Resources:IDS_South_Neg");
                _title = Locale.LoadString("PVA:Resources:IDS_EnterLatitude");
            }
            else
            {
                MaxValue = 180;
                _radio1Str = Locale.LoadString("PVA:Resources:IDS_East_Pos");
                _radio2Str = Locale.LoadString("PVA:Resources:IDS_West_Neg");
                _title = Locale.LoadString("PVA:Resources:IDS_EnterLongitude");
            }

            if (initialValue.HasValue)
            {
                // A negative start moves its sign to the radio buttons: -45.5 shows as 45.5 with
                // the second choice checked.
                if (initialValue < 0 && initialValue != null)
                {
                    initialValue = initialValue * -1;
                    Value = initialValue.ToString();
                    IsRadio1Checked = false;
                }
                else
                    Value = initialValue.ToString();
            }
        }

        public string Title
        {
            get { return _title; }
        }

        public string Radio1Str
        {
            get { return _radio1Str; }
        }

        public string Radio2Str
        {
            get { return _radio2Str; }
        }

        public bool IsRadio1Checked
        {
            set
            {
                _isRadio1Checked = value;
                OnPropertyChanged("IsRadio1Checked");
                // Both names are raised because IsRadio2Checked derives from the same field.
                OnPropertyChanged("IsRadio2Checked");
            }
            get { return _isRadio1Checked; }
        }

        public bool IsRadio2Checked
        {
            get { return !_isRadio1Checked; }
        }

        public string Value
        {
            get
            {
                return _valueText;
            }

            set
            {
                _valueText = value;
                _value = _valueText.ToNullableDouble(false);
                OnPropertyChanged("Value");
            }
        }

        public double Accuracy
        {
            get { return ProjectSiteInfoWizardItemViewModel.LocationAccuracy; }
        }

        /// <summary>
        /// Never set in this class, so it stays 0 and CheckMinMax turns a negative entry into 0;
        /// the sign comes only from the radios.
        /// </summary>
        public double MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                OnPropertyChanged("MinValue");
            }
        }

        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                OnPropertyChanged("MaxValue");
            }
        }

        /// <summary>
        /// Clamps a parsed entry into MinValue..MaxValue and returns the text to show; unparseable
        /// text returns an empty string. For latitude, "95" gives "90" and "-3" gives "0", while
        /// whole numbers in range come back as typed.
        /// </summary>
        public string CheckMinMax(string strValue)
        {
            double res;
            var r = Double.TryParse(strValue, out res);
            if (r)
            {
                if (res > MaxValue)
                {
                    return MaxValue.ToString();
                }
                else
                    if (res < MinValue)
                    {
                        return MinValue.ToString();
                    }
                    else

                        if (res - Math.Floor(res) > 0)
                        {
                            double reduced = TextBoxMaskBehavior.ReduceFloatPart(res, ProjectSiteInfoWizardItemViewModel.LocationAccuracy);
                            // Only a longer fraction is cut; "12.50" stays as typed so 12.501 can be keyed in.
                            return reduced == res ? strValue : reduced.ToString();
                        }


                return strValue;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Empty text counts as valid so the box can be cleared; anything else must parse as a
        /// double in the current culture.
        /// </summary>
        public bool IsValidDouble(string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
                return true;

            double res;
            var r = Double.TryParse(newValue, out res);

            return r;
        }

        /// <summary>
        /// A value of 12.5 with the second radio checked gives -12.5; with no parsed value the
        /// result is null.
        /// </summary>
        public double? GetLocation()
        {
            if (_value.HasValue)
                return IsRadio1Checked ? _value.Value : _value.Value * -1.0;

            return null;
        }
    }
}
