/*
 * Steps the wizard through an ordered list of pages and decides which pages can be selected and
 * which of Back, Next and Finish apply. The constructor subscribes to each page's PropertyChanged.
 * When a page reports IsNextEnabled, UpdatePages recomputes every page's IsEnabled as a chain and
 * the three step flags are raised again. SelectedPage accepts only enabled pages, so reaching a
 * page depends on the pages before it allowing a move on.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using KivaCore.ViewModel;

namespace PVA.Project.ViewModels
{
    /// <summary>
    /// The wizard window's steps over its pages: Back, Next, and Finish on the last page. A page
    /// can be reached only while every page before it allows moving on.
    /// </summary>
    public class ProjectWizardViewModel : ViewModelBase
    {
        #region Members

        private readonly List<IProjectWizardItemViewModel> _pages;
        private IProjectWizardItemViewModel _selectedPage;

        #endregion

        #region Constructor

        public ProjectWizardViewModel(IEnumerable<IProjectWizardItemViewModel> pages)
        {
            // The sequence is copied to a list once; the indexer below needs at least one page, or
            // it throws.
            _pages = pages.ToList();
            foreach (IProjectWizardItemViewModel page in _pages)
            {
                page.PropertyChanged += PagePropertyChanged;
            }
            // This must run before the first selection, because the setter rejects pages whose
            // IsEnabled is false; the first page always comes out enabled.
            UpdatePages();
            SelectedPage = _pages[0];
        }

        #endregion

        #region Properties

        public IList<IProjectWizardItemViewModel> Pages
        {
            get { return _pages; }
        }

        /// <summary>
        /// The page shown; the page list selects it too, among the pages it can reach.
        /// </summary>
        public IProjectWizardItemViewModel SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                // A click in the page list on an unreachable page, or on the current one, leaves
                // the selection and the flags unchanged.
                if (value == null || value == _selectedPage || !value.IsEnabled)
                    return;
                if (_selectedPage != null)
                    _selectedPage.IsSelected = false;
                _selectedPage = value;
                _selectedPage.IsSelected = true;
                OnPropertyChanged("SelectedPage");
                OnStepsChanged();
            }
        }

        public bool CanMoveBack
        {
            get { return SelectedIndex > 0; }
        }

        public bool CanMoveNext
        {
            // With three pages, index 1 whose IsNextEnabled is true gives 1 < 2, so Next is
            // allowed; index 2 never allows it.
            get { return SelectedIndex < _pages.Count - 1 && _selectedPage.IsNextEnabled; }
        }

        public bool CanFinish
        {
            // The last page's own IsNextEnabled counts too, so Finish waits until every page,
            // including the last, allows moving on.
            get { return SelectedIndex == _pages.Count - 1 && _pages.All(x => x.IsNextEnabled); }
        }

        private int SelectedIndex
        {
            get { return _pages.IndexOf(_selectedPage); }
        }

        #endregion

        #region Methods

        public void MoveBack()
        {
            if (CanMoveBack)
                SelectedPage = _pages[SelectedIndex - 1];
        }

        public void MoveNext()
        {
            if (CanMoveNext)
                SelectedPage = _pages[SelectedIndex + 1];
        }

        private void PagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsNextEnabled")
            {
                UpdatePages();
                OnStepsChanged();
            }
        }

        private void UpdatePages()
        {
            bool reachable = true;
            foreach (IProjectWizardItemViewModel page in _pages)
            {
                page.IsEnabled = reachable;
                // Pages A (next true), B (next false) and C give A enabled, B enabled, C disabled.
                reachable = reachable && page.IsNextEnabled;
            }
        }

        private void OnStepsChanged()
        {
            OnPropertyChanged("CanMoveBack");
            OnPropertyChanged("CanMoveNext");
            OnPropertyChanged("CanFinish");
        }

        #endregion
    }
}
