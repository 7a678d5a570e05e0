/*
 * A monitor window that starts or stops the application controller's Monitor and loads a saved CSV
 * log into it. Starting opens a modal dialog prefilled with the monitor's current file path and
 * sample rate. Only a confirmed dialog applies the new rate and starts recording to the chosen
 * path, while cancelling leaves the monitor untouched. A load failure is reported in a message
 * box, and the monitor is left to whatever state Load reached.
 */
using System;
using ManagedLocale;
using PVA.Controls;
using Syncfusion.Windows.Chart;
using System.Windows;
using Microsoft.Win32;
using KivaCore.Monitor;

namespace PVA.Windows
{
    public partial class MonitorWindow : FrameWindow
    {
        /// <summary>
        /// Default constructor 
        /// </summary>
        public MonitorWindow()
            : base(false)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Occures when start/stop button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnStartStopMonitorClick(object sender, System.Windows.RoutedEventArgs e)
        {
            KivaCore.Monitor.Monitor monitor = App.Current.Controller.Monitor;
            // One button toggles by the monitor's current state: while it is running a click stops
            // it, otherwise a click opens the start dialog.
            if (monitor.IsStarted)
                StopMonitor(monitor);
            else
                StartMonitor(monitor);
        }

        private void StartMonitor(Monitor monitor)
        {
            StartMonitorWindow window = new StartMonitorWindow();
            window.FilePath = monitor.FilePath;
            window.SampleRate = monitor.SampleRate;
            window.Owner = this;
            if (window.ShowDialog() == true)
            {
                // The monitor is stopped before its sample rate is changed, then started with the
                // new path.
                monitor.Stop();
                monitor.SampleRate = window.SampleRate;
                monitor.Start(window.FilePath);
            }
        }

        private void StopMonitor(Monitor monitor)
        {
            monitor.Stop();
        }

        private void BtnLoadFileClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Monitor monitor = App.Current.Controller.Monitor;
            Microsoft.Win32.OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = Locale.LoadString("PVA:Resources:IDS_ChooseLogFilePath");
            // The localized description formatted with "*.csv" plus "|*.csv" forms a single
            // description and pattern pair for the dialog filter.
            openFileDialog.Filter = Locale.FormatString("PVA:Resources:IDS_CsvFilesFilter", new object[] { "*.csv" }) + "|*.csv";
            openFileDialog.CheckPathExists = true;
            // Together with CheckPathExists, the dialog accepts only a file that already exists.
            openFileDialog.CheckFileExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.InitialDirectory = App.Current.RegistrySettings.MonitorDir;
            if (openFileDialog.ShowDialog(this) == true)
            {
                try
                {
                    monitor.Load(openFileDialog.FileName);
                }
                catch (Exception exc)
                {
                    // exc.ToString() puts the exception type, message and stack trace into the
                    // text shown to the user.
                    MessageBox.Show(Locale.FormatString("PVA:Resources:IDS_ErrorReadingFileMessage", openFileDialog.FileName, exc.ToString()),
                        Locale.LoadString("PVA:Resources:IDS_Error"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
                }
            }
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // Overload resolution picks the parameterless Window.Close here, not this two-argument
            // handler, so there is no recursion.
            this.Close();
        }
    }
}
