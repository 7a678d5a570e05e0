/*
 * A multi-value converter that reports whether the load measurement can be enabled. The result is
 * true only when the first and second values are non-null, the third value is true, and the status
 * in the second value carries neither the KivaIvCurve flag nor the Su flag.
 */
using System;
using System.Windows.Data;
using ManagedLocale;
using KivaCore.Equipment.Mh;

namespace PVA.Converters {

    public class IsLoadMeasureEnabledConverter : IMultiValueConverter {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if(values[0] == null) {
                return false;
            } else if(values[1] == null) {
                return false;
            }

            bool comOpen = (bool)values[2];
            if(!comOpen) {
                return false;
            }

            // The null checks above run before this cast and the bool cast, so a null first or
            // second value returns false without being unboxed.
            MhMeasurement.MhStatus status = (MhMeasurement.MhStatus)values[1];

            // Each test masks a single flag, so a status that holds either flag disables the
            // measurement, whatever other flags it also holds.
            if((status & MhMeasurement.MhStatus.KivaIvCurve) == MhMeasurement.MhStatus.KivaIvCurve ||
                (status & MhMeasurement.MhStatus.Su) == MhMeasurement.MhStatus.Su) {
                return false;
            }

            return true;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
