/*
 * A settings dialog that lets the user pick the serial ports for the MH dongle and the sensor
 * dongle from lists supplied by the application controller. The constructor records the starting
 * port names, loads the port lists, builds the XAML, and then hands the probed compatible ports to
 * the two item converters. When the dialog closes with a result other than false, each changed
 * port is test-opened, and a warning is shown if it cannot be opened.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PVA.Controls;
using KivaCore;
using KivaCore.Equipment.Ports;
using ManagedLocale;

namespace PVA.Windows
{
    public partial class SettingsWindow : FrameWindow
    {
        public SettingsWindow(int measurementInterval, string mhPortName, string sensorPortName)
            : base(false)
        {
            MhPortName = mhPortName;
            _initialMhPortName = mhPortName;
            SensorPortName = sensorPortName;
            _initialSensorPortName = sensorPortName;
            // This runs before InitializeComponent so the port arrays are already set when the
            // XAML bindings first read them.
            InitPortsList();

            // InitializeComponent creates the named resources and combo boxes, so the converter
            // setup and binding refresh below must follow it. The bindings have already read the
            // converters before CompatiblePorts is set, which is why the UpdateTarget calls are
            // needed.
            InitializeComponent();

            ((Converters.PortNamesToItemsConverter)Resources["portNamesToMhItemsConverter"]).CompatiblePorts = MhCompatiblePorts;
            ((Converters.PortNamesToItemsConverter)Resources["portNamesToSensorItemsConverter"]).CompatiblePorts = SensorCompatiblePorts;
            //Refresh the list of comboboxes items
            BindingOperations.GetBindingExpression(cbMhPortsList, ComboBox.SelectedItemProperty).UpdateTarget();
            BindingOperations.GetBindingExpression(cbMhPortsList, ItemsControl.ItemsSourceProperty).UpdateTarget();
            BindingOperations.GetBindingExpression(cbSensorPortsList, ComboBox.SelectedItemProperty).UpdateTarget();
            BindingOperations.GetBindingExpression(cbSensorPortsList, ItemsControl.ItemsSourceProperty).UpdateTarget();
        }

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (DialogResult == false)
                return;

            // Only a port that differs from its starting value is probed. The warning does not
            // cancel closing, so the new name is kept.
            if (MhPortName != _initialMhPortName && !IsPortFree(MhPortName))
              new MessageWindow(this).AddMessage(IconicMessage.MessageLevel.Warning, Locale.FormatString("PVA:Resources:IDS_PortBusy", MhPortName), "").ShowDialog();
            if (SensorPortName != _initialSensorPortName && !IsPortFree(SensorPortName))
              new MessageWindow(this).AddMessage(IconicMessage.MessageLevel.Warning, Locale.FormatString("PVA:Resources:IDS_PortBusy", SensorPortName), "").ShowDialog();
        }

        private static bool IsPortFree(string portName)
        {
            var testPort = PortFactory.CreatePort(portName);
            // A port counts as free when it can be opened, and it is closed at once so the check
            // leaves it available.
            if (testPort.TryOpen())
            {
                testPort.Close();
                return true;
            }
            return false;
        }

        private void InitPortsList()
        {
            var controller = App.Current.Controller;
            
            SensorsAvailablePorts = controller.GetPossibleSensorDonglePorts();
            SensorCompatiblePorts = controller.GetProbedSensorDonglePorts();
            MhAvailablePorts = controller.GetPossibleMhDonglePorts();
            MhCompatiblePorts = controller.GetProbedMhDonglePorts();
        }

        private readonly string _initialMhPortName;
        private readonly string _initialSensorPortName;

        public string MhPortName { get; set; }

        public string SensorPortName { get; set; }

        public string[] MhAvailablePorts { get; set; }

        public string[] SensorsAvailablePorts { get; set; }

        public string[] MhCompatiblePorts { get; set; }

        public string[] SensorCompatiblePorts { get; set; }

        private void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
