using System;
using System.Net;

namespace PVA.Utils
{
    /// <summary>
    /// The server that publishes the equipment catalogue: each catalogue file's index and archive
    /// (the names EquipmentName gives) in one folder.
    /// </summary>
    public static class LanlevioServer
    {
        /// <summary>
        /// How long IsAvailiable waits for the server's answer, in milliseconds.
        /// </summary>
        private const int AvailabilityTimeout = 3000;

        /// <summary>
        /// The catalogue folder on the server, from the setting EquipmentDataUrl. It ends with "/",
        /// so the file names resolve inside it.
        /// </summary>
        public static Uri EquipmentDataWEBUri
        {
            get { return new Uri(Properties.Settings.Default.EquipmentDataUrl); }
        }

        /// <summary>
        /// True when the server answers a request for the catalogue folder, with any HTTP status.
        /// </summary>
        public static bool IsAvailiable()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(EquipmentDataWEBUri);
            request.Method = "HEAD";
            request.Timeout = AvailabilityTimeout;
            try
            {
                request.GetResponse().Close();
                return true;
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                    return false;
                ex.Response.Close();
                return true;
            }
        }
    }
}
