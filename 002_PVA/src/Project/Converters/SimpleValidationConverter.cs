/*
 * Converts a ProjectWizardError into the result of its IsValid check for the item numbered by the
 * integer converter parameter; any other value, including null, converts to true.
 */
using System;
using System.Windows.Data;
using PVA.Project.ViewModels;

namespace PVA.Project.Converters {
    public class SimpleValidationConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            ProjectWizardError err = value as ProjectWizardError;
            return err != null ? err.IsValid((int)parameter) : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
