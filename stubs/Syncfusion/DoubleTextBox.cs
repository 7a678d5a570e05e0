// Stand-in for Syncfusion.Windows.Shared.DoubleTextBox (Syncfusion.Shared.WPF, a paid library):
// a text box for a number, with the members the program uses: Value, MinValue, MaxValue and UseNullOption.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Syncfusion.Windows.Shared
{
    /// <summary>
    /// Text box holding a double, or null while it is empty if UseNullOption is set (0 otherwise, as
    /// in the real editor). Typed text that parses in the current culture sets Value, kept within
    /// MinValue..MaxValue; leaving the box shows Value again.
    /// </summary>
    public class DoubleTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(DoubleTextBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(DoubleTextBox),
                new PropertyMetadata(double.MinValue, OnLimitChanged));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(DoubleTextBox),
                new PropertyMetadata(double.MaxValue, OnLimitChanged));

        public static readonly DependencyProperty UseNullOptionProperty =
            DependencyProperty.Register("UseNullOption", typeof(bool), typeof(DoubleTextBox),
                new PropertyMetadata(false, OnLimitChanged));

        private bool _typing;

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public bool UseNullOption
        {
            get { return (bool)GetValue(UseNullOptionProperty); }
            set { SetValue(UseNullOptionProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var box = (DoubleTextBox)d;
            var v = (double?)value;
            if (v == null && !box.UseNullOption) v = 0;
            if (v < box.MinValue) return box.MinValue;
            if (v > box.MaxValue) return box.MaxValue;
            return v;
        }

        /// <summary>
        /// New limits (or null option) pull the value into range and hand the result back to its binding.
        /// </summary>
        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (DoubleTextBox)d;
            box.CoerceValue(ValueProperty);
            BindingExpression binding = box.GetBindingExpression(ValueProperty);
            if (binding != null)
                binding.UpdateSource();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (DoubleTextBox)d;
            if (!box._typing)
                box.Text = Convert.ToString(box.Value, CultureInfo.CurrentCulture);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double v = 0;
            bool empty = string.IsNullOrWhiteSpace(Text);
            if (empty || double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v))
            {
                _typing = true;
                Value = empty ? (double?)null : v;
                _typing = false;
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            Text = Convert.ToString(Value, CultureInfo.CurrentCulture);
        }
    }
}
