namespace PVA.ViewModels
{
    /// <summary>
    /// A design node measurements can be assigned to (string, combiner, module).
    /// </summary>
    public interface IMeasureStore
    {
        /// <summary>
        /// The node's id, kept in the project file; measurements are stored under it.
        /// </summary>
        string NodeId { get; }
    }
}
