/*
 * Ties the IsSensorsWindowOpened dependency property to a modeless WirelessSensorsWindow. Setting
 * it true creates and shows a window owned by the main window, and setting it false closes that
 * window. Closing the window by hand sets the property back to false. A help button shows the
 * localized sensors help in a modal message window.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using ManagedLocale;
using PVA.Controls;
using PVA.Utils;
using KivaCore;

namespace PVA.Windows
{
    /// <summary>
    /// Interaction logic for MainWindowSensorsTab.xaml
    /// </summary>
    public partial class MainWindowSensorsTab : UserControl
    {
        public static readonly DependencyProperty IsSensorsWindowOpenedProperty = DependencyProperty.Register
            ("IsSensorsWindowOpened", typeof(bool), typeof(MainWindowSensorsTab),
             new UIPropertyMetadata(false, OnPropertyChanged));

        private WirelessSensorsWindow _sensorsWindow;

        public MainWindowSensorsTab()
        {
            InitializeComponent();
        }

        public bool IsSensorsWindowOpened
        {
            get { return (bool)GetValue(IsSensorsWindowOpenedProperty); }
            set { SetValue(IsSensorsWindowOpenedProperty, value); }
        }

        private static void OnPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.Property == IsSensorsWindowOpenedProperty)
            {
                // Each true creates a new window, so an unchanged value must not open a second
                // one.
                if ((bool)args.NewValue == (bool)args.OldValue)
                    return;

                var thisTab = (MainWindowSensorsTab)obj;

                if ((bool)args.NewValue)
                {
                    var window = new WirelessSensorsWindow();
                    thisTab._sensorsWindow = window;
                    window.Owner = Application.Current.MainWindow;
                    window.Closed += thisTab.SensorsWindowClosed;
                    window.Show();
                }
                else
                {
                    if (thisTab._sensorsWindow != null)
                        thisTab._sensorsWindow.Close();
                }
            }
        }

        /// <summary>
        /// The field is nulled before the property is cleared, so the callback finds no window and
        /// does not call Close on one that is already closing.
        /// </summary>
        private void SensorsWindowClosed(object sender, EventArgs e)
        {
            _sensorsWindow = null;
            IsSensorsWindowOpened = false;
        }

        /// <summary>
        /// Loaded once per tab instance, when the field is initialized.
        /// </summary>
        readonly string _helpMessage = Locale.LoadString("PVA:Resources:IDS_SensorsHelpMessage");

        private void HelpButtonClick(object sender, RoutedEventArgs e)
        {
            // The nearest Window ancestor, or null when the result is not a Window, is passed to
            // the message window.
            var glassPanes = Utils.Utils.FindVisualParent(this, typeof(System.Windows.Window)) as System.Windows.Window;
            MessageWindow msgWindow = new MessageWindow(glassPanes);
            msgWindow.AddMessage(IconicMessage.MessageLevel.Information, _helpMessage, "");

            msgWindow.ShowDialog();
        }  
    }
}
