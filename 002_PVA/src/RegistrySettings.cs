using System;
using System.IO;
using Microsoft.Win32;

namespace PVA
{
    /// <summary>
    /// The user's settings kept in the registry under HKEY_CURRENT_USER\Software\PVA; a value not
    /// stored there yet gives its default.
    /// </summary>
    public class RegistrySettings
    {
        private const string KeyName = @"Software\PVA";

        /// <summary>
        /// The folder of the custom module and inverter files; by default "Custom Equipment" in the
        /// program's folder of the user's documents.
        /// </summary>
        public string CustomEquipmentDir
        {
            get { return Read("CustomEquipmentDir", Path.Combine(DocumentsDir, "Custom Equipment")); }
        }

        /// <summary>
        /// The folder the monitor's log files are opened from first.
        /// </summary>
        public string MonitorDir
        {
            get { return Read("MonitorDir", Path.Combine(DocumentsDir, "Monitor")); }
        }

        /// <summary>
        /// The serial port of the Megger tester used last; empty before the first download.
        /// </summary>
        public string MeggerPort
        {
            get { return Read("MeggerPort", string.Empty); }
            set { Write("MeggerPort", value ?? string.Empty); }
        }

        private static string DocumentsDir
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "PVA"); }
        }

        private static string Read(string name, string defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                return (key == null ? null : key.GetValue(name) as string) ?? defaultValue;
            }
        }

        private static void Write(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                key.SetValue(name, value);
            }
        }
    }
}
