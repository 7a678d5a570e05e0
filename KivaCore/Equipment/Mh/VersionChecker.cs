using System;

namespace KivaCore.Equipment.Mh
{
    /// <summary>
    /// The firmware versions this program can work with: major.minor from MinCompatibleVersion to
    /// MaxCompatibleVersion, and the dongle and the unit on the same major.minor.
    /// </summary>
    public static class VersionChecker
    {
        public static readonly Version MinCompatibleVersion = new Version(2, 0);
        public static readonly Version MaxCompatibleVersion = new Version(2, 4);

        public static bool IsCompatibleDongleVersion(Version version)
        {
            return IsInRange(version);
        }

        public static bool IsCompatibleMhVersion(Version version)
        {
            return IsInRange(version);
        }

        public static bool IsCompatibleVersions(Version dongleVersion, Version mhVersion)
        {
            return dongleVersion != null && mhVersion != null &&
                   dongleVersion.Major == mhVersion.Major && dongleVersion.Minor == mhVersion.Minor;
        }

        private static bool IsInRange(Version version)
        {
            if (version == null) return false;
            var majorMinor = new Version(version.Major, version.Minor);
            return majorMinor >= MinCompatibleVersion && majorMinor <= MaxCompatibleVersion;
        }
    }
}
