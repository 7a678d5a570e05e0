/*
 * A progress dialog for a download that hides the OK button and uses the visibility of its button
 * strip to mean whether the user may cancel. Closing it while the bound view model is busy asks
 * the download to cancel and keeps the window open.
 */
using System.Windows;
using PVA.Controls;

namespace PVA
{
    public partial class DownloadProgress : Window
    {
        #region Construct/Init
        public DownloadProgress()
        {          
            InitializeComponent();
            // Only the cancel side of the standard button strip applies to a progress dialog, so
            // the OK button is hidden once at construction.
            mStdDlgBtns.OkBtn.Visibility = Visibility.Collapsed;

            //by default progress can be cancelled
            CancelAbility = true;
        }
        #endregion

        #region Properties
        public bool CancelAbility
        {
            get
            {
                // No separate flag is stored: hiding the whole button strip is what turns
                // cancelling off, so the getter reads that visibility back.
                return (mStdDlgBtns.Visibility == Visibility.Visible);
            }
            set
            {
                mStdDlgBtns.Visibility = (value == true) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// The DataContext is cast to DownloadDataViewModel and dereferenced with no check, so the
        /// dialog must be shown with that view model bound.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            DownloadDataViewModel vm = this.DataContext as DownloadDataViewModel;
            if(vm.IsBusy)
            {
                vm.CancelDownload();
                // While busy, a close request only asks for cancellation and the window stays
                // open; a later close once IsBusy is false goes through to the base class.
                e.Cancel = true;
            }
            else
            {
                base.OnClosing(e);
            }
        }
    }
}
