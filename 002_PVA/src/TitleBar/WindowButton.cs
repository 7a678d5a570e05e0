using System.Windows;
using System.Windows.Controls;

namespace PVA.TitleBar
{
    /// <summary>
    /// A title-bar button that shows ContentDisabled instead of Content while it is disabled. Its
    /// template is the "WindowButtonStyle" of the application resources.
    /// </summary>
    public class WindowButton : Button
    {
        public static readonly DependencyProperty ContentDisabledProperty =
            DependencyProperty.Register("ContentDisabled", typeof(object), typeof(WindowButton),
                new UIPropertyMetadata(null));

        public WindowButton()
        {
            SetResourceReference(StyleProperty, "WindowButtonStyle");
        }

        public object ContentDisabled
        {
            get { return GetValue(ContentDisabledProperty); }
            set { SetValue(ContentDisabledProperty, value); }
        }
    }
}
