using System.Windows;
using System.Windows.Input;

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

        /// <summary>
        /// The user's settings kept in the registry.
        /// </summary>
        public RegistrySettings RegistrySettings { get; } = new RegistrySettings();

        /// <summary>
        /// Gives a window the application's commands: the Close command closes it. Windows whose
        /// base does not call this bind the commands they handle themselves.
        /// </summary>
        public void BindAppCommandsToWindow(Window window)
        {
            window.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, e) => window.Close()));
        }
    }
}
