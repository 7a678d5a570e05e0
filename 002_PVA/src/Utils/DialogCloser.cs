/*
 * Attached property that lets bound code close a WPF window by setting its DialogResult.
 */
using System.Windows;

namespace PVA.Utils
{
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
            "DialogResult",
            typeof(bool?),
            typeof(DialogCloser),
            new PropertyMetadata(DialogResultChanged));

        /// <summary>
        /// Only Window targets react. Assigning DialogResult closes a window that was opened with
        /// ShowDialog.
        /// </summary>
        private static void DialogResultChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            Window window = d as Window;
            if (window != null)
                window.DialogResult = e.NewValue as bool?;
        }

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }
    }


}
