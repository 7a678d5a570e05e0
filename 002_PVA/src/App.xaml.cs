using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using KivaCore;
using Lanlevio.Equipment;
using ManagedLocale;
using PVA.Project;
using PVA.Windows;
using SplashDemo;
using MessageBox = PVA.Windows.MessageBox;

namespace PVA
{
    /// <summary>
    /// The program's start: application resources and the main window.
    /// </summary>
    public partial class App : Application
    {
        public static new App Current
        {
            get { return (App)Application.Current; }
        }

        /// <summary>
        /// The user's settings kept in the registry.
        /// </summary>
        public RegistrySettings RegistrySettings { get; } = new RegistrySettings();

        public DefaultValueService DefaultValueService { get; private set; }

        public Controller Controller { get; private set; }

        /// <summary>
        /// The service log of the measurement unit's dongle; null until service mode is on, and
        /// again once it is closed (Alt+F4; its close button only hides it).
        /// </summary>
        public DebugWindow DebugWindow { get; private set; }

        /// <summary>
        /// The start, before the main window (StartupUri): the splash, the services, the controller
        /// with the measurement on the ports of the settings, then the catalogues' load and update
        /// check.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Splasher.Splash = new SplashDemo.SplashScreen();
            Splasher.ShowSplash();
            DefaultValueService = new DefaultValueService();
            Controller = new Controller();
            Controller.PropertyChanged += ControllerPropertyChanged;
            Controller.StartMeasurement();
            StartEquipmentLoading();
        }

        /// <summary>
        /// True when the catalogue files are beside the program; otherwise tells which are missing
        /// and ends the program.
        /// </summary>
        public static bool CheckInstallation()
        {
            string[] missing = new[] { EquipmentName.ModuleIndex, EquipmentName.ModuleDatabase, EquipmentName.InverterIndex, EquipmentName.InverterDatabase }
                .Where(x => !File.Exists(Path.Combine(GlobalConstants.EquipmentDataPath, x))).ToArray();
            if (missing.Length == 0)
                return true;
            MessageBox.Show(Locale.FormatString("PVA:Resources:IDS_InstallationBroken", string.Join(", ", missing)),
                            Locale.LoadString("PVA:Resources:IDS_Error"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
            Current.Shutdown();
            return false;
        }

        /// <summary>
        /// Gives a window the application's commands: the Close command closes it. Windows whose
        /// base does not call this bind the commands they handle themselves.
        /// </summary>
        public void BindAppCommandsToWindow(Window window)
        {
            window.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, e) => window.Close()));
        }

        private void ControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsInServiceMode") return;
            ShowDebugWindow();
        }

        /// <summary>
        /// Shows the debug window, a new one when there is none.
        /// </summary>
        public void ShowDebugWindow()
        {
            if (DebugWindow == null)
            {
                DebugWindow = new DebugWindow(Controller.Measurement.MhMeasurement);
                DebugWindow.Closed += (sender, e) => DebugWindow = null;
            }
            DebugWindow.Show();
            DebugWindow.Activate();
        }
    }
}
