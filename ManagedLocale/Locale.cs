using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace ManagedLocale
{
    /// <summary>
    /// Localized text by key. A key names the assembly, its resource table and the entry,
    /// separated by colons: "PVA:Resources:IDS_Continue" is entry IDS_Continue of table
    /// "Resources" in assembly "PVA". A key that names no text is returned as it is.
    /// </summary>
    public static class Locale
    {
        private static readonly Dictionary<string, ResourceManager> _tables = new Dictionary<string, ResourceManager>();

        public static string LoadString(string key)
        {
            string[] parts = key == null ? new string[0] : key.Split(':');
            if (parts.Length != 3)
                return key;

            string text = null;
            ResourceManager table = GetTable(parts[0], parts[1]);
            if (table != null)
            {
                try
                {
                    text = table.GetString(parts[2], CultureInfo.CurrentUICulture);
                }
                catch (MissingManifestResourceException)
                {
                }
            }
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

        private static ResourceManager GetTable(string assemblyName, string tableName)
        {
            string name = assemblyName + "." + tableName;
            lock (_tables)
            {
                ResourceManager table;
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
                    table = assembly == null ? null : new ResourceManager(name, assembly);
                    _tables[name] = table;
                }
                return table;
            }
        }
    }
}
