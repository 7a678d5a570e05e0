/*
 * A view model that holds a date-time together with the time zone it is expressed in, starting
 * from the local zone. When the user picks a new zone in a modal selector, the stored time is
 * converted into that zone so that it still names the same instant. The string property combines
 * both for display and is refreshed whenever the time changes.
 */
using System;
using System.Linq;
using System.Windows;
using KivaCore.ViewModel;
using System.Windows.Input;
using System.Windows.Controls;
using KivaCore.Utils;
using PVA.Utils;
using PVA.Project.Views;

namespace PVA.Project.ViewModels
{
     public class TimeSyncronizeViewModel:ViewModelBase
    {
        public ICommand SelectTimezoneCommand { get; set; }

         private TimeZoneInfo _newTimeZoneInfo;
         private DateTime _dateTimeToUpdate;
         /// <summary>
         /// Owner for the time zone picker, so that the modal dialog stays on top of the calling
         /// window.
         /// </summary>
         private Window _parentOwner;
         public TimeSyncronizeViewModel(DateTime dateTime, Window parentOwner)
        {
            _parentOwner = parentOwner;
            _dateTimeToUpdate = dateTime;
            SelectTimezoneCommand = new PVA.Utils.DelegateCommand(SelectTimezone, x=>true);
            // The local zone is looked up in the system list by Id, so the held object is an entry
            // from that list; First throws if no entry has the local Id.
            _newTimeZoneInfo = TimeZoneInfo.GetSystemTimeZones().First(x => x.Id == TimeZoneInfo.Local.Id);
        }

         private void SelectTimezone(object obj)
         {
             SelectTimezoneWindow window = new SelectTimezoneWindow();
             SelectTimezoneViewModel vm = new SelectTimezoneViewModel(NewTimeZoneInfo);
             window.DataContext = vm;
             window.Owner = _parentOwner;
             if (window.ShowDialog() == true)
             {
                // The old zone must be captured before the property is overwritten, because the
                // conversion needs both the source zone and the target zone.
                var previousTimeZoneInfo = NewTimeZoneInfo;
                NewTimeZoneInfo = vm.SelectedTimeInfo; ;
                // Same instant in the new zone: for example, 10:00 in a UTC+1 zone becomes 12:00
                // in a UTC+3 zone. Assigning the time after the zone also raises the change for
                // the display string, which the NewTimeZoneInfo setter does not.
                DateTimeToUpdate = TimeZoneInfo.ConvertTime(DateTimeToUpdate, previousTimeZoneInfo, NewTimeZoneInfo);
             }             
         }

         
         public TimeZoneInfo NewTimeZoneInfo
         {
             get { return _newTimeZoneInfo; }
             set {
                 _newTimeZoneInfo = value;
                 OnPropertyChanged("NewTimeZoneInfo");
             }
         }

         public DateTime DateTimeToUpdate
         {
             get { return _dateTimeToUpdate; }
             set
             {
                 _dateTimeToUpdate = value;
                 OnPropertyChanged("DateTimeToUpdate");
                 // The display string is computed from this value, so bindings to it are told to
                 // refresh as well.
                 OnPropertyChanged("DateTimeToUpdateString");
             }
         }

         public string DateTimeToUpdateString
         {
             get
             {
                 // Month/day/year and 24-hour time without seconds, followed by the zone's display
                 // name.
                 return string.Format("{0:M/d/yyyy HH:mm} {1}", DateTimeToUpdate, NewTimeZoneInfo.DisplayName);
             }
         }
    }
}
