using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace PVA.Controls
{
	/// <summary>
	/// SelectableTextBox
	/// </summary>
	public class SelectableTextBox : TextBox
	{
		/// <summary>
		/// SelectableProperty
		/// </summary>
		public static readonly DependencyProperty SelectableProperty = DependencyProperty.Register("Selectable", typeof(bool), typeof(SelectableTextBox), new PropertyMetadata(true));

		/// <summary>
		/// Selectable
		/// </summary>
		public bool Selectable
		{
			get
			{
				return ((bool)GetValue(SelectableProperty));
			}
			set
			{
				SetValue(SelectableProperty, value);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectableTextBox"/> class.
		/// </summary>
		public SelectableTextBox()
		{
			MouseDoubleClick += SelectAddress;
			GotKeyboardFocus += SelectAddress;
			// Selectable defaults to true, so all three handlers are active unless it is turned
			// off.
			PreviewMouseLeftButtonDown += SelectivelyIgnoreMouseButton;
		}

		/// <summary>
		/// Selects the address.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void SelectAddress(object sender, RoutedEventArgs e)
		{
			if (!Selectable)
			{
				return;
			}

			var textBox = sender as System.Windows.Controls.TextBox;
			if (textBox != null)
			{
				// Runs on both focus and double-click, so the whole text is selected however the
				// box is entered.
				textBox.SelectAll();
			}
		}

		/// <summary>
		/// Selectively the ignore mouse button.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
		{
			if (!Selectable)
			{
				return;
			}

			var textbox = sender as System.Windows.Controls.TextBox;
			if (textbox != null && !textbox.IsKeyboardFocusWithin)
			{
				// Swallows the first click so the caret placement does not undo the select-all
				// done by the focus handler.
				e.Handled = true;
				textbox.Focus();
			}
		}
	}
}
