using System;
using System.Windows;
using System.Windows.Controls;
using KivaCore.Equipment.Mh;
using ManagedLocale;
using PVA.Project;
using PVA.Properties;
using PVA.Utils;

namespace PVA.Windows
{
    /// <summary>
    /// The main window's menu: new, open, edit, save and close project; the ports of the dongles, the
    /// sensors' default calibration, the Megger download, the sensor monitor, the debug window
    /// (in service mode) and the about box.
    /// </summary>
    public partial class MainWindowMenu : UserControl
    {
        public MainWindowMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens a project file through the controller, which puts it first in the recent
        /// projects; a file that can't be read is reported and the open project stays.
        /// </summary>
        public static void LoadProject(string path)
        {
            try
            {
                App.Current.Controller.OpenProject(path);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Locale.FormatString("PVA:Resources:IDS_ErrorReadingFileMessage", path, ex.Message),
                                Locale.LoadString("PVA:Resources:IDS_Error"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
            }
        }

        private Window Owner
        {
            get { return Window.GetWindow(this); }
        }

        private void ProjectSubmenuOpened(object sender, RoutedEventArgs e)
        {
            ui_editProjectItem.IsEnabled = ui_saveProjectItem.IsEnabled = ui_closeProjectItem.IsEnabled = App.Current.Controller.PvaPcProjectZip != null;
        }

        private void NewProjectClick(object sender, RoutedEventArgs e)
        {
            ProjectSuperWizardManager.ShowNewProjectDialog(Owner, App.Current.DefaultValueService);
        }

        private void OpenProjectClick(object sender, RoutedEventArgs e)
        {
            string extension = "*" + PvaPcProjectZip.FileExtension;
            string fileName;
            if (FilePaths.GetOpenFilename(Locale.LoadString("PVA:Resources:IDS_OpenProject"),
                                          Locale.FormatString("PVA:Resources:IDS_ProjectFilesFilter", extension) + "|" + extension,
                                          out fileName, string.Empty, null))
            {
                LoadProject(fileName);
            }
        }

        private void EditProjectClick(object sender, RoutedEventArgs e)
        {
            ProjectSuperWizardManager.ShowEditProjectDialog(Owner);
        }

        private void SaveProjectClick(object sender, RoutedEventArgs e)
        {
            try
            {
                App.Current.Controller.SaveProject();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Locale.LoadString("PVA:Resources:IDS_Error"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
            }
        }

        private void CloseProjectClick(object sender, RoutedEventArgs e)
        {
            App.Current.Controller.CloseProject();
        }

        private void UtilitySubmenuOpened(object sender, RoutedEventArgs e)
        {
            ui_debugWindowItem.Visibility = App.Current.Controller.IsInServiceMode ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The chosen ports become the settings' and the measurement restarts on them.
        /// </summary>
        private void SettingsClick(object sender, RoutedEventArgs e)
        {
            var window = new SettingsWindow(MhMeasurement.StatusPollIntervalMs, Settings.Default.MhPortName, Settings.Default.SensorPortName) { Owner = Owner };
            if (window.ShowDialog() != true)
                return;
            Settings.Default.MhPortName = window.MhPortName;
            Settings.Default.SensorPortName = window.SensorPortName;
            Settings.Default.Save();
            App.Current.Controller.StartMeasurement();
        }

        /// <summary>
        /// The sensors' calibration every sweep starts with (the environment-input panel changes
        /// the active measurement's).
        /// </summary>
        private void SensorCalibrationClick(object sender, RoutedEventArgs e)
        {
            var window = new MeasurementCalWindow(Settings.Default.IrradianceSensorCalibrationFactor, Settings.Default.TemperatureSensorOffset) { Owner = Owner };
            if (window.ShowDialog() != true)
                return;
            Settings.Default.IrradianceSensorCalibrationFactor = window.IrradianceCalibrationFactor;
            Settings.Default.TemperatureSensorOffset = window.CellTOffset;
            Settings.Default.Save();
        }

        private void MeggerDownloadClick(object sender, RoutedEventArgs e)
        {
            var window = new MeggerDownloadWindow { Owner = Owner };
            if (window.ShowDialog() == true)
                new MeggerDataWindow(window.GetMeggerData()) { Owner = Owner }.ShowDialog();
        }

        private void MonitorClick(object sender, RoutedEventArgs e)
        {
            new MonitorWindow { Owner = Owner }.ShowDialog();
        }

        /// <summary>
        /// Shows the service log again after it was hidden or closed (App opens it when service
        /// mode turns on through the about box).
        /// </summary>
        private void DebugWindowClick(object sender, RoutedEventArgs e)
        {
            App.Current.ShowDebugWindow();
        }

        private void AboutClick(object sender, RoutedEventArgs e)
        {
            new AboutWindow { Owner = Owner }.ShowDialog();
        }
    }
}
