using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace PVA.Tests
{
    /// <summary>
    /// Runs the device stand-in (stubs/devices/pva_devices.py) in a folder of its own: MhPort,
    /// SensorPort and MeggerPort name its devices, Curve holds what the unit would measure now.
    /// Set changes its settings while it runs. The test host needs the ioctl shim preloaded (the
    /// test project builds it and sets LD_PRELOAD through its run settings).
    /// </summary>
    internal sealed class DeviceStandIn : IDisposable
    {
        private readonly Process _process;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pva-devices-" + Guid.NewGuid().ToString("N"));

        public DeviceStandIn(string settings = "")
        {
            Directory.CreateDirectory(_folder);
            string script = Path.Combine(FindRepositoryFolder(), "stubs", "devices", "pva_devices.py");
            _process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --dir \"" + _folder + "\" " + settings)
                                         {
                                             UseShellExecute = false,
                                             RedirectStandardInput = true,
                                             RedirectStandardOutput = true
                                         });
            ReadReport();
            MhPort = Path.Combine(_folder, "mh");
            SensorPort = Path.Combine(_folder, "sensor");
            MeggerPort = Path.Combine(_folder, "megger");
        }

        public string MhPort { get; private set; }
        public string SensorPort { get; private set; }
        public string MeggerPort { get; private set; }
        public Dictionary<string, double> Curve { get; private set; }

        public void Set(string settings)
        {
            _process.StandardInput.WriteLine(settings);
            _process.StandardInput.Flush();
            ReadReport();
        }

        public void Dispose()
        {
            _process.StandardInput.Close();
            if (!_process.WaitForExit(3000))
                _process.Kill();
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Polls until the condition holds, for at most the given time.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int timeoutMs = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < timeoutMs)
                Thread.Sleep(20);
            Assert.True(condition(), "timed out waiting for the devices");
        }

        private void ReadReport()
        {
            string line = _process.StandardOutput.ReadLine();
            Assert.NotNull(line);
            Curve = new Dictionary<string, double>();
            foreach (Match m in Regex.Matches(line, "\"(\\w+)\": (-?[0-9.eE+-]+)"))
                Curve[m.Groups[1].Value] = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
        }

        private static string FindRepositoryFolder()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(folder.FullName, "stubs", "devices")))
                folder = folder.Parent;
            return folder.FullName;
        }
    }
}
