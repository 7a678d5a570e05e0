using System;
using System.IO;
using System.Windows.Input;
using KivaCore.Model;
using Lanlevio.SchemaUtils;
using ManagedLocale;
using PVA.Controls;
using PVA.Project.Views;
using PVA.Utils;

namespace PVA.Project.ViewModels
{
    /// <summary>
    /// Wizard page of the site: the project file and notes, the location, elevation, the array's
    /// tilt and azimuth and the time zone. Location, elevation, tilt and azimuth start from the
    /// last project's values; the roof measurement tool can fill them in.
    /// </summary>
    public class ProjectSiteInfoWizardItemViewModel : ProjectWizardItemViewModel
    {
        #region Constants

        /// <summary>
        /// Digits kept in the fraction of a latitude or longitude.
        /// </summary>
        public const int LocationAccuracy = 6;

        // The page's fields in WizardError (SimpleValidationConverter's parameter).
        public const int FileNameField = 0;
        public const int LatitudeField = 1;
        public const int LongitudeField = 2;
        public const int ElevationField = 3;
        public const int TiltField = 4;
        public const int AzimuthField = 5;

        #endregion

        #region Members

        private readonly IDefaultValueService _defaultValueService;
        private string _fileName;
        private string _notes;
        private double? _latitude;
        private double? _longitude;
        private double? _elevation;
        private double? _tilt;
        private double? _azimuth;
        private TimeZoneInfo _timeZone = TimeZoneInfo.Local;
        private TimeSyncronizeViewModel _timeSyncronizeViewModel;
        /// <summary>
        /// The roof tool's state after its last OK, so that it opens on the same roof again.
        /// </summary>
        private string _roofStateXml;

        #endregion

        #region Constructor

        public ProjectSiteInfoWizardItemViewModel(IDefaultValueService defaultValueService)
        {
            _defaultValueService = defaultValueService;
            _latitude = defaultValueService.LastLatitude;
            _longitude = defaultValueService.LastLongitude;
            _elevation = defaultValueService.LastElevation;
            _tilt = defaultValueService.LastTilt;
            _azimuth = defaultValueService.LastAzimuth;
            RoofMeasureToolCommand = new DelegateCommand(ShowRoofMeasureTool, x => true);
            Validate();
        }

        #endregion

        #region Properties

        public override string Title
        {
            get { return Locale.LoadString("PVA:Resources:IDS_SiteInformation"); }
        }

        public override bool IsNextEnabled
        {
            get { return !WizardError.HasErrors; }
        }

        /// <summary>
        /// The full path of the new project file; its name is the site's name.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnFieldChanged("FileName");
            }
        }

        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                OnPropertyChanged("Notes");
            }
        }

        /// <summary>
        /// Degrees, north positive.
        /// </summary>
        public double? Latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
                OnFieldChanged("Latitude");
            }
        }

        /// <summary>
        /// Degrees, east positive.
        /// </summary>
        public double? Longitude
        {
            get { return _longitude; }
            set
            {
                _longitude = value;
                OnFieldChanged("Longitude");
            }
        }

        /// <summary>
        /// Meters above sea level.
        /// </summary>
        public double? Elevation
        {
            get { return _elevation; }
            set
            {
                _elevation = value;
                OnFieldChanged("Elevation");
            }
        }

        /// <summary>
        /// The array's slope from horizontal, 0 to 90 degrees.
        /// </summary>
        public double? Tilt
        {
            get { return _tilt; }
            set
            {
                _tilt = value;
                OnFieldChanged("Tilt");
            }
        }

        /// <summary>
        /// The direction the array faces, 0 to 360 degrees clockwise from north.
        /// </summary>
        public double? Azimuth
        {
            get { return _azimuth; }
            set
            {
                _azimuth = value;
                OnFieldChanged("Azimuth");
            }
        }

        /// <summary>
        /// The site's time zone: this computer's until one is picked through
        /// TimeSyncronizeViewModel.
        /// </summary>
        public TimeZoneInfo TimeZone
        {
            get { return _timeZone; }
            private set
            {
                _timeZone = value;
                OnPropertyChanged("TimeZone");
            }
        }

        /// <summary>
        /// The time zone picker, showing the current time at the site. Made when the page is
        /// shown, so that the open wizard owns its dialog.
        /// </summary>
        public TimeSyncronizeViewModel TimeSyncronizeViewModel
        {
            get
            {
                if (_timeSyncronizeViewModel == null)
                {
                    _timeSyncronizeViewModel = new TimeSyncronizeViewModel(DateTime.Now, OwnerWindowService.ProjectWizardWindow);
                    _timeSyncronizeViewModel.PropertyChanged += (sender, e) =>
                        {
                            if (e.PropertyName == "NewTimeZoneInfo")
                                TimeZone = _timeSyncronizeViewModel.NewTimeZoneInfo;
                        };
                }
                return _timeSyncronizeViewModel;
            }
        }

        public ICommand RoofMeasureToolCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// The site's values become the defaults of the next new project.
        /// </summary>
        public void SaveDefaults()
        {
            _defaultValueService.LastLatitude = Latitude;
            _defaultValueService.LastLongitude = Longitude;
            _defaultValueService.LastElevation = Elevation;
            _defaultValueService.LastTilt = Tilt;
            _defaultValueService.LastAzimuth = Azimuth;
            _defaultValueService.Save();
        }

        /// <summary>
        /// Takes the roof tool's result: the map's centre as the location (cut to
        /// LocationAccuracy), the roof's tilt and azimuth and the elevation found there.
        /// </summary>
        public void ApplyRoofMeasurement(RoofMeasurementToolStateType rmtState, CpfWrappedRectangleRoofResultsType rectRoofResults, double? elevation)
        {
            _roofStateXml = XmlSerializeHelper.SerializeToXml(rmtState);
            Latitude = TextBoxMaskBehavior.ReduceFloatPart(rmtState.MapView.CenterLocation.Latitude, LocationAccuracy);
            Longitude = TextBoxMaskBehavior.ReduceFloatPart(rmtState.MapView.CenterLocation.Longitude, LocationAccuracy);
            Elevation = elevation;
            Tilt = rectRoofResults.Tilt;
            Azimuth = rectRoofResults.Azimuth;
        }

        private void ShowRoofMeasureTool(object parameter)
        {
            RoofMeasureToolLoaderWindow window = new RoofMeasureToolLoaderWindow(_roofStateXml);
            if (window.ShowDialog() == true)
            {
                ApplyRoofMeasurement(window.RmtState, window.RectRoofResults, window.Elevation);
            }
        }

        private void OnFieldChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
            Validate();
        }

        /// <summary>
        /// Every field but the notes is needed: a rooted file path with a name, and the numbers
        /// within their ranges.
        /// </summary>
        private void Validate()
        {
            ProjectWizardError error = new ProjectWizardError();
            if (string.IsNullOrWhiteSpace(_fileName) || _fileName.IndexOfAny(Path.GetInvalidPathChars()) >= 0
                || !Path.IsPathRooted(_fileName) || Path.GetFileNameWithoutExtension(_fileName).Trim().Length == 0)
                error.SetInvalid(FileNameField);
            if (!IsInRange(_latitude, -90, 90))
                error.SetInvalid(LatitudeField);
            if (!IsInRange(_longitude, -180, 180))
                error.SetInvalid(LongitudeField);
            if (!_elevation.HasValue)
                error.SetInvalid(ElevationField);
            if (!IsInRange(_tilt, 0, 90))
                error.SetInvalid(TiltField);
            if (!IsInRange(_azimuth, 0, 360))
                error.SetInvalid(AzimuthField);
            WizardError = error;
            OnPropertyChanged("IsNextEnabled");
        }

        private static bool IsInRange(double? value, double min, double max)
        {
            return value.HasValue && value.Value >= min && value.Value <= max;
        }

        #endregion
    }
}
