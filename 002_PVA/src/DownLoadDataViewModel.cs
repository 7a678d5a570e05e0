/*
 * Downloads one file from a URI into a local folder through a single WebClient. This works either
 * asynchronously, with progress properties for a dialog, or synchronously on the caller's thread.
 * A URI whose text ends in .zip is first saved into a fresh random folder under the temp path,
 * then extracted, and its files are copied into the target folder. DownloadAsync stores the zip
 * flag and both paths in fields that Completed reads when the client finishes. Completed maps the
 * outcome to ResultOfDownload, raises DownloadCompleted only on success, and always raises
 * CloseProgressDialog and resets the progress.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.IO;
using ManagedLocale;
using Ionic.Zip;
using KivaCore.ViewModel;
using KivaCore;

namespace PVA
{
    public class DownloadDataViewModel : ViewModelBase
    {
        /// <summary>
        /// One client serves every download; WebClient allows no second operation while one runs,
        /// so callers can check IsBusy first.
        /// </summary>
        protected readonly WebClient mWebCient;
        protected int mProgressPercentage;
        protected long mBytesReceived;
        protected long mTotalBytesToReceive;
        protected string mDownloadedFilePath;
        protected string mFileToUnzip;
        /// <summary>
        /// Set by DownloadAsync and read by Completed to decide whether the finished file must be
        /// unzipped and its temp folder removed.
        /// </summary>
        private bool mProcessZipFile;

        /// <summary>
        /// Starts as Undefined and is replaced only when an asynchronous download finishes; the
        /// synchronous Download never sets it.
        /// </summary>
        public DownloadResult ResultOfDownload { get; set; }

        public DownloadDataViewModel()
        {
            mWebCient = new WebClient();
            mWebCient.DownloadProgressChanged += ProgressChanged;
            mWebCient.DownloadFileCompleted += Completed;
            ResultOfDownload = new DownloadResult(DownloadResult.ResultCode.Undefined);
        }

        public bool IsBusy
        {
            get { return  mWebCient.IsBusy; }
        }

        public int ProgressPercentage
        {
            get
            {
                return mProgressPercentage;
            }
            set
            {
                mProgressPercentage = value;
                OnPropertyChanged("ProgressPercentage");
            }
        }

        public long BytesReceived
        {
            get
            {
                return mBytesReceived;
            }
            set
            {
                mBytesReceived = value;
                OnPropertyChanged("BytesReceived");
            }
        }

        public long TotalBytesToReceive
        {
            get
            {
                return mTotalBytesToReceive;
            }
            set
            {
                mTotalBytesToReceive = value;
                OnPropertyChanged("TotalBytesToReceive");
            }
        }

        public class DownloadResult
        {
            public enum ResultCode { Undefined, Error, FileError, Canceled, Ok}
            public DownloadResult(ResultCode result)
            {                
                Result = result;
            }

            public DownloadResult(ResultCode result, string description)
            {
                Result = result;
                Description = description;
            }

            public ResultCode Result { get; set; }
            public string Description { get; set; }
        }

        public event EventHandler<EventArgs> DownloadCompleted;

        protected virtual void Completed(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // A WebException with status RequestCanceled counts as a cancel, like e.Cancelled
                // below; any other error becomes Error with no description.
                if (e.Error != null)
                {
                    if (e.Error is WebException && (e.Error as WebException).Status == WebExceptionStatus.RequestCanceled)
                        ResultOfDownload = new DownloadResult(DownloadResult.ResultCode.Canceled);
                    else
                        ResultOfDownload = new DownloadResult(DownloadResult.ResultCode.Error); ;
                }
                else
                {
                    if (e.Cancelled)
                        ResultOfDownload = new DownloadResult(DownloadResult.ResultCode.Canceled);
                    else
                    {
                        // Unzipping runs before Ok is set, so a corrupt archive or a failed copy
                        // throws into the catches below and the result becomes Error.
                        if (mProcessZipFile)
                            UnzipDataFromRemoteSource(mFileToUnzip, mDownloadedFilePath);

                        ResultOfDownload = new DownloadResult(DownloadResult.ResultCode.Ok);

                        // Raised only after ResultOfDownload is Ok, so handlers can read it; an
                        // exception from a handler lands in the general catch and turns the result
                        // into Error.
                        if (DownloadCompleted != null)
                            DownloadCompleted(this, new EventArgs());
                    }
                }
            }
            catch (ZipException ex)
            {
                // The archive's own message is followed, on a new line, by a localized note about
                // corruption during the download.
                string msg = string.Format("{0}{1}{2}", ex.Message, Environment.NewLine, Locale.LoadString("PVA:Resources:IDS_TheFileWasCorruptedDuringTheDownload"));
                ResultOfDownload = new DownloadResult(DownloadResult.ResultCode.Error, msg);
            }
            catch (Exception ex)
            {
                ResultOfDownload = new DownloadResult(DownloadResult.ResultCode.Error, ex.Message);
            }
            finally
            {
                // A zip download that failed or was cancelled leaves its random temp folder, which
                // is removed here; after an unzip it is gone already.
                if (mProcessZipFile && Directory.Exists(Path.GetDirectoryName(mFileToUnzip)))
                    Directory.Delete(Path.GetDirectoryName(mFileToUnzip), true);
                // Raised on every outcome, unlike DownloadCompleted, before the percentage goes
                // back to 0 for the next download.
                if (CloseProgressDialog != null)
                    CloseProgressDialog(this, new EventArgs());
                ProgressPercentage = 0;
            }
        }

        /// <summary>
        /// Copies the client's counters into the notifying properties so that a bound progress
        /// dialog updates while the async transfer runs.
        /// </summary>
        protected void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            TotalBytesToReceive = e.TotalBytesToReceive;
            BytesReceived = e.BytesReceived;
            ProgressPercentage = e.ProgressPercentage;            
        }

        public event EventHandler CloseProgressDialog;
        
        public void CancelDownload()
        {
            mWebCient.CancelAsync();
        }

        public void DownloadAsync(Uri remoteUri, string downloadedFilePath)
        {
            if (!Directory.Exists(downloadedFilePath))
                Directory.CreateDirectory(downloadedFilePath);

            // The test is on the whole URI text, so a URI with a query after .zip takes the plain
            // branch. A URI ending in site.zip is saved as <temp>\<random>\site.zip, and the
            // target folder is kept for the unzip.
            if (remoteUri.ToString().EndsWith(".zip", StringComparison.CurrentCultureIgnoreCase))
            {
                mDownloadedFilePath = downloadedFilePath;
                mProcessZipFile = true;

                DirectoryInfo dInfo = Directory.CreateDirectory(Path.GetTempPath() + Path.GetRandomFileName());
                string fileToDownload = dInfo.FullName + Path.DirectorySeparatorChar + Path.GetFileName(remoteUri.ToString());
                mFileToUnzip = fileToDownload;

                mWebCient.DownloadFileAsync(remoteUri, fileToDownload);
            }
            else
            {
                mProcessZipFile = false;
                if (!Directory.Exists(downloadedFilePath))
                    Directory.CreateDirectory(downloadedFilePath);
                // The file keeps the name of the URI's last segment and is written straight into
                // the target folder, leaving no temp folder to clean up.
                string fileToDownload = downloadedFilePath + Path.DirectorySeparatorChar + Path.GetFileName(remoteUri.ToString());

                mWebCient.DownloadFileAsync(remoteUri, fileToDownload);
            }
        }

        /// <summary>
        /// Blocking variant with the same zip handling. It raises no events and never sets
        /// ResultOfDownload, so download, unzip and copy failures reach the caller as exceptions.
        /// </summary>
        public void Download(Uri remoteUri, string downloadedFilePath)
        {
            if (!Directory.Exists(downloadedFilePath))
                Directory.CreateDirectory(downloadedFilePath);

            if (remoteUri.ToString().EndsWith(".zip", StringComparison.CurrentCultureIgnoreCase))
            {
                DirectoryInfo dInfo = Directory.CreateDirectory(Path.GetTempPath() + Path.GetRandomFileName());
                string fileToDownload = dInfo.FullName + Path.DirectorySeparatorChar + Path.GetFileName(remoteUri.ToString());

                mWebCient.DownloadFile(remoteUri, fileToDownload);
                UnzipDataFromRemoteSource(fileToDownload, downloadedFilePath);

                ProgressPercentage = 0;
            }
            else
            {
                mWebCient.DownloadFile(remoteUri, downloadedFilePath + Path.DirectorySeparatorChar + Path.GetFileName(remoteUri.ToString()));
            }
        }

        /// <summary>
        /// Extracts every entry into a second random temp folder, then copies the files at the top
        /// of that folder into destinationDataPath, replacing files of the same name, and returns
        /// how many were copied. Entries inside archive folders are extracted but not copied. The
        /// whole folder holding sourceFileName is deleted, so the zip must sit in a folder of its
        /// own, as both callers arrange.
        /// </summary>
        protected virtual int UnzipDataFromRemoteSource(string sourceFileName, string destinationDataPath)
        {
            int numberOfCopiedFiles = 0;
            DirectoryInfo dInfo = Directory.CreateDirectory(Path.GetTempPath() + Path.GetRandomFileName());

            try
            {
                using (ZipFile zip = ZipFile.Read(sourceFileName))
                {
                    foreach (ZipEntry z in zip)
                        z.Extract(dInfo.FullName, ExtractExistingFileAction.OverwriteSilently);
                }

                foreach (var fileInfo in dInfo.GetFiles())
                {
                    try
                    {
                        File.Copy(fileInfo.FullName, destinationDataPath + Path.DirectorySeparatorChar + fileInfo.Name, true);
                    }
                    catch (Exception ex)
                    {
                        // A failed copy fails the download, so it is not reported Ok while the
                        // old file stays in place.
                        throw new IOException(Locale.FormatString("PVA:Resources:IDS_CannotOverwriteFileItMayBeOpen", Environment.NewLine, fileInfo.Name), ex);
                    }
                    numberOfCopiedFiles++;
                }
            }
            finally
            {
                // The extraction folder, and the temp folder that held the downloaded zip, are
                // removed even when reading the archive or copying its files throws.
                Directory.Delete(dInfo.FullName, true);
                Directory.Delete(Path.GetDirectoryName(sourceFileName), true);
            }

           return numberOfCopiedFiles;
        }
    }
}
