namespace PVA.PvDesignTree.ViewModels
{
    /// <summary>
    /// A place in the design tree, as measurements keep it.
    /// </summary>
    public interface INodePath
    {
        /// <summary>
        /// The 1-based places of the node and its parents, from the system down, joined by dashes
        /// (e.g. "1-2-1-1-3"); a parent's path is a prefix of its children's.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// The node's 1-based place among its parent's children.
        /// </summary>
        int Index1 { get; }
    }
}
