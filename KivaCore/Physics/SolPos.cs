using System;

namespace KivaCore.Physics
{
    /// <summary>
    /// The sun's position for a time and place (Michalsky 1988, Solar Energy 40, the Astronomical
    /// Almanac's algorithm, about 0.01 degree; no refraction), and from it the angle of incidence
    /// on an array of given tilt and azimuth and the air mass (Kasten and Young 1989, at sea
    /// level). Angles are in degrees; azimuths clockwise from north (180 faces south). With
    /// OnTheFlyCalculation on, each input set recalculates.
    /// </summary>
    public class SolPos
    {
        private const double Rad = Math.PI / 180;

        private DateTime _dateTime;
        private double _latitude, _longitude, _timeZone;
        private float _tilt, _azimuth;

        public bool OnTheFlyCalculation { get; set; }

        /// <summary>
        /// A time of Kind Unspecified is taken as the local time of TimeZone.
        /// </summary>
        public DateTime DateTime { get { return _dateTime; } set { _dateTime = value; OnInputChanged(); } }

        /// <summary>
        /// North positive.
        /// </summary>
        public double Latitude { get { return _latitude; } set { _latitude = value; OnInputChanged(); } }

        /// <summary>
        /// East positive.
        /// </summary>
        public double Longitude { get { return _longitude; } set { _longitude = value; OnInputChanged(); } }

        /// <summary>
        /// Hours east of UTC.
        /// </summary>
        public double TimeZone { get { return _timeZone; } set { _timeZone = value; OnInputChanged(); } }

        public float Tilt { get { return _tilt; } set { _tilt = value; OnInputChanged(); } }

        public float Azimuth { get { return _azimuth; } set { _azimuth = value; OnInputChanged(); } }

        /// <summary>
        /// Angle of incidence on the array; null while the sun is below the horizon.
        /// </summary>
        public double? Aoi { get; private set; }

        /// <summary>
        /// Air mass; null while the sun is below the horizon.
        /// </summary>
        public double? AMa { get; private set; }

        public void Recalculate()
        {
            DateTime utc = _dateTime.Kind == DateTimeKind.Utc ? _dateTime
                : _dateTime.Kind == DateTimeKind.Local ? _dateTime.ToUniversalTime()
                : _dateTime.AddHours(-_timeZone);
            // Days from J2000.0 (the Julian date of the OLE date's zero is 2415018.5).
            double n = utc.ToOADate() + 2415018.5 - 2451545.0;
            double meanLongitude = Normalize(280.460 + 0.9856474 * n);
            double meanAnomaly = Normalize(357.528 + 0.9856003 * n) * Rad;
            double eclipticLongitude = (meanLongitude + 1.915 * Math.Sin(meanAnomaly) + 0.020 * Math.Sin(2 * meanAnomaly)) * Rad;
            double obliquity = (23.439 - 0.0000004 * n) * Rad;
            double rightAscension = Math.Atan2(Math.Cos(obliquity) * Math.Sin(eclipticLongitude), Math.Cos(eclipticLongitude)) / Rad;
            double declination = Math.Asin(Math.Sin(obliquity) * Math.Sin(eclipticLongitude));
            double gmstHours = 6.697375 + 0.0657098242 * n + utc.TimeOfDay.TotalHours;
            double hourAngle = (Normalize(gmstHours * 15 + _longitude - rightAscension + 180) - 180) * Rad;
            double latitude = _latitude * Rad;

            double elevation = Math.Asin(Math.Sin(declination) * Math.Sin(latitude) +
                                         Math.Cos(declination) * Math.Cos(latitude) * Math.Cos(hourAngle));
            double sunAzimuth = Math.Atan2(-Math.Cos(declination) * Math.Sin(hourAngle),
                Math.Sin(declination) * Math.Cos(latitude) - Math.Cos(declination) * Math.Cos(hourAngle) * Math.Sin(latitude));
            if (elevation <= 0)
            {
                Aoi = AMa = null;
                return;
            }
            double zenith = Math.PI / 2 - elevation, tilt = _tilt * Rad;
            double cosAoi = Math.Cos(zenith) * Math.Cos(tilt) +
                            Math.Sin(zenith) * Math.Sin(tilt) * Math.Cos(sunAzimuth - _azimuth * Rad);
            Aoi = Math.Acos(Math.Max(-1, Math.Min(1, cosAoi))) / Rad;
            AMa = AirMass(zenith / Rad);
        }

        /// <summary>
        /// Relative air mass at a zenith angle in degrees (Kasten and Young 1989).
        /// </summary>
        internal static double AirMass(double zenith)
        {
            return 1 / (Math.Cos(zenith * Rad) + 0.50572 * Math.Pow(96.07995 - zenith, -1.6364));
        }

        /// <summary>
        /// The zenith angle (degrees) of an air mass; it grows with the zenith, so bisection.
        /// </summary>
        internal static double ZenithFromAirMass(double airMass)
        {
            double lo = 0, hi = 90;
            for (int i = 0; i < 60; i++)
            {
                double mid = (lo + hi) / 2;
                if (AirMass(mid) < airMass) lo = mid; else hi = mid;
            }
            return (lo + hi) / 2;
        }

        private static double Normalize(double degrees)
        {
            degrees %= 360;
            return degrees < 0 ? degrees + 360 : degrees;
        }

        private void OnInputChanged()
        {
            if (OnTheFlyCalculation) Recalculate();
        }
    }
}
