using KivaCore.PvEquipmentDatabase;

namespace PVA.PvDesignTree
{
    /// <summary>
    /// A module picker that holds the custom module chosen from a file.
    /// </summary>
    public interface ICustomModel
    {
        ModuleDefinition SelectedCustomDefinition { get; set; }
    }
}
