/*
 * Collects the two settings of a monitor run through bound dependency properties: BrowseClick
 * fills FilePath from a save dialog, and OkClick closes the dialog with a true result only when
 * both values pass its check. The caller reads FilePath and SampleRate after ShowDialog returns
 * true.
 */
using System;
using System.Windows;
using ManagedLocale;
using Microsoft.Win32;
using PVA.Controls;

namespace PVA.Windows
{
    /// <summary>
    /// Asks for the log file and the sample rate (seconds between samples) of a monitor run; OK
    /// needs a file and a rate of at least one second.
    /// </summary>
    public partial class StartMonitorWindow : ToolWindow
    {
        public static readonly DependencyProperty FilePathProperty =
            DependencyProperty.Register("FilePath", typeof(string), typeof(StartMonitorWindow));

        /// <summary>
        /// No default is registered, so SampleRate starts at 0 and OK does nothing until a caller
        /// or binding sets a positive rate.
        /// </summary>
        public static readonly DependencyProperty SampleRateProperty =
            DependencyProperty.Register("SampleRate", typeof(int), typeof(StartMonitorWindow));

        public StartMonitorWindow()
        {
            InitializeComponent();
        }

        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        public int SampleRate
        {
            get { return (int)GetValue(SampleRateProperty); }
            set { SetValue(SampleRateProperty, value); }
        }

        /// <summary>
        /// The current path seeds the dialog; cancelling leaves FilePath unchanged.
        /// </summary>
        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog
                             {
                                 Title = Locale.LoadString("PVA:Resources:IDS_ChooseLogFilePath"),
                                 Filter = Locale.FormatString("PVA:Resources:IDS_CsvFilesFilter", new object[] { "*.csv" }) + "|*.csv",
                                 DefaultExt = ".csv",
                                 FileName = FilePath
                             };
            if (dialog.ShowDialog(this) == true)
                FilePath = dialog.FileName;
        }

        /// <summary>
        /// When the check fails, no DialogResult is set, so the window stays open and shows no
        /// message.
        /// </summary>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(FilePath) && SampleRate > 0)
                DialogResult = true;
        }
    }
}
