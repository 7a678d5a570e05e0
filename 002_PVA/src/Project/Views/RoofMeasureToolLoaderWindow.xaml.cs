using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using PVA.Controls;
using PVA.Utils;
using PVA.Windows;
using Lanlevio.SchemaUtils;
using KivaCore.Utility;
using ManagedLocale;

namespace PVA.Project.Views
{
    /// <summary>
    /// Interaction logic for RoofMeasureToolLoaderWindow.xaml
    /// </summary>
    public partial class RoofMeasureToolLoaderWindow : FrameWindow
    {
        private RoofMeasurementToolStateType _rmtState;
        private CpfWrappedRectangleRoofResultsType _rectRoofResults;
        private static string _authUser = "rmt.user@roofloader.example";
        private static string _pw = "<password>";

        private string _initXmlState;

        private double? _elevation;


        public RoofMeasureToolLoaderWindow(string initXmlState) : base(false)
        {
            InitializeComponent();
            // The wizard window owns this dialog, so the dialog stays above it.
            this.Owner = OwnerWindowService.ProjectWizardWindow;
            this.Loaded += RoofMeasureToolLoaderLoaded;
            _initXmlState = initXmlState;
        }

        public WebBrowser WebBrowser
        {
            get { return _webBrowser; }
        }

        public RoofMeasurementToolStateType RmtState
        {
            get { return _rmtState; }
        }

        public CpfWrappedRectangleRoofResultsType RectRoofResults
        {
            get { return _rectRoofResults; }
        }

        public double? Elevation
        {
            get { return _elevation; }
        }


        /// <summary>
        /// method that loads the roof measure tool
        /// posts to the site to ensure login
        /// got the solution here: http://stackoverflow.com/questions/3637111/wpf-webbrowser-control-security-policy
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RoofMeasureToolLoaderLoaded(object sender, RoutedEventArgs e)
        {
            // hook into this window to allow the page we load to have access to its methods
            ObjectForScriptingHelper helper = new ObjectForScriptingHelper(this);
            // Must be assigned before Navigate, because the page calls RmtPageLoadedCallback
            // through this object as soon as it loads.
            this._webBrowser.ObjectForScripting = helper;

            string parameters =
                string.Format(
                    @"username={0}&password={1}", _authUser, _pw, _initXmlState);
            // The POST body is ASCII. Any character outside ASCII is sent as '?'.
            ASCIIEncoding encoding = new ASCIIEncoding();
            // Set here so the elevation lookup in OkCallback uses the configured service.
            ElevationRetriever.ServiceUrl = Properties.Settings.Default.ElevationServiceUrl;
            this._webBrowser.Navigate(
                Properties.Settings.Default.RoofMeasurementToolUrl,
                null, encoding.GetBytes(parameters), "Content-Type: application/x-www-form-urlencoded");
        }

        internal void OkCallback(RoofMeasurementToolStateType rmtState, CpfWrappedRectangleRoofResultsType rectRoofResults)
        {
            // Stored before the window closes so the caller can read RmtState and RectRoofResults
            // after ShowDialog returns.
            _rmtState = rmtState;
            _rectRoofResults = rectRoofResults;

            // Now that we have a lat/lon, we look up the elevation from the internet
            // This is a synchronous http GET call on the UI thread
            double? elevation = ElevationRetriever.GetFromUSGS(
                rmtState.MapView.CenterLocation.Latitude, rmtState.MapView.CenterLocation.Longitude);
            // A failed lookup gives null or the sentinel. Both become 0, so after OK, Elevation is
            // never null.
            if (elevation != null && elevation != ElevationRetriever.NoElevationValue)
                _elevation = elevation;
            else
                _elevation = 0;

            // Setting DialogResult is only valid on a window shown with ShowDialog, and it makes
            // ShowDialog return true.
            DialogResult = true;
            this.Close();
        }

        internal void RmtPageLoadedCallback()
        {
            // If we don't have a project state in, we indicate that
            if (string.IsNullOrEmpty(_initXmlState))
            {
                // The page must define loadWithoutState and loadFullState. InvokeScript fails if
                // the named function is missing.
                this.WebBrowser.InvokeScript("loadWithoutState");
            }
            // If we do, we load it up
            else
            {
                // A null or empty state takes the branch above. Any other string is passed to the
                // page unchanged.
                this.WebBrowser.InvokeScript("loadFullState", new object[] { _initXmlState });
            }
        }
    }
}
