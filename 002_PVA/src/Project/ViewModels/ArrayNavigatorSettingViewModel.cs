using KivaCore;
using KivaCore.ViewModel;

namespace PVA.Project.ViewModels
{
    /// <summary>
    /// The naming setting of the array navigator (ArrayNavigatorNamingWindow): nodes numbered
    /// (String 1, String 2) or lettered (String A, String B).
    /// </summary>
    public class ArrayNavigatorSettingViewModel : ViewModelBase
    {
        private ArrayNavigatorNamingConventionType _arrayNavigatorNamingConvention;

        public ArrayNavigatorSettingViewModel(ArrayNavigatorNamingConventionType arrayNavigatorNamingConvention)
        {
            _arrayNavigatorNamingConvention = arrayNavigatorNamingConvention;
        }

        public ArrayNavigatorNamingConventionType ArrayNavigatorNamingConvention
        {
            get { return _arrayNavigatorNamingConvention; }
            set
            {
                _arrayNavigatorNamingConvention = value;
                OnPropertyChanged("ArrayNavigatorNamingConvention");
                OnPropertyChanged("IsNumber");
                OnPropertyChanged("IsIndex");
            }
        }

        /// <summary>
        /// The two radio buttons: the one checked sets the convention.
        /// </summary>
        public bool IsNumber
        {
            get { return _arrayNavigatorNamingConvention == ArrayNavigatorNamingConventionType.Number; }
            set { if (value) ArrayNavigatorNamingConvention = ArrayNavigatorNamingConventionType.Number; }
        }

        public bool IsIndex
        {
            get { return _arrayNavigatorNamingConvention == ArrayNavigatorNamingConventionType.Index; }
            set { if (value) ArrayNavigatorNamingConvention = ArrayNavigatorNamingConventionType.Index; }
        }
    }
}
