/*
 * Checks that DefaultValueService saves the last site values into the user settings under one
 * culture and reads them back under another. It also checks how the service reads a blank or
 * non-numeric setting. The test writes the real user settings, so when done it puts back the five
 * previous strings and the thread culture.
 */
using System.Globalization;
using System.Threading;
using PVA.Project;
using Xunit;
using Settings = PVA.Properties.Settings;

namespace PVA.Tests
{
    /// <summary>
    /// Tests in this collection don't run in parallel with each other, so they can't change
    /// Settings.Default at the same time.
    /// </summary>
    [Collection("User settings")]
    public class DefaultValueServiceTests
    {
        [Fact]
        public void LastSiteValuesAreRememberedAcrossASaveInAnyCulture()
        {
            string[] before = { Settings.Default.LastLatitude, Settings.Default.LastLongitude, Settings.Default.LastElevation, Settings.Default.LastTilt, Settings.Default.LastAzimuth };
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // German culture writes 47.5 as "47,5"; the values read back under the invariant
                // culture below match only if saving doesn't depend on the culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var service = new DefaultValueService { LastLatitude = 47.5, LastLongitude = -122.25, LastTilt = 30 };
                Settings.Default.LastElevation = "";
                Settings.Default.LastAzimuth = "not a number";
                service.LastAzimuth = null;
                service.Save();
                // Reload drops the in-memory values, so the new service reads what Save stored.
                Settings.Default.Reload();

                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                service = new DefaultValueService();
                // Elevation comes back as 0, and the azimuth, set to null, comes back as null.
                Assert.Equal(new double?[] { 47.5, -122.25, 30, 0, null },
                    new[] { service.LastLatitude, service.LastLongitude, service.LastTilt, service.LastElevation, service.LastAzimuth });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Settings.Default.LastLatitude = before[0];
                Settings.Default.LastLongitude = before[1];
                Settings.Default.LastElevation = before[2];
                Settings.Default.LastTilt = before[3];
                Settings.Default.LastAzimuth = before[4];
                Settings.Default.Save();
            }
        }
    }
}
