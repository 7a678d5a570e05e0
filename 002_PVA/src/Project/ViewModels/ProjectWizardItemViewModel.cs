/*
 * Base view model for a project wizard page. Subclasses supply Title and may override
 * IsNextEnabled, which defaults to true. IsSelected, IsEnabled and WizardError raise a
 * property-change notification on every set, even when the value does not change.
 */
using KivaCore.ViewModel;

namespace PVA.Project.ViewModels
{
    public abstract class ProjectWizardItemViewModel : ViewModelBase, IProjectWizardItemViewModel
    {
        #region Members

        private bool _isSelected;
        /// <summary>
        /// Pages start enabled unless a caller turns them off.
        /// </summary>
        private bool _isEnabled = true;
        /// <summary>
        /// Starts as a fresh ProjectWizardError, so WizardError is non-null until a subclass
        /// assigns another value.
        /// </summary>
        private ProjectWizardError _wizardError = new ProjectWizardError();

        #endregion

        #region Properties

        public abstract string Title { get; }

        public virtual bool IsNextEnabled
        {
            get { return true; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public ProjectWizardError WizardError
        {
            get { return _wizardError; }
            protected set
            {
                _wizardError = value;
                OnPropertyChanged("WizardError");
            }
        }

        #endregion

        #region Constructor

        protected ProjectWizardItemViewModel()
        { }

        #endregion

    }
}
