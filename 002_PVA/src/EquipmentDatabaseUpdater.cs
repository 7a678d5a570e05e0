/*
 * Checks a server for newer module or inverter equipment data and installs it after asking the
 * user. TryUpdate starts an asynchronous download of the index file into a temp folder. Its
 * completion handler unsubscribes itself and marshals the result to the application dispatcher,
 * where EquipmentDataVersionDownloaded compares the local and downloaded versions. If the user
 * accepts, DownloadEquipmentData downloads the archive into the data folder behind a modal
 * progress dialog. Both downloads share one DownloadDataViewModel, so its progress and result are
 * reset between them, and the local index is rewritten only after the archive download reports Ok.
 */
using System;
using System.Windows.Threading;
using Lanlevio.Equipment;
using KivaCore;
using KivaCore.Utility;
using PVA.Utils;
using PVA.Windows;
using ManagedLocale;

namespace PVA
{
  public class EquipmentDatabaseUpdater
  {
    /// <summary>
    /// GetTempPath ends with a directory separator, so this names an "EquipmentData" folder inside
    /// the temp directory.
    /// </summary>
    private readonly string _tempPath = System.IO.Path.GetTempPath() + "EquipmentData";
    private readonly string _dataPath = GlobalConstants.EquipmentDataPath;
    private readonly string _equipmentIndexName;
    private readonly string _equipmentDatabaseArchive;
    private readonly string _localEquipmentIndexPath;

    /// <summary>
    /// Reused for the index download and then the archive download; its ResultOfDownload carries
    /// each outcome back.
    /// </summary>
    private readonly DownloadDataViewModel _downloadDataViewModel = new DownloadDataViewModel();
    private DownloadProgress _downloadProgress;

    private readonly Dispatcher _dispatcher;

    private delegate void EquipmentDataVersionDownloadedEventHandler(DownloadDataViewModel.DownloadResult downloadResult);


    private readonly EquipmentDatabaseMode _mode;

    public enum EquipmentDatabaseMode { Modules, Inverters };

    public EquipmentDatabaseUpdater(EquipmentDatabaseMode mode)
    {
      _mode = mode;
      if (_mode == EquipmentDatabaseMode.Modules)
      {
        _equipmentIndexName = EquipmentName.ModuleIndex;
        _equipmentDatabaseArchive = EquipmentName.ModuleDatabaseArchive;
        
      }
      else if (_mode == EquipmentDatabaseMode.Inverters)
      {
        _equipmentIndexName = EquipmentName.InverterIndex;
        _equipmentDatabaseArchive = EquipmentName.InverterDatabaseArchive;
      }
      _localEquipmentIndexPath = System.IO.Path.Combine(_dataPath,_equipmentIndexName);
      // The application dispatcher runs the version comparison and message boxes, whatever thread
      // raises DownloadCompleted.
      _dispatcher = App.Current.Dispatcher;
    }

    public void TryUpdate()
    {
      if (LanlevioServer.IsAvailiable())
        DownloadEquipmentDataVersion();
    }

    private void EquipmentDataVersionDownloaded(DownloadDataViewModel.DownloadResult downloadVersionResult)
    {
      // Any non-Ok index download, including cancel or error, ends the update silently.
      if (DownloadDataViewModel.DownloadResult.ResultCode.Ok != downloadVersionResult.Result)
      {
        return;
      }

      // A missing or unreadable local or downloaded index throws inside the try, and the update is
      // silently skipped.
      EquipmentDataVersion localVersion;
      EquipmentDataVersion downloadedVersion;
      try
      {
        localVersion = GetEquipmentData(_localEquipmentIndexPath);
        downloadedVersion = GetEquipmentData(_tempPath + "\\" + _equipmentIndexName);
      }
      catch (Exception)
      {
        return;
      }
      // Proceeds only when the versions are compatible and the downloaded one is strictly greater;
      // an equal version stops here.
      if (!localVersion.IsCompatibility(downloadedVersion) || !downloadedVersion.IsGreater(localVersion))
      {
        return;
      }

      var result = MessageBox.Show(_mode == EquipmentDatabaseMode.Modules ? Locale.LoadString("PVA:Resources:IDS_DoYouWantToIntallEquipmentModuleData") : Locale.LoadString("PVA:Resources:IDS_DoYouWantToIntallEquipmentInverterData"),
        _mode == EquipmentDatabaseMode.Modules ? Locale.LoadString("PVA:Resources:IDS_NewEquipmentModuleDataAvailable") : Locale.LoadString("PVA:Resources:IDS_NewEquipmentInverterDataAvailable"), MessageBox.ButtonStyle.YesNo);
      if (!result)
      {
        return;
      }

      // Blocks until the progress dialog closes, then returns the archive download's result.
      var downloadResult = DownloadEquipmentData();

      if (DownloadDataViewModel.DownloadResult.ResultCode.Canceled == downloadResult.Result)
      {
        return;
      }
      if (DownloadDataViewModel.DownloadResult.ResultCode.Error == downloadResult.Result)
      {
        var message = _mode == EquipmentDatabaseMode.Modules ? Locale.LoadString("PVA:Resources:IDS_EquipmentModuleDataDownloadWebError") : Locale.LoadString("PVA:Resources:IDS_EquipmentInverterDataDownloadWebError");
        if (!string.IsNullOrEmpty(downloadResult.Description))
        {
          message += Environment.NewLine + downloadResult.Description;
        }
        MessageBox.Show(message, Locale.LoadString("PVA:Resources:IDS_Error"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
        return;
      }
      if (DownloadDataViewModel.DownloadResult.ResultCode.Ok == downloadResult.Result)
      {
        if (_mode == EquipmentDatabaseMode.Modules)
        {
          PvDesignTree.ViewModels.LoadModuleViewModel.Initialize();  
        }
        else
        {
          PvDesignTree.ViewModels.LoadInverterViewModel.Initialize();  
        }
        
        // Written after the archive succeeds, so a cancelled or failed download leaves the old
        // version in place and the next check offers it again.
        XmlSerializeHelper.WriteToXmlFile(_localEquipmentIndexPath, downloadedVersion);
        MessageBox.Show(_mode == EquipmentDatabaseMode.Modules ? Locale.LoadString("PVA:Resources:IDS_EquipmentModuleDataWasSuccessfullyInstalled") : Locale.LoadString("PVA:Resources:IDS_EquipmentInverterDataWasSuccessfullyInstalled"),
          Locale.LoadString("PVA:Resources:IDS_InstallSuccessful"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Information);
      }
    }

    private EquipmentDataVersion GetEquipmentData(string path)
    {
      return XmlSerializeHelper.ReadFromXmlFile<EquipmentDataVersion>(path);
    }

    private void DownloadEquipmentDataVersion()
    {
      // The handler removes itself on completion, so each TryUpdate call subscribes exactly once.
      _downloadDataViewModel.DownloadCompleted += EquipmentDataVersionFileDownloadCompleted;
      // Downlaod version file.
      _downloadDataViewModel.DownloadAsync(new Uri(LanlevioServer.EquipmentDataWEBUri, new Uri(_equipmentIndexName, UriKind.Relative)),_tempPath);
    }

    private DownloadDataViewModel.DownloadResult DownloadEquipmentData()
    {
      // Resets the progress left at its final value by the index download.
      _downloadDataViewModel.ProgressPercentage = 0;
      // Clears the index download's Ok, which a throwing ShowDialog would return as the archive's result.
      _downloadDataViewModel.ResultOfDownload = new DownloadDataViewModel.DownloadResult(DownloadDataViewModel.DownloadResult.ResultCode.Undefined);
      _downloadProgress = new DownloadProgress()
      {
        Title = _mode == EquipmentDatabaseMode.Modules ? ManagedLocale.Locale.LoadString("PVA:Resources:IDS_LoadingEquipmentModuleData") : ManagedLocale.Locale.LoadString("PVA:Resources:IDS_LoadingEquipmentInverterData"),
        CancelAbility = true,
        DataContext = _downloadDataViewModel
      };
      // Lets the view model end the modal ShowDialog below when the archive download finishes or
      // is cancelled.
      _downloadDataViewModel.CloseProgressDialog += CloseEquipmentDataFileDownloadDialog;
      // The archive goes straight into the data folder, not the temp folder.
      _downloadDataViewModel.DownloadAsync(new Uri(LanlevioServer.EquipmentDataWEBUri, new Uri(_equipmentDatabaseArchive, UriKind.Relative)), _dataPath);
      try
      {
        _downloadProgress.ShowDialog();
        _downloadProgress.Close();
      }
      catch (Exception)
      {
        // ShowDialog throws exception if the is no active window
      }
      return _downloadDataViewModel.ResultOfDownload;
    }

    private void EquipmentDataVersionFileDownloadCompleted(object sender, EventArgs e)
    {
      _downloadDataViewModel.DownloadCompleted -= EquipmentDataVersionFileDownloadCompleted;
      // Invoke waits for EquipmentDataVersionDownloaded to finish on the dispatcher thread,
      // including any dialogs it shows.
      _dispatcher.Invoke(new EquipmentDataVersionDownloadedEventHandler(EquipmentDataVersionDownloaded), (sender as DownloadDataViewModel).ResultOfDownload);
    }

    private void CloseEquipmentDataFileDownloadDialog(object sender, EventArgs e)
    {
      // Unsubscribes only when the sender is the view model, but closes the dialog in every case.
      if (sender is DownloadDataViewModel)
      {
        ((DownloadDataViewModel)sender).CloseProgressDialog -= CloseEquipmentDataFileDownloadDialog;
      }
      _downloadProgress.Close();
    }
  }
}
