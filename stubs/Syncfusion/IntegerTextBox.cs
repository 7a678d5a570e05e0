// Stand-in for Syncfusion.Windows.Shared.IntegerTextBox (Syncfusion.Shared.WPF, a paid library):
// the DoubleTextBox stand-in (Value, MinValue, MaxValue) that takes digits alone.
using System.Linq;
using System.Windows.Input;

namespace Syncfusion.Windows.Shared
{
    public class IntegerTextBox : DoubleTextBox
    {
        /// <summary>
        /// Typed text other than digits (and a leading minus sign) is refused.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            bool leadingMinus = e.Text == "-" && CaretIndex == 0 && !Text.Contains("-");
            e.Handled = !leadingMinus && !e.Text.All(char.IsDigit);
            base.OnPreviewTextInput(e);
        }
    }
}
