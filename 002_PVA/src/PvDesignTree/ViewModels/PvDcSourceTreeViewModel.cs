using System;


namespace PVA.PvDesignTree.ViewModels
{
  /// <summary>
  /// represents the PvString/PvCombiner item on design tree
  /// </summary>
  public abstract class PvDcSourceTreeViewModel : HierarchicalItemViewModel, PVA.ViewModels.IMeasureStore
  {
    #region IMeasureStore Members
    /// <summary>
    /// Identifies this tree node for IMeasureStore.
    /// </summary>
    public abstract string NodeId { get; }
    #endregion

    protected PvDcSourceTreeViewModel(HierarchicalItemViewModel parentViewModel)
      : base(parentViewModel)
    {
    } 

    /// <summary>
    /// creates instance of pv dc source tree view model
    /// </summary>
    /// <param name="dcSourceViewModel">dc source view model that corresponds to new tree view model</param>
    /// <param name="pvDesignTreeViewModel">pv design tree</param>
    /// <param name="parentViewModel">parent view model</param>
    /// <returns></returns>
    public static PvDcSourceTreeViewModel Create(PVA.ViewModels.SchemaViewModels.PvDcSourceViewModel dcSourceViewModel,
                                                 PVA.Project.ViewModels.IPvDesignTreeViewModel pvDesignTreeViewModel,
                                                 HierarchicalItemViewModel parentViewModel)
    {
      // Picks the tree node type from the runtime type of the source. A source that is neither a
      // string nor a combiner throws ArgumentException, and so does a null source.
      if (dcSourceViewModel as PVA.ViewModels.SchemaViewModels.PvStringViewModel != null)
        return new PvStringTreeViewModel(dcSourceViewModel as PVA.ViewModels.SchemaViewModels.PvStringViewModel, pvDesignTreeViewModel, parentViewModel);

      if (dcSourceViewModel as PVA.ViewModels.SchemaViewModels.PvCombinerViewModel != null)
        return new PvCombinerTreeViewModel(dcSourceViewModel as PVA.ViewModels.SchemaViewModels.PvCombinerViewModel, pvDesignTreeViewModel, parentViewModel);

      throw new ArgumentException("CreateDcSourceViewModel gets wrong dcSource");
    }
  }
}
