/*
 * Drives DownloadDataViewModel against a Python server that is started for each test on a port the
 * system chooses. It downloads a catalogue index as a plain file and an inverter archive that is
 * unpacked into a folder, then checks the result code, the number of DownloadCompleted events and
 * the files left behind. Three other requests must end with a closed progress dialog, no
 * completion and nothing unpacked: a cancelled request that never gets an answer, a missing file,
 * and a file that is no zip archive. The last test checks the rule for offering an update: the
 * same format version and a higher data version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using KivaCore;
using Lanlevio.Equipment;
using ManagedLocale;
using PVA.Utils;
using Xunit;

namespace PVA.Tests
{
    /// <summary>
    /// The catalogue update's downloads from the stand-in server (stubs/equipment-server/serve.py),
    /// which serves the shipped catalogue as archives and the shipped indexes one data version newer.
    /// </summary>
    [Collection("EquipmentName")]
    public class EquipmentUpdateTests : IDisposable
    {
        private readonly Process _server;
        private readonly Uri _folder;
        private readonly string _target = Path.Combine(Path.GetTempPath(), "pva-update-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server process and
        /// target folder, and Dispose removes both.
        /// </summary>
        public EquipmentUpdateTests()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test binaries' folder until one holds the server script. If none
            // does, GetDirectoryName finally returns null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "stubs", "equipment-server", "serve.py")))
                dir = Path.GetDirectoryName(dir);
            // Port 0 lets the operating system pick a free port. The server must print the chosen
            // port as the second space-separated word of its first output line.
            _server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(dir, "stubs", "equipment-server", "serve.py") + "\" --port 0")
                                        {
                                            UseShellExecute = false,
                                            RedirectStandardOutput = true
                                        });
            _folder = new Uri("http://127.0.0.1:" + _server.StandardOutput.ReadLine().Split(' ')[1] + "/EquipmentData/");
        }

        public void Dispose()
        {
            // WaitForExit makes sure the process has ended before the target folder is deleted.
            _server.Kill();
            _server.WaitForExit();
            if (Directory.Exists(_target))
                Directory.Delete(_target, true);
        }

        /// <summary>
        /// Starts the download as the updater does (cancelling it at once if asked), on a thread
        /// without the test's synchronization context, and waits for CloseProgressDialog, which
        /// ends every outcome. Counts DownloadCompleted.
        /// </summary>
        private static DownloadDataViewModel.DownloadResult Download(DownloadDataViewModel viewModel, Uri uri, string path, bool cancel, out int completed)
        {
            int count = 0;
            EventHandler<EventArgs> onCompleted = (sender, e) => count++;
            using (ManualResetEvent closed = new ManualResetEvent(false))
            {
                EventHandler onClose = (sender, e) => closed.Set();
                viewModel.DownloadCompleted += onCompleted;
                viewModel.CloseProgressDialog += onClose;
                // Wait covers only starting the download and the optional cancel; the end of the
                // download is awaited through the ManualResetEvent.
                Task.Run(() =>
                {
                    viewModel.DownloadAsync(uri, path);
                    if (cancel)
                        viewModel.CancelDownload();
                }).Wait();
                // The ten-second bound turns a hung download into a failed assertion instead of a
                // blocked run.
                Assert.True(closed.WaitOne(10000), "the download did not end");
                // Both handlers come off before the event is disposed, so a late
                // CloseProgressDialog cannot reach a disposed ManualResetEvent, and the same view
                // model can serve the next download.
                viewModel.CloseProgressDialog -= onClose;
                viewModel.DownloadCompleted -= onCompleted;
            }
            completed = count;
            return viewModel.ResultOfDownload;
        }

        /// <summary>
        /// Both conditions must hold. A higher data version in a different format is refused, as
        /// the last test traces.
        /// </summary>
        private static bool UpdateOffered(EquipmentDataVersion local, EquipmentDataVersion server)
        {
            return local.IsCompatibility(server) && server.IsGreater(local);
        }

        [Fact]
        public void ServerIndexIsNewerAndItsArchiveUnpacksTheCatalogue()
        {
            var viewModel = new DownloadDataViewModel();
            int completed;

            // The index: a plain file, downloaded into the folder.
            Assert.Equal(DownloadDataViewModel.DownloadResult.ResultCode.Ok, Download(viewModel, new Uri(_folder, EquipmentName.ModuleIndex), _target, false, out completed).Result);
            Assert.Equal(1, completed);
            // Reads the installed index from EquipmentDataPath and the downloaded copy, which was
            // saved under its own name in the target folder.
            EquipmentDataVersion local = XmlSerializeHelper.ReadFromXmlFile<EquipmentDataVersion>(Path.Combine(GlobalConstants.EquipmentDataPath, EquipmentName.ModuleIndex));
            EquipmentDataVersion server = XmlSerializeHelper.ReadFromXmlFile<EquipmentDataVersion>(Path.Combine(_target, EquipmentName.ModuleIndex));
            Assert.True(UpdateOffered(local, server));

            // The archive, on the same view model: only its top-level catalogue file lands in the folder.
            string archiveFolder = Path.Combine(_target, "data");
            Assert.Equal(DownloadDataViewModel.DownloadResult.ResultCode.Ok, Download(viewModel, new Uri(_folder, EquipmentName.InverterDatabaseArchive), archiveFolder, false, out completed).Result);
            // GetFiles lists only the top level, so this proves nothing else was unpacked beside
            // the database. The byte comparison shows it equals the shipped file.
            Assert.Equal(new[] { Path.Combine(archiveFolder, EquipmentName.InverterDatabase) }, Directory.GetFiles(archiveFolder));
            Assert.Equal(File.ReadAllBytes(Path.Combine(GlobalConstants.EquipmentDataPath, EquipmentName.InverterDatabase)),
                         File.ReadAllBytes(Path.Combine(archiveFolder, EquipmentName.InverterDatabase)));
        }

        [Fact]
        public void CancelAMissingFileAndACorruptArchiveEndWithoutCompletion()
        {
            int completed;
            DownloadDataViewModel.DownloadResult result;
            // A server that never answers: the download lasts until it is cancelled.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            // The listener never accepts: the operating system queues the connection and no
            // response is ever sent, so only CancelDownload can end the request.
            silent.Start();
            try
            {
                result = Download(new DownloadDataViewModel(), new Uri("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/EquipmentData/" + EquipmentName.ModuleIndex), _target, true, out completed);
            }
            finally
            {
                // Stopping in finally releases the port even when Download throws.
                silent.Stop();
            }
            Assert.Equal(DownloadDataViewModel.DownloadResult.ResultCode.Canceled, result.Result);
            Assert.Equal(0, completed);

            // An absent path on the running server ends in Error without completion.
            result = Download(new DownloadDataViewModel(), new Uri(_folder, "missing.xml"), _target, false, out completed);
            Assert.Equal(DownloadDataViewModel.DownloadResult.ResultCode.Error, result.Result);
            Assert.Equal(0, completed);

            // Something that is no zip archive, served under an archive's name.
            string corrupt = Path.Combine(_target, "corrupt", EquipmentName.ModuleDatabaseArchive);
            Directory.CreateDirectory(Path.GetDirectoryName(corrupt));
            // Copying the shipped database under the archive's name gives a file the unzip step
            // rejects. The file URI fetches it without the HTTP server.
            File.Copy(Path.Combine(GlobalConstants.EquipmentDataPath, EquipmentName.ModuleDatabase), corrupt);
            result = Download(new DownloadDataViewModel(), new Uri(corrupt), Path.Combine(_target, "data"), false, out completed);
            Assert.Equal(DownloadDataViewModel.DownloadResult.ResultCode.Error, result.Result);
            // EndsWith accepts whatever text precedes the localized corruption message in the
            // description.
            Assert.EndsWith(Locale.LoadString("PVA:Resources:IDS_TheFileWasCorruptedDuringTheDownload"), result.Description);
            Assert.Equal(0, completed);
            // GetFiles would throw if the folder did not exist, so this also shows that the folder
            // was created and then left empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(_target, "data")));
        }

        [Fact]
        public void UpdateIsOfferedOnlyForNewerDataOfTheSameFormat()
        {
            EquipmentDataVersion local = XmlSerializeHelper.ReadFromXmlFile<EquipmentDataVersion>(Path.Combine(GlobalConstants.EquipmentDataPath, EquipmentName.InverterIndex));
            // Traced from the installed inverter index: the same format with the data version plus
            // one is offered, the same data version is not, and a format plus one blocks even
            // newer data.
            Assert.True(UpdateOffered(local, new EquipmentDataVersion { FormatVersion = local.FormatVersion, DataVersion = local.DataVersion + 1 }));
            Assert.False(UpdateOffered(local, new EquipmentDataVersion { FormatVersion = local.FormatVersion, DataVersion = local.DataVersion }));
            Assert.False(UpdateOffered(local, new EquipmentDataVersion { FormatVersion = local.FormatVersion + 1, DataVersion = local.DataVersion + 1 }));
        }
    }
}
