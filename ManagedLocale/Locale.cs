using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace ManagedLocale
{
    /// <summary>
    /// Localized text by key. A key names the assembly, its resource table and the entry,
    /// separated by colons: "PVA:Resources:IDS_Continue" is entry IDS_Continue of table
    /// "Resources" in assembly "PVA". A key that names no text is returned as it is.
    /// The table is read from the assembly's neutral resources directly, so that no attribute of
    /// that assembly (e.g. a WPF ThemeInfo) has to be loaded.
    /// </summary>
    public static class Locale
    {
        private static readonly Dictionary<string, ResourceSet> _tables = new Dictionary<string, ResourceSet>();

        public static string LoadString(string key)
        {
            string[] parts = key == null ? new string[0] : key.Split(':');
            if (parts.Length != 3)
                return key;

            string text = null;
            ResourceSet table = GetTable(parts[0], parts[1]);
            if (table != null)
                text = table.GetString(parts[2]);
            return text ?? key;
        }

        /// <summary>
        /// The texts of both keys joined, e.g. "Save" and ":" give "Save:".
        /// </summary>
        public static string LoadString(string key1, string key2)
        {
            return LoadString(key1) + LoadString(key2);
        }

        public static string FormatString(string key, params object[] args)
        {
            return string.Format(LoadString(key), args);
        }

        private static ResourceSet GetTable(string assemblyName, string tableName)
        {
            string name = assemblyName + "." + tableName;
            lock (_tables)
            {
                ResourceSet table;
                if (!_tables.TryGetValue(name, out table))
                {
                    Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
                    if (assembly == null)
                    {
                        try
                        {
                            assembly = Assembly.Load(assemblyName);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    Stream stream = assembly == null ? null : assembly.GetManifestResourceStream(name + ".resources");
                    table = stream == null ? null : new ResourceSet(stream);
                    _tables[name] = table;
                }
                return table;
            }
        }
    }
}
