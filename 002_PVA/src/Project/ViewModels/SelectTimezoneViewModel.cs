/*
 * Holds the time zone chosen in a picker, starting from the zone passed in, and lists the system's
 * zones to choose from.
 */
using System;
using System.Collections.ObjectModel;
using KivaCore.ViewModel;

namespace PVA.Project.ViewModels
{
    /// <summary>
    /// The time zone picker of SelectTimezoneWindow: the system's zones, one of them chosen.
    /// </summary>
    public class SelectTimezoneViewModel : ViewModelBase
    {
        private TimeZoneInfo _selectedTimeInfo;

        public SelectTimezoneViewModel(TimeZoneInfo timeZoneInfo)
        {
            _selectedTimeInfo = timeZoneInfo;
        }

        public ReadOnlyCollection<TimeZoneInfo> TimeZones
        {
            // The zone list is read from TimeZoneInfo on each get.
            get { return TimeZoneInfo.GetSystemTimeZones(); }
        }

        public TimeZoneInfo SelectedTimeInfo
        {
            get { return _selectedTimeInfo; }
            set
            {
                _selectedTimeInfo = value;
                OnPropertyChanged("SelectedTimeInfo");
            }
        }
    }
}
