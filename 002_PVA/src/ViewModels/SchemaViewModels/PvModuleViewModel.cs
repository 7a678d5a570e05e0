/*
 * Wraps a schema module record for editing, ensures the record carries a node id when constructed,
 * and exposes its module id reference. Wire length and gauge are always read from the parent node,
 * writes to them are ignored, and the wire-property hooks report inherited and uniform values
 * without doing any work.
 */
using KivaCore.ViewModel;
using Lanlevio.SchemaUtils;

namespace PVA.ViewModels.SchemaViewModels
{
  public class PvModuleViewModel : ViewModelBase, IMeasureStore, ISystemNodeViewModel
  {
	private PvModuleType _pvModuleType;
	private ISystemNodeViewModel _parent;

	public PvModuleViewModel( PvModuleType pvModuleType, ISystemNodeViewModel parent )
	{
	  _parent = parent;
	  _pvModuleType = pvModuleType;
	  // The result is written back into AnyAttr, so the wrapped record itself carries the node id
	  // that NodeId later reads.
	  _pvModuleType.AnyAttr = PVA.Project.PvDesignNodeIdGenerator.EnsureNodeId( _pvModuleType.AnyAttr );
	}

	/// <summary>
	/// A new module of the given definition in the given string.
	/// </summary>
	public PvModuleViewModel( string moduleId, ISystemNodeViewModel parent )
	  : this( new PvModuleType(), parent )
	{
	  this._pvModuleType.idref = moduleId;
	}

	public string ModuleId
	{
	  get { return _pvModuleType.idref; }
	  set
	  {
		_pvModuleType.idref = value;
		OnPropertyChanged( "ModuleId" );
	  }
	}

	public string NodeId
	{
	  get { return PVA.Project.PvDesignNodeIdGenerator.GetStringNodeId( _pvModuleType.AnyAttr ); }
	}

	public PvModuleType ToPvModuleType()
	{
	  return _pvModuleType;
	}

	public int WireLength
	{
	  get { return _parent.WireLength; }
	  set { }
	}

	public int WireGauge
	{
	  get { return _parent.WireGauge; }
	  set { }
	}

	public bool WirePropertiesInherited
	{
	  get { return true; }
	}

	public void DefaultWirePropsOnChildren( bool resetSelf )
	{
	}

	public bool DoAllChildrenHaveSameWireProperties( bool includeParentCheck )
	{
	  return true;
	}
  }
}
