/*
 * Code-behind for the verify tab. Its constructor prepares two 25-point Verdana labels from
 * localized strings, one bold and one regular. It also registers a default upper value for the
 * tab's Pmax range before the XAML is loaded.
 */
namespace PVA.Windows
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using PVA.Converters;
    using PVA.Properties;
    using Lanlevio.SchemaUtils;

    /// <summary>
    /// Interaction logic for MainWindowVerifyTab.xaml
    /// </summary>
    public partial class MainWindowVerifyTab : UserControl
    {
        public MainWindowVerifyTab()
        {
            // The culture is fixed to en-us whatever the user's locale, and only the label text is
            // localized.
            StcText = new FormattedText(ManagedLocale.Locale.LoadString("PVA:Resources:IDS_StcLabel"),
                                        System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
                                        new Typeface("Verdana Bold"), 25, Brushes.Black);
            TargetText = new FormattedText(ManagedLocale.Locale.LoadString("PVA:Resources:IDS_TargetLabel"),
                                           System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                           FlowDirection.LeftToRight, new Typeface("Verdana"), 25, Brushes.Black);

            // Initialize default range values for pmax.
            var doubleRangeConverter = ((DoublesToRangeConverter)App.Current.Resources["doublesToRangeConverter"]);
            // This is registered before InitializeComponent, so the converter already holds the
            // default when the XAML is loaded.
            doubleRangeConverter.SetDefault("VerifyPmax", 12000.0);
            InitializeComponent();
        }

        /// <summary>
        /// These are plain auto-properties with no change notification, so they are set once, in
        /// the constructor.
        /// </summary>
        public FormattedText StcText { get; set; }
        public FormattedText TargetText { get; set; }
    }
}
