using System;
using System.Windows;
using ManagedLocale;
using Microsoft.Win32;
using PVA.Controls;
using PVA.Project.ViewModels;

namespace PVA.Project.Views
{
    /// <summary>
    /// The project wizard (DataContext ProjectWizardViewModel). While it is open it is the owner
    /// of the dialogs its pages open (OwnerWindowService.ProjectWizardWindow); Finish closes it
    /// with true.
    /// </summary>
    public partial class ProjectWizardWindow : FrameWindow
    {
        /// <summary>
        /// The extension the Browse dialog gives the project file.
        /// </summary>
        private const string ProjectFileExtension = ".pvaproj";

        public ProjectWizardWindow(ProjectWizardViewModel viewModel)
            : base(false)
        {
            InitializeComponent();
            DataContext = viewModel;
            OwnerWindowService.ProjectWizardWindow = this;
        }

        private ProjectWizardViewModel ViewModel
        {
            get { return (ProjectWizardViewModel)DataContext; }
        }

        protected override void OnClosed(EventArgs e)
        {
            // A closed window can't be an owner any more.
            OwnerWindowService.ProjectWizardWindow = null;
            base.OnClosed(e);
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            ViewModel.MoveBack();
        }

        private void NextClick(object sender, RoutedEventArgs e)
        {
            ViewModel.MoveNext();
        }

        private void FinishClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.CanFinish)
                DialogResult = true;
        }

        /// <summary>
        /// Picks the site page's project file.
        /// </summary>
        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            var siteInfo = (ProjectSiteInfoWizardItemViewModel)((FrameworkElement)sender).DataContext;
            var dialog = new SaveFileDialog
                             {
                                 Filter = Locale.FormatString("PVA:Resources:IDS_ProjectFilesFilter", new object[] { "*" + ProjectFileExtension }) + "|*" + ProjectFileExtension,
                                 DefaultExt = ProjectFileExtension,
                                 FileName = siteInfo.WizardError.IsValid(ProjectSiteInfoWizardItemViewModel.FileNameField) ? siteInfo.FileName : ""
                             };
            if (dialog.ShowDialog(this) == true)
                siteInfo.FileName = dialog.FileName;
        }
    }
}
