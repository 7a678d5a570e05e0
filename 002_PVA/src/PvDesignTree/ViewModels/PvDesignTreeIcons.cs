/*
 * Serves the ControlTemplates of the tree icons by key from one ResourceDictionary. The dictionary
 * is loaded from the application's XAML on the first call of any getter and kept in a static field
 * after that.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PVA.PvDesignTree.ViewModels
{
    /// <summary>
    /// The icons of the design-tree nodes (PvDesignTree/PvDesignTreeIcons.xaml), read when the
    /// tree first shows one.
    /// </summary>
    public static class PvDesignTreeIcons
    {
        private static ResourceDictionary _icons;

        public static ControlTemplate SystemTemplate { get { return GetTemplate("SystemTemplate"); } }

        public static ControlTemplate InverterTemplate { get { return GetTemplate("InverterTemplate"); } }

        public static ControlTemplate MppTrackerTemplate { get { return GetTemplate("MppTrackerTemplate"); } }

        public static ControlTemplate DcInputTemplate { get { return GetTemplate("DcInputTemplate"); } }

        public static ControlTemplate CombinerTemplate { get { return GetTemplate("CombinerTemplate"); } }

        public static ControlTemplate StringTemplate { get { return GetTemplate("StringTemplate"); } }

        public static ControlTemplate ModuleTemplate { get { return GetTemplate("ModuleTemplate"); } }

        /// <summary>
        /// Each property looks its key up anew on every read. A key the dictionary lacks comes back
        /// as null from the indexer, so the getter returns null rather than throwing.
        /// </summary>
        private static ControlTemplate GetTemplate(string key)
        {
            if (_icons == null)
            {
                _icons = new ResourceDictionary { Source = new Uri("pack://application:,,,/PVA;component/PvDesignTree/PvDesignTreeIcons.xaml") };
            }
            return (ControlTemplate)_icons[key];
        }
    }
}
