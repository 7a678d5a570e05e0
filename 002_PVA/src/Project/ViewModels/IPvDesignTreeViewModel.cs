using PVA.ViewModels.SchemaViewModels;

namespace PVA.Project.ViewModels
{
    /// <summary>
    /// What the nodes of the design tree need from the view model that owns the tree.
    /// </summary>
    public interface IPvDesignTreeViewModel
    {
        PvDesignViewModel PvDesignViewModel { get; }

        /// <summary>
        /// Strings show their modules as children.
        /// </summary>
        bool ShowModules { get; }

        /// <summary>
        /// The DC inputs are shown as a level of the tree.
        /// </summary>
        bool IsShowDcInputEnabled { get; }

        PvInverterDefinitionViewModel GetInverterDefinition(string id);

        /// <summary>
        /// Changes the model of the selected inverter.
        /// </summary>
        void ChangeInverterDefinition();

        bool CanExecuteChangeInverter(object obj);
    }
}
