/*
 * Sets the restore button's normal and disabled content from icons in the ButtonIcons.xaml
 * dictionary, which is loaded from the application package each time a button is constructed.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Markup;
using System.Windows.Baml2006;

namespace PVA.TitleBar
{
  public class WindowRestoreButton : WindowButton
  {
    public WindowRestoreButton()
    {
      Stream stream = Application
          .GetResourceStream(new Uri("pack://application:,,,/PVA;component/TitleBar/ButtonIcons.xaml"))
          .Stream;
      var useTheseIcons = (ResourceDictionary)XamlReader.Load(stream);
      stream.Dispose();

      this.Content = useTheseIcons["WindowButtonRestoreIcon"];
      this.ContentDisabled = useTheseIcons["WindowButtonRestoreIconDisabled"];
    }
  }
}
