using PVA.ViewModels.SchemaViewModels;

namespace PVA.PvDesignTree.ViewModels
{
    /// <summary>
    /// A tree node that holds strings and combiners (a DC input or a combiner). Edits go to the
    /// design; the node's children follow.
    /// </summary>
    public interface IDcSourceContainer
    {
        void Add(PvStringViewModel pvStringViewModel);

        void Add(PvCombinerViewModel pvCombinerViewModel);

        void Remove(PvDcSourceViewModel dcSourceViewModel);
    }
}
