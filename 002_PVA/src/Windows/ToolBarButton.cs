/*
 * Builds the button's content from its Image property, so callers set only an image source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PVA.Windows
{
    /// <summary>
    /// A tool strip button showing only its Image, 16 x 16.
    /// </summary>
    public class ToolBarButton : Button
    {
        /// <summary>
        /// Each change of Image replaces Content with a new Image and discards any Content set
        /// directly; a null source still yields an empty Image.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(ToolBarButton),
                                        new PropertyMetadata(null, (d, e) => ((ToolBarButton)d).Content =
                                            new Image { Source = (ImageSource)e.NewValue, Width = 16, Height = 16 }));

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
