/*
 * Keeps the last latitude, longitude, elevation, tilt and azimuth as strings in the application's
 * settings, converting them to and from nullable doubles through KivaCore helpers. The setters
 * only change the in-memory settings object, and nothing is written out until Save is called.
 */
using KivaCore.Model;
using KivaCore.Utils;

namespace PVA.Project
{
    /// <summary>
    /// DefaultValueService class definition.
    /// </summary>
    public class DefaultValueService : IDefaultValueService
    {
        /// <summary>
        /// Last latitude value.
        /// </summary>
        public double? LastLatitude
        {
            get { return Properties.Settings.Default.LastLatitude.ToNullableDouble(true); }
            // A null value is ignored rather than stored, so assigning null leaves the previous
            // value in place.
            set { if (value.HasValue) Properties.Settings.Default.LastLatitude = value.ToInvariantString(); }
        }

        /// <summary>
        /// Last longitude value.
        /// </summary>
        public double? LastLongitude
        {
            get { return Properties.Settings.Default.LastLongitude.ToNullableDouble(true); }
            set { if (value.HasValue) Properties.Settings.Default.LastLongitude = value.ToInvariantString(); }
        }

        /// <summary>
        /// Last elevation value.
        /// </summary>
        public double? LastElevation
        {
            // Unlike the other getters, elevation falls back to 0 when the stored string converts
            // to null, so callers never see null here.
            get { return Properties.Settings.Default.LastElevation.ToNullableDouble(true) ?? 0; }
            set { if (value.HasValue) Properties.Settings.Default.LastElevation = value.ToInvariantString(); }
        }

        /// <summary>
        /// Last tilt value.
        /// </summary>
        public double? LastTilt
        {
            get { return Properties.Settings.Default.LastTilt.ToNullableDouble(true); }
            set { if (value.HasValue) Properties.Settings.Default.LastTilt = value.ToInvariantString(); }
        }

        /// <summary>
        /// Last azimuth value.
        /// </summary>
        public double? LastAzimuth
        {
            get { return Properties.Settings.Default.LastAzimuth.ToNullableDouble(true); }
            set { if (value.HasValue) Properties.Settings.Default.LastAzimuth = value.ToInvariantString(); }
        }

        /// <summary>
        /// Saves current values.
        /// </summary>
        public void Save()
        {
            // Writes all pending settings changes, including the values set through these
            // properties, to the settings store in one call.
            Properties.Settings.Default.Save();
        }
    }
}
