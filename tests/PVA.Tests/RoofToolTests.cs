/*
 * Starts a local Python HTTP server to check ElevationRetriever's answers: a found elevation, the
 * no-data value and no server at all. Also deserializes the XML that the roof tool page sends back
 * into the state and result types.
 */
using System;
using System.Diagnostics;
using System.IO;
using KivaCore.Utility;
using Lanlevio.SchemaUtils;
using PVA.Utils;
using Xunit;

namespace PVA.Tests
{
    public class RoofToolTests
    {
        // What stubs/roof-tool/roof-tool.html sends to OkCallback for a 12 m x 6.5 m roof, tilt 30, facing south.
        private const string PageState = "<RoofMeasurementToolState><MapView><CenterLocation><Latitude>37.5</Latitude><Longitude>-105.25</Longitude></CenterLocation></MapView>"
            + "<RectangleRoof><Length>12</Length><Width>6.5</Width><Tilt>30</Tilt><Azimuth>180</Azimuth></RectangleRoof></RoofMeasurementToolState>";
        private const string PageResult = "<CpfWrappedRectangleRoofResults><Tilt>30</Tilt><Azimuth>180</Azimuth><Area>90.07</Area></CpfWrappedRectangleRoofResults>";

        [Fact]
        public void ElevationComesFromTheServiceAndNoValueOrNoAnswerIsReported()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until it reaches the folder that holds the
            // server script.
            while (!File.Exists(Path.Combine(dir, "stubs", "roof-tool", "serve.py")))
                dir = Path.GetDirectoryName(dir);
            // Port 0 lets the system pick a free port; stdout is redirected so that the chosen
            // port can be read.
            ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + Path.Combine(dir, "stubs", "roof-tool", "serve.py") + "\" --port 0")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            string url;
            using (Process server = Process.Start(start))
            {
                try
                {
                    // ReadLine waits for the server's first line, whose second space-separated
                    // word is the port.
                    url = "http://127.0.0.1:" + server.StandardOutput.ReadLine().Split(' ')[1] + "/epqs/v1/json";
                    ElevationRetriever.ServiceUrl = url;
                    // halfway between the stand-in's grid points (35 N, -105) = 1900 m and (40 N, -105) = 1600 m
                    Assert.Equal(1750.0, ElevationRetriever.GetFromUSGS(37.5, -105.0));
                    // outside its grid the service answers its no-data value
                    Assert.Equal(ElevationRetriever.NoElevationValue, ElevationRetriever.GetFromUSGS(37.5, 10.0));
                }
                finally
                {
                    // Killed in finally so the server never outlives a failing assert; WaitForExit
                    // lets the port close before the no-answer check.
                    server.Kill();
                    server.WaitForExit();
                }
            }
            // nobody answers any more
            Assert.Null(ElevationRetriever.GetFromUSGS(37.5, -105.0));
        }

        [Fact]
        public void StateAndResultOfTheToolPageDeserialize()
        {
            RoofMeasurementToolStateType state = XmlSerializeHelper.DeserializeFromXml<RoofMeasurementToolStateType>(PageState, null);
            Assert.Equal(37.5, state.MapView.CenterLocation.Latitude);
            Assert.Equal(-105.25, state.MapView.CenterLocation.Longitude);
            Assert.Equal(6.5, state.RectangleRoof.Width);

            CpfWrappedRectangleRoofResultsType result = XmlSerializeHelper.DeserializeFromXml<CpfWrappedRectangleRoofResultsType>(PageResult, null);
            // Tilt, azimuth and area are read straight from the result's elements.
            Assert.Equal(new[] { 30.0, 180.0, 90.07 }, new[] { result.Tilt, result.Azimuth, result.Area });

            // a result where a state is expected throws, which ObjectForScriptingHelper turns into ErrorCallback
            Assert.Throws<InvalidOperationException>(() => XmlSerializeHelper.DeserializeFromXml<RoofMeasurementToolStateType>(PageResult, null));
        }
    }
}
