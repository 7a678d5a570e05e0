/*
 * Window base styled by the shared CloseWindowStyle resource, whose template must hold a button
 * named btnClose that sets DialogResult to false when clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace PVA.Controls
{
    public class CloseWindow : System.Windows.Window
    {
        public CloseWindow()
        {
          Style = (System.Windows.Style) Application.Current.Resources[ "CloseWindowStyle" ];
            
            App.Current.BindAppCommandsToWindow( this );
        }

        public string CloseButtonText { get; set; }

        public override void OnApplyTemplate()
        {
            // Throws if the applied template lacks btnClose; CloseButtonText is read only here, so
            // it must be set before the template is applied to take effect.
            Button button = GetCloseButton();
            button.Click += BtnCloseClick;
            if ( CloseButtonText != null )
            {
                button.Content = CloseButtonText;
            }
        }

        void BtnCloseClick( object sender, RoutedEventArgs e )
        {
          DialogResult = false;
        }

        Button GetCloseButton()
        {
            Button button = GetTemplateChild( "btnClose" ) as Button;
            if ( button == null )
            {
                throw new ResourceReferenceKeyNotFoundException( "Resource not found in control template", "btnClose" );
            }
            return button;
        }
    }

}
