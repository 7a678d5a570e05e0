using System.Windows;
using System.Windows.Input;
using PVA.Controls;
using PVA.Project.ViewModels;
using PVA.PvDesignTree.ViewModels;
using System.Windows.Controls;

namespace PVA.Project.Views
{
    /// <summary>
    /// Interaction logic for LoadMeasurementWindow.xaml
    /// </summary>
    public partial class LoadMeasurementWindow : ManualCloseFrameWindow
    {
        #region Membership

        /// <summary>
        /// Set false after the first Loaded call, which lets later showings re-run Init from
        /// IsVisibleChanged instead.
        /// </summary>
        private bool _firstTimeLoading = true;

        #endregion

        #region Constructor

        public LoadMeasurementWindow(bool manualClose)
            : base (manualClose)
        {
            InitializeComponent();
            // Registered after the base constructor's handler, so IsOk is reset before this
            // handler runs on each showing.
            IsVisibleChanged += LoadMeasurementWindow_IsVisibleChanged;
            Loaded += LoadMeasurementWindow_Loaded;
        }


        #endregion

        #region Loaded event

        private void LoadMeasurementWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_firstTimeLoading)
            {
                // Assumes DataContext is a LoadMeasurementViewModel before the window loads;
                // otherwise this throws.
                LoadMeasurementViewModel model = DataContext as LoadMeasurementViewModel;
                model.Init(ui_selectMeasurement1List.SelectedItems, ui_selectMeasurement2List.SelectedItems);
                _firstTimeLoading = false;
            }
        }

        private void LoadMeasurementWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Forces a layout pass with the current size before Init, so the list selection
                // can be applied against real dimensions.
                Arrange(new Rect(0, 0, ActualWidth, ActualHeight));

                // Without the following code, the first selected items will not be shown as selected when windows shows
                // At beginning, the window size is zero and is calculated with tiny size and is shown incorrectly
                // Window gets another arrangement after the window is popped up, our arrangement above is not enough
                // The following code is called after window is popped up again so it shows the selection correctly
                if (!_firstTimeLoading)
                {
                    LoadMeasurementViewModel model = DataContext as LoadMeasurementViewModel;
                    model.Init(ui_selectMeasurement1List.SelectedItems, ui_selectMeasurement2List.SelectedItems);
                }
            }
        }

        #endregion
        #region Private Methods

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Setting DialogResult closes a modal dialog; in manual-close mode that close is cancelled
        /// and the window is hidden instead.
        /// </summary>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            IsOk = true;
            DialogResult = true;
        }

        private void ListView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadMeasurementViewModel model = DataContext as LoadMeasurementViewModel;
            if (model == null)
                return;
            model.MeasSelectionChanged();
        }

        private void ListView2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadMeasurementViewModel model = DataContext as LoadMeasurementViewModel;
            if (model == null)
                return;
            model.MeasSelectionChanged();
        }

        private void ui_pvDesignTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The lists exist once Init has run on Loaded.
            LoadMeasurementViewModel model = DataContext as LoadMeasurementViewModel;
            if (model != null && model.AllMeasurements != null && e.NewValue != null)
                model.SelectedItem = e.NewValue as HierarchicalItemViewModel;
        }

        private void ui_selectMeasurement1List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Unlike the selection handlers, there is no null check here, so a missing view model
            // throws.
            LoadMeasurementViewModel model = DataContext as LoadMeasurementViewModel;

            if (model.LoadSelectedMeas1Item())
            {
                IsOk = true;
                DialogResult = true;
            }

        }

        private void ui_selectMeasurement2List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            LoadMeasurementViewModel model = DataContext as LoadMeasurementViewModel;

            if (model.LoadSelectedMeas2Item())
            {
                IsOk = true;
                DialogResult = true;
            }
        }
        #endregion
    }
}
