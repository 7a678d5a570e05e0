// Stand-in for Syncfusion.Windows.Shared.IntegerTextBox (Syncfusion.Shared.WPF, a paid library):
// the DoubleTextBox stand-in (Value, MinValue, MaxValue, UseNullOption) that takes digits alone.
// The real IntegerTextBox is no DoubleTextBox (both derive from EditorBase): no style or code may rely
// on this stand-in's base type.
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
