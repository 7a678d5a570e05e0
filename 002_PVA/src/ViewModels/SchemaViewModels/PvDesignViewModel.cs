/*
 * Wraps a PvDesignType model for editing. The constructor builds view models from the model's
 * lists: layout planes keyed by id, inverters, inverter definitions and the first module
 * definition. It also reads the naming convention and comment from the model's extra attributes.
 * ToPvDesignType writes everything back into the same model object and returns it. Inverter
 * definitions are shared by Id, added only when absent and removed only when no inverter's Id
 * matches. Wire settings are read and written directly on the model and pushed down to every
 * inverter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using KivaCore.Utils;
using Lanlevio.SchemaUtils;
using KivaCore;
using System;
using KivaCore.PvEquipmentDatabase;
using KivaCore.ViewModel;
using System.Linq;

namespace PVA.ViewModels.SchemaViewModels
{
  public class PvDesignViewModel : ViewModelBase, ISystemNodeViewModel
  {
    public const string ArrayNavigatorNameConventionAttributeName = "arrayNavigatorNameConvention";
    private readonly PvDesignType _pvDesign;
    private PvModuleDefinitionViewModel _moduleDefinition;
    private ArrayNavigatorNamingConventionType _arrayNavigatorNamingConvention;
    private string _commentAttribute;

    public PvDesignViewModel(PvDesignType pvDesign, ModuleDefinition kivaModuleDefinition)
    {
      _pvDesign = pvDesign;
      PvLayoutPlanes = new Dictionary<string, PvLayoutPlaneViewModel>();
      if (null != _pvDesign.LayoutPlanes)
      {
        foreach (PolygonPlaneType pvLayoutPlane in _pvDesign.LayoutPlanes)
        {
          // Dictionary.Add throws ArgumentException on a duplicate key, so layout plane ids must
          // be unique in the model.
          PvLayoutPlanes.Add(pvLayoutPlane.id, new PvLayoutPlaneViewModel(pvLayoutPlane));
        }
      }

      PvInverters = new ObservableCollection<PvInverterViewModel>();
      if (null != _pvDesign.Inverters)
      {
        foreach (PvInverterType pvInverter in _pvDesign.Inverters)
        {
          // Passes this design so each inverter view model can reach back to it.
          PvInverters.Add(new PvInverterViewModel(pvInverter, this));
        }
      }
      InverterDefinitions = new ObservableCollection<PvInverterDefinitionViewModel>();
      if (null != _pvDesign.InverterDefinitions)
      {
        foreach (PvInverterDefinitionType pvInverterDefinition in _pvDesign.InverterDefinitions)
        {
          InverterDefinitions.Add(new PvInverterDefinitionViewModel(pvInverterDefinition));
        }
      }

      if (null != _pvDesign.ModuleDefinitions && _pvDesign.ModuleDefinitions.Count > 0)
      {
        // Only the first module definition is wrapped; ToPvDesignType writes back a list holding
        // just this one.
        ModuleDefinition = new PvModuleDefinitionViewModel(_pvDesign.ModuleDefinitions[0], kivaModuleDefinition);
      }

      string narAttr = KivaCore.Utils.Utils.GetAttribute(_pvDesign.AnyAttr, PvDesignViewModel.ArrayNavigatorNameConventionAttributeName);
      ArrayNavigatorNamingConventionType arrayNavigatorNamingConventionType;
      // Takes the attribute only when it is non-empty and parses as an enum member name or number;
      // otherwise the convention keeps the enum's default value.
      if (!string.IsNullOrEmpty(narAttr) && Enum.TryParse(narAttr, out arrayNavigatorNamingConventionType))
      {
        this.ArrayNavigatorNamingConvention = arrayNavigatorNamingConventionType;
      }

      //Comment
      _commentAttribute = KivaCore.Utils.Utils.GetAttribute(_pvDesign.AnyAttr, "comment");
    }

    public PvModuleDefinitionViewModel ModuleDefinition
    {
      get { return _moduleDefinition; }
      set
      {
        _moduleDefinition = value;
        OnPropertyChanged("ModuleDefinition"); 
      }
    }

    public ArrayNavigatorNamingConventionType ArrayNavigatorNamingConvention
    {
      get { return _arrayNavigatorNamingConvention; }
      set { _arrayNavigatorNamingConvention = value; OnPropertyChanged("ArrayNavigatorNamingConvention"); }
    }

    public string Comment
    {
      get { return _commentAttribute; }
      set { _commentAttribute = value; OnPropertyChanged("Comment"); }
    }

    public ObservableCollection<PvInverterDefinitionViewModel> InverterDefinitions { get; set; }

    public ObservableCollection<PvInverterViewModel> PvInverters { get; set; }

    public Dictionary<string, PvLayoutPlaneViewModel> PvLayoutPlanes { get; set; }

    /// <summary>
    /// Returns the same _pvDesign instance held since construction, with its lists rebuilt from the
    /// view models. Empty layout plane and inverter definition collections become null rather than
    /// empty lists.
    /// </summary>
    public PvDesignType ToPvDesignType()
    {
      if (PvLayoutPlanes.Count == 0)
      {
        _pvDesign.LayoutPlanes = null;
      }
      else
      {
        _pvDesign.LayoutPlanes = new List<PolygonPlaneType>();
        foreach (KeyValuePair<string, PvLayoutPlaneViewModel> pair in PvLayoutPlanes)
        {
          _pvDesign.LayoutPlanes.Add(pair.Value.ToPolygonPlaneType());
        }
      }
      if (null == ModuleDefinition)
      {
        _pvDesign.ModuleDefinitions = null;
      }
      else
      {
        _pvDesign.ModuleDefinitions = new List<PvModuleDefinitionType>();
        _pvDesign.ModuleDefinitions.Add(ModuleDefinition.ToPvModuleDefinitionType());
      }

      if (InverterDefinitions.Count == 0)
      {
        _pvDesign.InverterDefinitions = null;
      }
      else
      {
        _pvDesign.InverterDefinitions = new List<PvInverterDefinitionType>();
        foreach (PvInverterDefinitionViewModel inverterDefinition in InverterDefinitions)
        {
          _pvDesign.InverterDefinitions.Add(inverterDefinition.ToPvInverterDefinitionType());
        }
      }

      // Only a null collection gives null here; an empty PvInverters produces an empty list.
      if (PvInverters == null)
      {
        _pvDesign.Inverters = null;
      }
      else
      {
        _pvDesign.Inverters = new List<PvInverterType>();
        foreach (PvInverterViewModel inverter in PvInverters)
        {
          _pvDesign.Inverters.Add(inverter.ToPvInverterType());
        }
      }
      // Written on every save, even at the enum default, using the member name from ToString.
      _pvDesign.AnyAttr = KivaCore.Utils.Utils.GetNewAttributeList(_pvDesign.AnyAttr, PvDesignViewModel.ArrayNavigatorNameConventionAttributeName, ArrayNavigatorNamingConvention.ToString());

      //Comment
      _pvDesign.AnyAttr = KivaCore.Utils.Utils.GetNewAttributeList(_pvDesign.AnyAttr, "comment", _commentAttribute);

      return _pvDesign;
    }

    /// <summary>
    /// Registers the definition before adding the inverter; if a definition with the same Id
    /// already exists, that one stays and the argument is not added.
    /// </summary>
    public PvInverterViewModel AddInverter(PvInverterDefinitionViewModel inverterDefinition)
    {
      var pvInverterViewModel = new PvInverterViewModel(inverterDefinition, this);
      AddInverterDefinition(inverterDefinition);
      PvInverters.Add(pvInverterViewModel);
      return pvInverterViewModel;
    }

    public void DeleteInverter(PvInverterViewModel inverter)
    {
      // Must come before the delete: DeleteInverterDefinition keeps a definition while any
      // inverter has its Id, and this inverter would still match.
      PvInverters.Remove(inverter);
      DeleteInverterDefinition(inverter.Id);
    }

    /// <summary>
    /// Sets the design-level definition, then rewrites ModuleId on every module reachable through
    /// inverters, power point trackers, DC inputs and DC sources.
    /// </summary>
    public void ChangeModuleDefinition(PvModuleDefinitionViewModel pvModuleDefinitionViewModel)
    {
      ModuleDefinition = pvModuleDefinitionViewModel;
      foreach (PvInverterViewModel pvInverterViewModel in PvInverters)
      {
        foreach (PvPowerPointTrackerViewModel pvPptViewModel in pvInverterViewModel.PowerPointTrackers)
        {
          foreach (PvInverterDcInputViewModel pvInverterDcInputViewModel in pvPptViewModel.DcInputs)
          {
            foreach (PvDcSourceViewModel dcSource in pvInverterDcInputViewModel.DcSources)
            {
              ChangeModuleDefinition(dcSource, pvModuleDefinitionViewModel);
            }
          }
        }
      } 
    }

    /// <summary>
    /// Strings get every module's ModuleId set; combiners recurse into their child sources, so
    /// nested combiners are covered at any depth. Sources of other types are left alone.
    /// </summary>
    public void ChangeModuleDefinition(PvDcSourceViewModel pvDcSourceViewModel, PvModuleDefinitionViewModel pvModuleDefinitionViewModel)
    {
      if (pvDcSourceViewModel as PvStringViewModel != null)
      {
        foreach (PvModuleViewModel pvModule in (pvDcSourceViewModel as PvStringViewModel).PvModules)
        {
          pvModule.ModuleId = pvModuleDefinitionViewModel.Id;
        }
      }

      if (pvDcSourceViewModel as PvCombinerViewModel != null)
      {
        foreach (PvDcSourceViewModel childPvDcSource in (pvDcSourceViewModel as PvCombinerViewModel).DcSources)
        {
          ChangeModuleDefinition(childPvDcSource, pvModuleDefinitionViewModel);
        }
      }
    }

    /// <summary>
    /// Returns true at the first string holding at least one module; false when there are no
    /// inverters.
    /// </summary>
    public bool IsThereAtLeastOneModule()
    {
      foreach (PvInverterViewModel pvInverterViewModel in PvInverters)
      {
        foreach (PvPowerPointTrackerViewModel pvPptViewModel in pvInverterViewModel.PowerPointTrackers)
        {
          foreach (PvInverterDcInputViewModel pvInverterDcInputViewModel in pvPptViewModel.DcInputs)
          {
            if (IsThereAtLeastOneModule(pvInverterDcInputViewModel.DcSources))
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// An empty collection, or combiners containing only empty strings, yields false.
    /// </summary>
    public bool IsThereAtLeastOneModule(ObservableCollection<PvDcSourceViewModel> dcSources)
    {
      foreach (PvDcSourceViewModel dcSource in dcSources)
      {
        if (dcSource as PvStringViewModel != null)
        {
          if ((dcSource as PvStringViewModel).PvModules.Count > 0) return true;
        }
        else if (dcSource as PvCombinerViewModel != null)
        {
          if (IsThereAtLeastOneModule((dcSource as PvCombinerViewModel).DcSources)) return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Linear search by Id; returns the first match, or null when none matches.
    /// </summary>
    public PvInverterDefinitionViewModel GetInverterDefinition(string id)
    {
      foreach (PvInverterDefinitionViewModel inverterDefinition in InverterDefinitions)
      {
        if (inverterDefinition.Id == id)
        {
          return inverterDefinition;
        }
      }
      return null;
    }

    public void ChangeInverterDefinition(PvInverterDefinitionViewModel newInverterDefinition, string oldInverterDefinitionId)
    {
      // Adds before deleting; the old definition is removed only if no remaining inverter has its
      // Id.
      AddInverterDefinition(newInverterDefinition);
      DeleteInverterDefinition(oldInverterDefinitionId);
    }

    private void AddInverterDefinition(PvInverterDefinitionViewModel inverterDefinition)
    {
      if (GetInverterDefinition(inverterDefinition.Id) == null)
      {
        InverterDefinitions.Add(inverterDefinition);  
      }
    }

    private void DeleteInverterDefinition(string inverterDefinitionToDeleteId)
    {
      // Any inverter whose Id equals the definition Id counts as a use, and the definition is
      // kept.
      var isInverterDefinitionUsed = PvInverters.Any(inverter => inverter.Id == inverterDefinitionToDeleteId);
      if (isInverterDefinitionUsed)
      {
        return;
      }

      foreach (PvInverterDefinitionViewModel referenceInverterDefinition in InverterDefinitions)
      {
        if (referenceInverterDefinition.Id == inverterDefinitionToDeleteId)
        {
          InverterDefinitions.Remove(referenceInverterDefinition);
          // Stops at the first match; continuing the foreach after Remove would throw
          // InvalidOperationException because the collection was modified.
          break;
        }
      }
    }

    #region impl ISystemNodeViewModel

    // <summary>
    // WireLength.
    // </summary>
    public int WireLength
    {
      // Read and written straight on the model's WireProperties, so the value is saved without any
      // step in ToPvDesignType.
      get { return _pvDesign.WireProperties.WireLength; }
      set
      {
        _pvDesign.WireProperties.WireLength = value;
        // Passes false here; the design-level method ignores that argument and hands true to each
        // inverter.
        DefaultWirePropsOnChildren(false);
        OnPropertyChanged("WireLength");
      }
    }

    // <summary>
    // WireGauge.
    // </summary>
    public int WireGauge
    {
      get { return _pvDesign.WireProperties.WireGauge; }
      set 
      {
        _pvDesign.WireProperties.WireGauge = value;
        DefaultWirePropsOnChildren(false);
        OnPropertyChanged("WireGauge");
      }
    }

    public bool WirePropertiesInherited
    {
      // The design is the root of the wire settings, so it always reports its properties as
      // inherited.
      get { return true; }
    }

    public void DefaultWirePropsOnChildren(bool resetSelf)
    {
      foreach (var child in PvInverters)
      {
        child.DefaultWirePropsOnChildren(true);
      }
    }

    /// <summary>
    /// Stops at the first inverter reporting a mismatch; with no inverters the result is true.
    /// </summary>
    public bool DoAllChildrenHaveSameWireProperties(bool includeParentCheck)
    {
      foreach (PvInverterViewModel child in PvInverters)
      {
        if (!child.DoAllChildrenHaveSameWireProperties(true))
        {
          return false;
        }
      }
      return true;
    }

    #endregion
  }
}
