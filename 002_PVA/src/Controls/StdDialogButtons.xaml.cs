using System.Windows;
using System.Windows.Controls;

namespace PVA.Controls
{
    /// <summary>
    /// The OK and Cancel strip at the foot of a dialog: OK accepts the dialog, Cancel closes it.
    /// </summary>
    public partial class StdDialogButtons : UserControl
    {
        public StdDialogButtons()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
    }
}
