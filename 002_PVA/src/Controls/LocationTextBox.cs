/*
 * A WPF control that shows a nullable coordinate as a rounded, unsigned number with a direction
 * suffix, and lets the user change it through a modal EnterLocationWindow. Setting Value rebuilds
 * Text in ValueChanged. Each change to Text then passes through the overridable coercion hook and
 * raises the bubbling TextChanged routed event. Once the template is applied, clicking the edit
 * button or pressing a mouse button on the inner text box opens the dialog. An accepted location
 * is written back to Value, which starts that chain again, and subclasses can coerce the text or
 * make the dialog repeat.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Input;
using PVA.Utils;
using PVA.Project.Views;
using ManagedLocale;

namespace PVA.Controls
{
    /// <summary>
    /// Template parts are looked up by these names, and a template that lacks either part leaves
    /// that trigger unwired.
    /// </summary>
    [TemplatePart(Name = "PART_LocationTextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_LocationEditButton", Type = typeof(Button))]
    public class LocationTextBox : Control
    {

        #region Dependency properties

        // Using a DependencyProperty as the backing store for Value.  
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(LocationTextBox),
            new UIPropertyMetadata(null, new PropertyChangedCallback(ValueChanged)));

        // Using a DependencyProperty as the backing store for IsLatitude.  
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsLatitudeProperty =
            DependencyProperty.Register("IsLatitude", typeof(bool), typeof(LocationTextBox),
            new UIPropertyMetadata(true));


        // Using a DependencyProperty as the backing store for Text.  
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(LocationTextBox),
            new UIPropertyMetadata(null, OnTextChanged, OnCoerceText));

        #endregion

        #region Routed Events

        // Routed event raised when the Text changes.
        public static readonly RoutedEvent TextChangedEvent =
            EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LocationTextBox));

        // Using a DependencyProperty as the backing store for IsValid.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register("IsValid", typeof(bool), typeof(LocationTextBox), new PropertyMetadata(false));

        #endregion


        #region Constructors


        /// <summary>
        /// Points the default style key at this type, so the theme style for LocationTextBox
        /// supplies the template with both parts.
        /// </summary>
        static LocationTextBox()
        {
            //override the style key property
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LocationTextBox),
                new FrameworkPropertyMetadata(typeof(LocationTextBox)));
        }

        public bool IsLatitude
        {
            get { return (bool)GetValue(IsLatitudeProperty); }
            set { SetValue(IsLatitudeProperty, value); }
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }


        /// <summary>
        /// Runs on every change to Value. For example, with IsLatitude true and Value -33.8688, it
        /// picks the south string and a multiplier of -1, so Text becomes "33.8688°" followed by
        /// that string. Changing IsLatitude alone does not rebuild Text.
        /// </summary>
        private static void ValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            LocationTextBox sender = obj as LocationTextBox;

            if (sender.Value == null)
            {
                // A null Value clears the display instead of leaving the previous coordinate
                // shown.
                sender.Text = "";
                return;
            }

            string direction = "";
            // Stays 1 for zero and positive values and becomes -1 for negative ones, so the shown
            // number is never negative and the direction suffix carries the sign.
            int baseMulitplier = 1;
            if (sender.IsLatitude)
            {
                if (sender.Value >= 0 && sender.Value != null)
                    direction = Locale.LoadString("PVA:Resources:IDS_NorthShort");
                else
                {
                    direction = Locale.LoadString("PVA:Resources:IDS_SouthShort");
                    baseMulitplier = -1;
                }
            }
            else
            {
                if (sender.Value >= 0 && sender.Value != null)
                    direction = Locale.LoadString("PVA:Resources:IDS_EastShort");
                else
                {
                    direction = Locale.LoadString("PVA:Resources:IDS_WestShort");
                    baseMulitplier = -1;
                }
            }
            // Rounds to six decimal places. The concatenation below formats the double with the
            // current culture, so the decimal separator follows the thread's culture.
            double text = Math.Round(sender.Value.Value, 6);
            sender.Text = (text * baseMulitplier) + "°" + direction;
        }

        /// <summary>
        /// Gets or sets the value assigned to the IsValid.  This is a dependency property.
        /// </summary>
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public event RoutedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        /// <summary>
        /// Coercion callback for Text, which forwards to the instance virtual so subclasses can
        /// rewrite the text before it is stored.
        /// </summary>
        private static object OnCoerceText(DependencyObject o, object value)
        {
            LocationTextBox a_textBox = o as LocationTextBox;
            if (a_textBox != null)
                return a_textBox.OnCoerceText((string)value);
            else
                return value;
        }

        private static void OnTextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LocationTextBox a_textBox = o as LocationTextBox;
            if (a_textBox != null)
                a_textBox.OnTextChanged((string)e.OldValue, (string)e.NewValue);
        }

        protected virtual string OnCoerceText(string value)
        {
            return value;
        }

        /// <summary>
        /// Raised after every stored change to Text, including the changes made by ValueChanged.
        /// </summary>
        protected virtual void OnTextChanged(string oldValue, string newValue)
        {
            RaiseEvent(new RoutedEventArgs(TextChangedEvent, this));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }


        #endregion

        #region Tempate

        /// <summary>
        /// Wires both template parts to the same edit handler. A part that is missing or of another
        /// type is skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Button editButton = GetTemplateChild("PART_LocationEditButton") as Button;
            if (editButton != null)
            {
                editButton.Click += new RoutedEventHandler(EditLocationButtonClick);
            }


            TextBox m_textBox = GetTemplateChild("PART_LocationTextBox") as TextBox;
            if (m_textBox != null)
            {
                // A mouse press on the text box opens the same dialog as the button, so the box
                // acts as a trigger rather than a place to type. The RoutedEventArgs handler fits
                // MouseButtonEventHandler through delegate contravariance.
                m_textBox.PreviewMouseDown += new MouseButtonEventHandler(EditLocationButtonClick);
            }

        }

        /// <summary>
        /// Hook checked after each accepted dialog, where returning true reopens the dialog. The
        /// base version returns false, so the dialog is shown once.
        /// </summary>
        protected virtual bool RerequestEntryFromUser(double? location)
        {
            return false;
        }

        private void EditLocationButtonClick(object sender, RoutedEventArgs e)
        {
            // The text box is only used to find the hosting window that will own the dialog.
            TextBox m_textBox = GetTemplateChild("PART_LocationTextBox") as TextBox;
            //gets the parent window of the control
            Window m_parentWindow = Window.GetWindow(m_textBox);

            bool? m_dialogResult = false;
            // The view model is created once and shared by every repeat, so the user's entry
            // carries over when the dialog is reopened.
            EnterLatitudeViewModel m_viewModel = new EnterLatitudeViewModel(this.IsLatitude, this.Value);

            do
            {
                // A new window is built on each pass, because a WPF Window that has been closed
                // cannot be shown again.
                EnterLocationWindow m_view = new EnterLocationWindow();
                m_view.DataContext = m_viewModel;
                m_view.Owner = m_parentWindow;
                m_dialogResult = m_view.ShowDialog();
            }
            // Repeats only while the user accepted and the hook asks for another entry. A false or
            // null result, such as a cancel or close, ends the loop.
            while (m_dialogResult.HasValue && m_dialogResult.Value == true
                && this.RerequestEntryFromUser(m_viewModel.GetLocation()));


            // Value is written only on a final true result, and that assignment runs ValueChanged
            // to refresh Text.
            if (m_dialogResult.HasValue && m_dialogResult.Value)
            {
                this.Value = m_viewModel.GetLocation();
            }
        }
        #endregion
    }
}
