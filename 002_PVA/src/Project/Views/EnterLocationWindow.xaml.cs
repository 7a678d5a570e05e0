/*
 * Code-behind for a location dialog whose on-screen calculator keys edit ui_valueTextBox. Each key
 * builds the candidate text and passes it through the EnterLatitudeViewModel in the DataContext
 * for validation and clamping. OK closes the dialog with DialogResult true.
 */
using System;
using System.Globalization;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PVA.Controls;

namespace PVA.Project.Views
{
    /// <summary>
    /// Interaction logic for EnterLocationWindow.xaml
    /// </summary>
    public partial class EnterLocationWindow : ToolWindow
    {
        public EnterLocationWindow()
        {
            InitializeComponent();

            ui_valueTextBox.Focus();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        #region Calculator buttons 

        /// <summary>
        /// Unlike OkButtonClick, this leaves DialogResult unset.
        /// </summary>
        private void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void ButtonCalcClick(object sender, RoutedEventArgs e)
        {
            // Without a selection the key appends at the end, whatever the caret position. A
            // selection is replaced: with "12.5" and the "2" selected, key "7" gives "17.5".
            int startIndex = ui_valueTextBox.Text.Length;
            string text = ui_valueTextBox.Text;
            if (ui_valueTextBox.SelectionLength > 0)
            {
                startIndex = ui_valueTextBox.SelectionStart;
                text = ui_valueTextBox.Text.Remove(ui_valueTextBox.SelectionStart, ui_valueTextBox.SelectionLength);
            }

            string newChar = (sender as Button).Content as string;

            //decimal separator button click allow only one separator at input string
            if (newChar == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator && text.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) != -1)
                return;

            string strValue = text.Insert(startIndex, newChar);
            EnterLatitudeViewModel vm = this.DataContext as EnterLatitudeViewModel;
            // Text that does not parse is dropped and the box keeps its old text; valid text is
            // clamped before it is shown.
            if (vm.IsValidDouble(strValue))
                ui_valueTextBox.Text = vm.CheckMinMax(strValue);
        }

        private void BackspaceButton(object sender, RoutedEventArgs e)
        {
            EnterLatitudeViewModel vm = this.DataContext as EnterLatitudeViewModel;
            if (ui_valueTextBox.SelectionLength > 0)
            {
                string strValue = ui_valueTextBox.Text.Remove(ui_valueTextBox.SelectionStart, ui_valueTextBox.SelectionLength);
                ui_valueTextBox.Text = vm.CheckMinMax(strValue);
            }
            else
            {
                // Without a selection the last character goes, regardless of the caret, and the
                // shorter text is shown without clamping.
                if (ui_valueTextBox.Text.Length > 0)
                {
                    string strValue = ui_valueTextBox.Text.Remove(ui_valueTextBox.Text.Length - 1, 1);
                    ui_valueTextBox.Text = strValue;
                }
            }
        }

        #endregion
    }
}
