/*
 * A window that takes its look from the application resource FrameWindowStyle. It hides instead of
 * closing when its close button is clicked, shows no minimize button, and can be dragged by its
 * title bar. The constructor sets the style, and that style supplies the template whose named
 * parts OnApplyTemplate then wires up.
 */
using System.Windows;
using System.Windows.Controls;

namespace PVA.Controls
{
    public class HideWindow : Window
    {
        public HideWindow()
        {
            Style = (Style) Application.Current.Resources["FrameWindowStyle"];
        }

        public override void OnApplyTemplate()
        {
            var button = GetTemplateChild("btnClose") as Button;
            if (button == null)
                throw new ResourceReferenceKeyNotFoundException("Resource not found in control template", "btnClose");
            button.Click += BtnCloseClick;

            button = GetTemplateChild("btnMinimize") as Button;
            if (button == null)
                throw new ResourceReferenceKeyNotFoundException("Resource not found in control template", "btnMinimize");
            button.Visibility = Visibility.Collapsed;

            var titleBarPanel = GetTemplateChild("dpTitleBar") as Panel;
            titleBarPanel.MouseLeftButtonDown += (a, b) =>
                                                 {
                                                     DragMove();
                                                 };
        }

        /// <summary>
        /// Hide keeps the instance alive, so the same window can be shown again later.
        /// </summary>
        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
