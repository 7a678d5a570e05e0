/*
 * Turns an image name written in XAML into a BitmapImage loaded from the PVA assembly's embedded
 * resources through a pack URI.
 */
using System;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PVA.Windows
{
    /// <summary>
    /// {pva:PvaImageSource ImageName=X} gives the program's image images/X.png.
    /// </summary>
    [MarkupExtensionReturnType(typeof(ImageSource))]
    public class PvaImageSourceExtension : MarkupExtension
    {
        public string ImageName { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Each use in markup gets its own new BitmapImage.
            return new BitmapImage(new Uri("pack://application:,,,/PVA;component/images/" + ImageName + ".png"));
        }
    }
}
