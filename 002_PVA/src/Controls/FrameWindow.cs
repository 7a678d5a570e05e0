using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PVA.Controls
{
    /// <summary>
    /// The program's framed window. Its look comes from "FrameWindowStyle" in the application
    /// resources, whose template draws the title bar (dpTitleBar, dragged to move the window) with
    /// the buttons btnMinimize, btnMaximize, btnRestore and btnClose.
    /// </summary>
    public class FrameWindow : Window
    {
        private readonly bool _showSizeButtons;
        private Button _minimizeButton;
        private Button _maximizeButton;
        private Button _restoreButton;

        /// <summary>
        /// The Close command closes the window unless the window binds the command itself.
        /// </summary>
        static FrameWindow()
        {
            CommandManager.RegisterClassCommandBinding(typeof(FrameWindow),
                new CommandBinding(ApplicationCommands.Close, (sender, e) => ((Window)sender).Close()));
        }

        public FrameWindow()
            : this(true)
        {
        }

        /// <summary>
        /// A dialog passes false: its title bar then holds only the close button.
        /// </summary>
        public FrameWindow(bool showSizeButtons)
        {
            _showSizeButtons = showSizeButtons;
            Style = (Style)Application.Current.Resources["FrameWindowStyle"];
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var closeButton = GetTemplateChild("btnClose") as Button;
            if (closeButton != null)
                closeButton.Click += (sender, e) => Close();

            _minimizeButton = GetTemplateChild("btnMinimize") as Button;
            if (_minimizeButton != null)
                _minimizeButton.Click += (sender, e) => WindowState = WindowState.Minimized;

            _maximizeButton = GetTemplateChild("btnMaximize") as Button;
            if (_maximizeButton != null)
                _maximizeButton.Click += (sender, e) => WindowState = WindowState.Maximized;

            _restoreButton = GetTemplateChild("btnRestore") as Button;
            if (_restoreButton != null)
                _restoreButton.Click += (sender, e) => WindowState = WindowState.Normal;

            var titleBarPanel = GetTemplateChild("dpTitleBar") as Panel;
            if (titleBarPanel != null)
                titleBarPanel.MouseLeftButtonDown += (sender, e) =>
                                                     {
                                                         if (e.ButtonState == MouseButtonState.Pressed)
                                                             DragMove();
                                                     };
            UpdateSizeButtons();
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            UpdateSizeButtons();
        }

        /// <summary>
        /// Maximize shows while the window is not maximized, restore while it is.
        /// </summary>
        private void UpdateSizeButtons()
        {
            SetVisible(_minimizeButton, _showSizeButtons);
            SetVisible(_maximizeButton, _showSizeButtons && WindowState != WindowState.Maximized);
            SetVisible(_restoreButton, _showSizeButtons && WindowState == WindowState.Maximized);
        }

        private static void SetVisible(UIElement element, bool visible)
        {
            if (element != null)
                element.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
