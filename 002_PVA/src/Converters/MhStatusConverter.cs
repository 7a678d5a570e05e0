/*
 * Turns the dongle presence, dongle version, status flags and current measurement into one
 * localized status string. Depending on the converter parameter, the string is then mapped to a
 * blink flag, a background brush, a foreground brush or the visibility of a help icon. Convert
 * always builds the string first. The styling helpers compare it against the localized fields, so
 * they recognise only strings that GetStatusString produced. The strings are loaded once per
 * converter instance, when the instance is constructed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using KivaCore.Equipment.Mh;
using ManagedLocale;

namespace PVA.Converters
{
    internal class MhStatusConverter : IMultiValueConverter
    {
        private readonly string _noDongle     = Locale.LoadString("PVA:Resources:IDS_StatusNoUsbWireless");
        private readonly string _noMh         = Locale.LoadString("PVA:Resources:IDS_StatusNoIvUnit");
        private readonly string _ready        = Locale.LoadString("PVA:Resources:IDS_StatusReady");
        private readonly string _measuring    = Locale.LoadString("PVA:Resources:IDS_StatusMeasuring");
        private readonly string _paused       = Locale.LoadString("PVA:Resources:IDS_StatusPaused");
        private readonly string _disabled     = Locale.LoadString("PVA:Resources:IDS_StatusDisabled");
        private readonly string _calibrating  = Locale.LoadString("PVA:Resources:IDS_Optimizing");
        private readonly string _waitConversion = Locale.LoadString("PVA:Resources:IDS_WaitConversion");

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            var statusString = GetStatusString(values);

            // A parameter that is not a string, or is not one of the four names, falls through,
            // and the status text itself is returned.
            if (parameter is String)
            {
                switch ((String)parameter)
                {
                    case "IsBlinking":
                        return StatusToIsBlinking(statusString);
                    case "Background":
                        return StatusToBackground(statusString);
                    case "Foreground":
                        return StatusToForeground(statusString);
                    case "questionVisibility":
                        return StatusToQuestionVisibility(statusString);
                }
            }

            return statusString;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The first five values must come in this order: dongle present, dongle version, status
        /// flags, current measurement, no-progress flag. The status button passes a sixth, the unit's
        /// conversion factors, which is not read: it only makes the converter run again when the
        /// factors arrive. A wrong type, or fewer than five values, throws here.
        /// </summary>
        private string GetStatusString(object[] values)
        {
            return GetStatusString((bool) values[0], (Version) values[1], (MhMeasurement.MhStatus) values[2],
                (MhMeasurement) values[3], (bool) values[4]);
        }

        /// <summary>
        /// Checks run in priority order and the first match wins: no dongle, then an incompatible
        /// dongle version, then the flag checks, and ready when none of them match. For example,
        /// with the unit bit set, conversion factors present and both the paused and measuring bits
        /// set, the result is paused, because paused is tested before measuring.
        /// </summary>
        private string GetStatusString(bool isDonglePresent, Version dongleVersion, MhMeasurement.MhStatus mhStatus,
                                       MhMeasurement currentMeasurement, bool noMeasurementProgress)
        {
            if (!isDonglePresent)
            {
                return _noDongle;      
            }

            if (!VersionChecker.IsCompatibleDongleVersion(dongleVersion))
            {
                return _disabled;
            }

            string statusString = _ready;

            // A clear MhInterfaceUnpluggedStatus bit is what reports that no unit is present;
            // every later check requires this bit to be set.
            if ((mhStatus & MhMeasurement.MhStatus.MhInterfaceUnpluggedStatus) == 0)
            {
                statusString = _noMh;
            }
            else if (currentMeasurement.CurrentConversionFactorsRecord == null)
            {
                // The unit is present but its conversion factors record is still null; this
                // outranks all of the remaining flags.
                statusString = _waitConversion;
            }
            else if ((mhStatus & MhMeasurement.MhStatus.MeasurementPausedStatus) ==
                MhMeasurement.MhStatus.MeasurementPausedStatus)
            {
                statusString = _paused;
            }
            else if ((mhStatus & MhMeasurement.MhStatus.CalibrationInProgressStatus) ==
                MhMeasurement.MhStatus.CalibrationInProgressStatus)
            {
                statusString = _calibrating;
            }
            else if ((mhStatus & MhMeasurement.MhStatus.MeasurementInProgressStatus) ==
                     MhMeasurement.MhStatus.MeasurementInProgressStatus ||
                     !noMeasurementProgress)
            {
                // Measuring is also reported when the no-progress flag is false, even if the
                // measuring bit is clear.
                statusString = _measuring;
            }
            else if ((mhStatus & 
                MhMeasurement.MhStatus.IvCurveMeasurementErrorStatus) != 0)
            {
                // The error bit counts only when no pause, calibration or measurement applies, and
                // it gives the same disabled text as an incompatible dongle.
                statusString = _disabled;
            }
            return statusString;
        }

        /// <summary>
        /// Both measuring and calibrating blink.
        /// </summary>
        private bool StatusToIsBlinking(string status)
        {
            return (status == _measuring || status == _calibrating);
        }

        private Brush StatusToBackground(string status)
        {
            if (status == _noDongle || status == _noMh || status ==_waitConversion)
            {
                return Brushes.Bisque;
            }

            if (status == _ready)
            {
                return Brushes.PaleGreen;
            }

            if (status == _paused)
            {
                return Brushes.SteelBlue;
            }

            if (status == _measuring || status == _calibrating)
            {
                return Brushes.White;
            }

            if (status == _disabled)
            {
                return Brushes.Pink;
            }

            // Reached only for a string that GetStatusString did not produce.
            return null;
        }

        private Brush StatusToForeground(string status)
        {
            if (status == _paused)
            {
                return Brushes.White;
            }
            return Brushes.Black;
        }

        private Visibility StatusToQuestionVisibility(string status)
        {
            // The help icon shows only for no dongle, no unit, paused and disabled.
            if (status == _ready || status == _calibrating || status == _measuring ||
                status == _waitConversion)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        #endregion
    }
}
