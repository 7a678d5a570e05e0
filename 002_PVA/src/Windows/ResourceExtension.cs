using System;
using System.Windows.Markup;
using ManagedLocale;

namespace PVA.Windows
{
    /// <summary>
    /// {pva:Resource key} gives the localized text of a key. A full key such as
    /// "PVA:Resources:IDS_ShowOnlyCompatiblePorts" goes to Locale as it is; a short one such as
    /// "HistoryTab.IDS_ClearAll" names an entry of the program's own table, PVA:Resources.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class ResourceExtension : MarkupExtension
    {
        public ResourceExtension()
        {
        }

        public ResourceExtension(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Locale.LoadString(Key.Contains(":") ? Key : "PVA:Resources:" + Key);
        }
    }
}
