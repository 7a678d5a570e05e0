namespace PVA.ViewModels.SchemaViewModels
{
    /// <summary>
    /// A node of the design tree with wire properties. A node without its own inherits its
    /// parent's; the design is the root.
    /// </summary>
    public interface ISystemNodeViewModel
    {
        int WireLength { get; set; }

        int WireGauge { get; set; }

        bool WirePropertiesInherited { get; }

        /// <summary>
        /// Makes every node below inherit again, and this one too when resetSelf is true.
        /// </summary>
        void DefaultWirePropsOnChildren(bool resetSelf);

        /// <summary>
        /// True when every node below has the same wire properties as its parent (and this one as
        /// its own parent, when includeParentCheck is true).
        /// </summary>
        bool DoAllChildrenHaveSameWireProperties(bool includeParentCheck);
    }
}
