/*
 * Acts as the object that script in a hosted web page calls into. Each public method forwards to
 * the loader window given at construction. OkCallback first turns the page's two XML strings into
 * schema objects and hands them over. A failure there, or inside the window's own handling,
 * becomes a generic error box rather than an exception thrown back to the page.
 */
using PVA.Utils;
using ManagedLocale;
using PVA.Windows;
using Lanlevio.SchemaUtils;
using System.Security.Permissions;
using System.Runtime.InteropServices;

// This is a C# based wrapper class of sorts that links the scriptable object and the loader window calling it

namespace PVA.Project.Views
{
    /// <summary>
    /// ComVisible is what lets the WPF WebBrowser expose this object to page script through
    /// ObjectForScripting.
    /// </summary>
    [ComVisible(true), PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class ObjectForScriptingHelper
    {
        private readonly RoofMeasureToolLoaderWindow _desktopLoader;

        public ObjectForScriptingHelper(RoofMeasureToolLoaderWindow desktopLoader)
        {
            _desktopLoader = desktopLoader;
        }

        public void OkCallback(string xmlStateFull, string xmlProcessedResult)
        {
            // Any exception lands in the catch below and shows only a generic message. That covers
            // bad XML in either string and a failure in the window's OkCallback, which performs an
            // elevation lookup over the network and then closes the window.
            try
            {
                RoofMeasurementToolStateType rmtState = XmlSerializeHelper.DeserializeFromXml<RoofMeasurementToolStateType>(xmlStateFull, null);
                CpfWrappedRectangleRoofResultsType rectRoofResults =
                    XmlSerializeHelper.DeserializeFromXml<CpfWrappedRectangleRoofResultsType>(xmlProcessedResult, null);
                _desktopLoader.OkCallback(rmtState, rectRoofResults);
            }
            catch
            {
                ErrorCallback();
            }
        }


        public void CancelCallback()
        {
            _desktopLoader.Close();
        }

        public void ErrorCallback()
        {
            MessageBox.Show(Locale.LoadString("PVA:Resources:IDS_AnErrorOccurred"), string.Empty, MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
        }

        public void RmtPageLoadedCallback()
        {
            _desktopLoader.RmtPageLoadedCallback();
        }
    }
}
