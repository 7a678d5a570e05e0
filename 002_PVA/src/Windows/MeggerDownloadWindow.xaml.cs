/*
 * Dialog that picks a serial port, downloads megger data from it on a background worker and then
 * closes with a result. A MeggerDownload object does the transfer, and each change of its
 * CurrentState updates Status and IsDownloading. The window's own properties notify the bound XAML
 * through PropertyChanged. Download stays disabled until the worker completes. Reaching Done sets
 * DialogResult true, after which the caller reads the data with GetMeggerData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows;
using KivaCore.Equipment.Megger;
using KivaCore.Equipment.Ports;

namespace PVA.Windows
{
	public partial class MeggerDownloadWindow : INotifyPropertyChanged
	{
		#region Private members

		private readonly MeggerDownload _meggerDownload = new MeggerDownload();

		/// <summary>
		/// Text shown in Status for each download state; a state without an entry here would make
		/// the lookup in OnMeggerDownloadPropertyChanged throw KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<MeggerDownload.State, string> _statesStrings =
			new Dictionary<MeggerDownload.State, string>
			{
				{ MeggerDownload.State.Idle, String.Empty },
				{ MeggerDownload.State.OpeningPort, ManagedLocale.Locale.LoadString("PVA:Resources:IDS_OpeningPort") },
				{ MeggerDownload.State.CouldNotOpenPort, ManagedLocale.Locale.LoadString("PVA:Resources:IDS_CouldNotOpenPort") },
				{ MeggerDownload.State.Connecting, ManagedLocale.Locale.LoadString("PVA:Resources:IDS_Connecting") },
				{ MeggerDownload.State.CouldNotConnect, ManagedLocale.Locale.LoadString("PVA:Resources:IDS_CouldNotConnect") },
				{ MeggerDownload.State.DownLoading, ManagedLocale.Locale.LoadString("PVA:Resources:IDS_Downloading") },
				{ MeggerDownload.State.CouldNotDownload, ManagedLocale.Locale.LoadString("PVA:Resources:IDS_CouldNotDownload") },
				{ MeggerDownload.State.Done, ManagedLocale.Locale.LoadString("PVA:Resources:IDS_Done") },
				{ MeggerDownload.State.Cancelled, ManagedLocale.Locale.LoadString("PVA:Resources:IDS_Cancelled") },
				{ MeggerDownload.State.Finishing, ManagedLocale.Locale.LoadString("PVA:Resources:IDS_Finishing") }
			};

		private PropertyChangedEventHandler _propertyChangedHandlers;

		private string _portName;
		private string[] _availablePorts;
		private bool _showOnlyCompatiblePorts;

		private bool _isDownloadEnabled;
		private bool _isDownloading;
		private BackgroundWorker _worker;

		private string _status;

		#endregion

		public MeggerDownloadWindow()
		{
			_meggerDownload.PropertyChanged += OnMeggerDownloadPropertyChanged;

			// Start from the port saved by the last download. If it is among ports with a megger,
			// that list is shown and the compatible filter is on. If it is only among all ports,
			// the full list is shown with the filter off. If it is in neither, the compatible list
			// is shown.
			PortName = App.Current.RegistrySettings.MeggerPort;
			var selected = GetPortsList(true);
			if (Array.Exists(selected, port => port == PortName))
			{
				AvailablePorts = selected;
			}
			else
			{
				var all = GetPortsList(false);
				AvailablePorts = Array.Exists(all, port => port == PortName) ? all : selected;
			}
			// Reference comparison, true only when the compatible array was kept; setting the flag
			// true also re-enumerates the compatible ports, replacing that array.
			ShowOnlyCompatiblePorts = AvailablePorts == selected;

			InitializeComponent();
		}

		public MeggerData GetMeggerData()
		{
			// Null unless the last download reached Done.
			return _meggerDownload.CurrentState == MeggerDownload.State.Done ?
				_meggerDownload.GetDownloadedData() : null;
		}

		public string PortName
		{
			get { return _portName; }
			set
			{
				_portName = value;
				OnPropertyChanged("PortName");
				// Download is possible only when a port is chosen; this setter raises PortName
				// even for an unchanged value.
				IsDownloadEnabled = !String.IsNullOrEmpty(_portName);
			}
		}

		public bool IsDownloadEnabled
		{
			get { return _isDownloadEnabled; }
			set
			{
				if (IsDownloadEnabled == value)
					return;
				_isDownloadEnabled = value;
				OnPropertyChanged("IsDownloadEnabled");
			}
		}

		public bool IsDownloading
		{
			get { return _isDownloading; }
			set
			{
				if (_isDownloading == value)
					return;
				_isDownloading = value;
				OnPropertyChanged("IsDownloading");
			}
		}

		public string[] AvailablePorts
		{
			get { return _availablePorts; }
			set
			{
				if (value == _availablePorts)
					return;
				_availablePorts = value;
				OnPropertyChanged("AvailablePorts");
			}
		}

		public bool ShowOnlyCompatiblePorts
		{
			get { return _showOnlyCompatiblePorts; }
			set
			{
				if (value == _showOnlyCompatiblePorts)
					return;
				_showOnlyCompatiblePorts = value;
				// The list is rebuilt from the matching enumerator each time the flag changes.
				AvailablePorts = GetPortsList(value);
				OnPropertyChanged("ShowOnlyCompatiblePorts");
			}
		}

		public string Status
		{
			get { return _status; }
			set
			{
				if (_status == value)
					return;
				_status = value;
				OnPropertyChanged("Status");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChangedHandlers += value; }
			remove { _propertyChangedHandlers -= value; }
		}

		public void OnPropertyChanged(string name)
		{
			if (_propertyChangedHandlers != null)
			{
				_propertyChangedHandlers(this, new PropertyChangedEventArgs(name));
			}
		}

		private void OnMeggerDownloadPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CurrentState")
			{
				var currentState = _meggerDownload.CurrentState;
				Status = _statesStrings[currentState];
				// Only the three active states count as downloading; Finishing, Done and the
				// failure states do not.
				IsDownloading = (currentState == MeggerDownload.State.OpeningPort ||
					currentState == MeggerDownload.State.Connecting ||
					currentState == MeggerDownload.State.DownLoading);
			}
		}

		private void DownloadClick(object sender, RoutedEventArgs e)
		{
			// The port is read once and saved to the registry settings, so the worker uses the
			// value chosen at click time.
			var portName = PortName; App.Current.RegistrySettings.MeggerPort = portName;

			_worker = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = true };
			// The callback lets the download poll CancellationPending, which CancelClick sets.
			_worker.DoWork += (o, args) => _meggerDownload.Download(portName, () => _worker.CancellationPending);
			_worker.RunWorkerCompleted += (o, args) =>
			{
				// Any end state re-enables Download, but only Done or Cancelled also close the
				// dialog; after a failure the window stays open showing the error status.
				IsDownloadEnabled = true;
				if (_meggerDownload.CurrentState == MeggerDownload.State.Done)
					DialogResult = true;
				if (_meggerDownload.CurrentState == MeggerDownload.State.Cancelled)
					DialogResult = false;
			};
			IsDownloadEnabled = false;
			_worker.RunWorkerAsync();
		}

		private void CancelClick(object sender, RoutedEventArgs e)
		{
			// With no download running, Cancel just closes the dialog; otherwise it only requests
			// cancellation, and the completion handler closes the dialog if the state becomes
			// Cancelled.
			if (_worker == null || _worker.IsBusy == false)
			{
				DialogResult = false;
				return;
			}

			_worker.CancelAsync();			
		}

		/// <param name="compatible">
		/// Only those ports will be returned that have any meggers attached (at least one, any);
		/// otherwise just the list of all available ports will be returned.
		/// </param>
		private string[] GetPortsList(bool compatible)
		{
			return !compatible ? new SerialPortsEnumerator().GetPortNames() : new MeggerPortsEnumerator().GetPortNames();
		}
	}
}
