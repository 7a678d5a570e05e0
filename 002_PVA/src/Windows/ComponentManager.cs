using System.Windows;
using System.Windows.Automation;

namespace PVA.Windows
{
    /// <summary>
    /// IdentifyComponent names a part of a window (e.g. "Project history list") for UI
    /// automation: it sets the part's AutomationProperties.Name.
    /// </summary>
    public static class ComponentManager
    {
        public static readonly DependencyProperty IdentifyComponentProperty =
            DependencyProperty.RegisterAttached("IdentifyComponent", typeof(string), typeof(ComponentManager),
                                                new PropertyMetadata(null, (d, e) => d.SetValue(AutomationProperties.NameProperty, e.NewValue)));

        public static string GetIdentifyComponent(DependencyObject obj)
        {
            return (string)obj.GetValue(IdentifyComponentProperty);
        }

        public static void SetIdentifyComponent(DependencyObject obj, string value)
        {
            obj.SetValue(IdentifyComponentProperty, value);
        }
    }
}
