using System.ComponentModel;

namespace PVA.Project.ViewModels
{
    /// <summary>
    /// A page of the project wizard, as the wizard window shows and steps through it.
    /// </summary>
    public interface IProjectWizardItemViewModel : INotifyPropertyChanged
    {
        string Title { get; }

        /// <summary>
        /// The page's input allows moving on to the next page (or finishing on the last one).
        /// </summary>
        bool IsNextEnabled { get; }

        /// <summary>
        /// The page is the one shown.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// The page can be reached: every page before it allows moving on.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Which of the page's fields hold invalid input.
        /// </summary>
        ProjectWizardError WizardError { get; }
    }
}
