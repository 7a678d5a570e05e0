using System.Windows;

namespace PVA
{
    /// <summary>
    /// The program's start: application resources and the main window.
    /// </summary>
    public partial class App : Application
    {
        public static new App Current
        {
            get { return (App)Application.Current; }
        }
    }
}
