using System.Windows;

namespace SplashDemo
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        /// <summary>
        /// Shows only the markup defined for the splash window.
        /// </summary>
        public SplashScreen()
        {
            InitializeComponent();
        }
    }
}
