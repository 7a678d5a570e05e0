/*
 * Window styled from the application resource PermanentWindowStyle, whose template close button
 * hides it rather than closing it.
 */
using System.Windows;
using System.Windows.Controls;

namespace PVA.Controls
{
    public class PermanentWindow : Window
    {

        public PermanentWindow()
        {
            Style = (Style)Application.Current.Resources["PermanentWindowStyle"];
            App.Current.BindAppCommandsToWindow(this);
        }

        #region Overrides

        public override void OnApplyTemplate()
        {
            var closeButton = GetTemplateChild("btnClose") as Button;
            // The template must contain a Button named btnClose; if it does not, applying the
            // template throws.
            if (closeButton == null)
                throw new ResourceReferenceKeyNotFoundException(@"Resource not found in control template", @"btnClose");

            closeButton.Click += BtnCloseClick;
        }

        #endregion

        #region Event Handler

        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        #endregion
    }
}
