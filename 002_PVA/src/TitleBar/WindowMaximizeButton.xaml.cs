/*
 * Gives the title-bar maximize button its normal and disabled icons by loading a XAML resource
 * dictionary from the application package each time a button is constructed.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.IO;

namespace PVA.TitleBar
{
    public class WindowMaximizeButton : WindowButton
    {
        public WindowMaximizeButton()
        {
            Stream stream = Application.GetResourceStream(new Uri("pack://application:,,,/PVA;component/TitleBar/ButtonIcons.xaml")).Stream;
            ResourceDictionary resourceDictionary = (ResourceDictionary)XamlReader.Load(stream);
            // The stream is no longer needed once XamlReader.Load has parsed the dictionary.
            stream.Dispose();
            Content = resourceDictionary["WindowButtonMaximizeIcon"];
            ContentDisabled = resourceDictionary["WindowButtonMaximizeIconDisabled"];
        }
    }
}
