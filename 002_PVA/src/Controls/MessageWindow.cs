using System.Windows;
using System.Windows.Controls;

namespace PVA.Controls
{
    /// <summary>
    /// A dialog listing messages, each with a level icon, a text and a tip (IconicMessage), above
    /// the close button of CloseWindow. Show it with ShowDialog.
    /// </summary>
    public class MessageWindow : CloseWindow
    {
        private readonly StackPanel _messages = new StackPanel { Margin = new Thickness(10) };

        /// <summary>
        /// The owner may be null.
        /// </summary>
        public MessageWindow(Window owner)
        {
            Owner = owner;
            MaxWidth = 500;
            WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            Content = _messages;
        }

        /// <summary>
        /// True once the window has closed; a closed window can't be shown again.
        /// </summary>
        public bool IsClosed { get; private set; }

        public void Clear()
        {
            _messages.Children.Clear();
        }

        /// <summary>
        /// Adds a line of plain text.
        /// </summary>
        public MessageWindow AddMessage(string text)
        {
            _messages.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) });
            return this;
        }

        public MessageWindow AddMessage(IconicMessage.MessageLevel level, string message, string tip)
        {
            _messages.Children.Add(new IconicMessage { Level = level, Message = message, Tip = tip, Margin = new Thickness(0, 0, 0, 8) });
            return this;
        }

        protected override void OnClosed(System.EventArgs e)
        {
            IsClosed = true;
            base.OnClosed(e);
        }
    }
}
