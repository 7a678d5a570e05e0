/*
 * Wraps one inverter element of the PV design schema for editing, and keeps a collection of
 * tracker view models beside the wrapped PvInverterType. An instance is built either from a
 * definition, which creates fresh trackers and DC inputs from its counts, or from loaded schema
 * data, which wraps the existing trackers and reads the comment from extra XML attributes. Wire
 * length and gauge come from the parent node until either one is set; after that both are stored
 * here and the trackers are reset. Trackers and comment reach the wrapped object only when
 * ToPvInverterType is called.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using KivaCore.ViewModel;
using KivaCore.Utils;
using PVA.Controls;
using Lanlevio.SchemaUtils;

namespace PVA.ViewModels.SchemaViewModels
{
	public class PvInverterViewModel : ViewModelBase, ISystemNodeViewModel
	{
		public const String CommentAttributeName = "comment";

		private readonly PvInverterType _pvInverter;
		
		/// <summary>
		/// Kept apart from the schema object and written into its extra attributes only by
		/// ToPvInverterType.
		/// </summary>
		private String _commentAttribute;

		private ISystemNodeViewModel _parent;

		public PvInverterViewModel(PvInverterDefinitionViewModel inverterDefinition,ISystemNodeViewModel parent)
		{
			_parent = parent;
			_pvInverter = new PvInverterType();
			// Must exist before ChangeInverterDefinition, whose backup step walks it; it is empty
			// here, so no sources are restored.
			PowerPointTrackers = new ObservableCollection<PvPowerPointTrackerViewModel>(); 
			
			_pvInverter.idref = inverterDefinition.Id;
			_pvInverter.Name = inverterDefinition.DisplayName;

			ChangeInverterDefinition(inverterDefinition);
		}

		/// <summary>
		/// Wraps the given schema object as is; a null tracker list gives an empty collection.
		/// </summary>
		public PvInverterViewModel(PvInverterType inverterType, PvDesignViewModel parent)
		{
			_parent = parent;
			_pvInverter = inverterType;
			PowerPointTrackers = new ObservableCollection<PvPowerPointTrackerViewModel>();
			if (_pvInverter.PowerPointTrackers != null)
			{
				foreach (var tracker in _pvInverter.PowerPointTrackers)
				{
					PowerPointTrackers.Add(new PvPowerPointTrackerViewModel(tracker,this));
				}
			}
			_commentAttribute = KivaCore.Utils.Utils.GetAttribute(_pvInverter.AnyAttr, CommentAttributeName);
		}

		public ObservableCollection<PvPowerPointTrackerViewModel> PowerPointTrackers { get; set; }

		public string Name
		{
			get { return _pvInverter.Name; }
			set { 
				_pvInverter.Name = value;
				OnPropertyChanged("Name");
			}
		}

		public String Id
		{
			get { return _pvInverter.idref; }
			set { 
				_pvInverter.idref = value;
				OnPropertyChanged("Id");
			}
		}

		public String Comment
		{
			get { return _commentAttribute; }
			set { 
				_commentAttribute = value;
				OnPropertyChanged("Comment");
			}
		}

		public ISystemNodeViewModel SystemNodeParent
		{
			get { return _parent; }
		}

		public int WireLength
		{
			get
			{
				// With no wire properties of its own, the inverter reports the parent's value.
				if (_pvInverter.WireProperties == null)
				{
					return _parent.WireLength;
				}
				return _pvInverter.WireProperties.WireLength;
			}
			set
			{
				//If the WireProperties are currently null, that means we'll inherit wire length and 
				//fill in all the wire properties with inherited values
				//Doing anything to the wire properties will cause no lengths to be inherited anymore
				//and be explicit for all traces from now on.
				if (_pvInverter.WireProperties == null)
				{
					_pvInverter.WireProperties = new WirePropertiesType();
					// Copies the parent's gauge so that setting only the length does not change
					// the gauge in effect.
					_pvInverter.WireProperties.WireGauge = _parent.WireGauge;
				}
				_pvInverter.WireProperties.WireLength = value;
				// Passes true to each tracker so it drops its own wire properties under the new
				// explicit value.
				DefaultWirePropsOnChildren(false);
				OnPropertyChanged("WireLength");
				// WirePropertiesInherited turns from true to false the first time either wire
				// value is set.
				OnPropertyChanged("WirePropertiesInherited");
			}
		}

		public int WireGauge
		{
			get
			{
				if (_pvInverter.WireProperties == null)
				{
					return _parent.WireGauge;
				}
				return _pvInverter.WireProperties.WireGauge;
			}
			set
			{
				//If the WireProperties are currently null, that means we'll inherit wire length and 
				//fill in all the wire properties with inherited values
				//Doing anything to the wire properties will cause no lengths to be inherited anymore
				//and be explicit for all traces from now on.
				if (_pvInverter.WireProperties == null)
				{
					_pvInverter.WireProperties = new WirePropertiesType();
					// Copies the parent's length so that setting only the gauge does not change
					// the length in effect.
					_pvInverter.WireProperties.WireLength = _parent.WireLength;
				}
				_pvInverter.WireProperties.WireGauge = value;
				DefaultWirePropsOnChildren(false);
				OnPropertyChanged("WireGauge");
				OnPropertyChanged("WirePropertiesInherited");
			}
		}

		public bool WirePropertiesInherited
		{
			get
			{
				return (_pvInverter.WireProperties == null);
			}
		}

		/// <summary>
		/// The setters pass false to reset only the trackers; true also clears this inverter's own
		/// properties, so it takes the parent's values again.
		/// </summary>
		public void DefaultWirePropsOnChildren(bool resetSelf)
		{
			if (resetSelf)
			{
				_pvInverter.WireProperties = null;
			}
			foreach (var powerPointTracker in PowerPointTrackers)
			{
				powerPointTracker.DefaultWirePropsOnChildren(true);
			}
		}

		/// <summary>
		/// Because the getters fall back to the parent, an inverter that inherits always passes the
		/// parent check. With no trackers and the check off, the result is true.
		/// </summary>
		public bool DoAllChildrenHaveSameWireProperties(bool includeParentCheck)
		{
			if (includeParentCheck)
			{
				if (WireGauge != _parent.WireGauge) return false;
				if (WireLength != _parent.WireLength) return false;
			}
			foreach (var powerPointTracker in PowerPointTrackers)
			{
				if (!powerPointTracker.DoAllChildrenHaveSameWireProperties(true))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Flattens each tracker's inputs into one list per tracker index, e.g. tracker 0 holding a
		/// and b and tracker 1 holding c gives {0: [a, b], 1: [c]}.
		/// </summary>
		private Dictionary<int, ObservableCollection<PvDcSourceViewModel>> GetBackupDcSourceMap()
		{
			var map = new Dictionary<int, ObservableCollection<PvDcSourceViewModel>>();
			for (var i = 0; i < PowerPointTrackers.Count; i++)
			{
				var sources = new ObservableCollection<PvDcSourceViewModel>();
				map.Add(i, sources);
				foreach (var dcInputs in PowerPointTrackers[i].DcInputs)
				{
					foreach (var dcSource in dcInputs.DcSources)
					{
						sources.Add(dcSource);

					}
				}
			}
			return map;
		}

		/// <summary>
		/// Moves each saved index's sources onto the first input of the tracker at that index and
		/// removes the entry, so any entries left belong to trackers that no longer exist.
		/// </summary>
		private void RestoreDcSourceMap(Dictionary<int, ObservableCollection<PvDcSourceViewModel>> saveDcSourcesMap)
		{

			for (var i = 0; i < PowerPointTrackers.Count; i++)
			{
				if (!saveDcSourcesMap.ContainsKey(i))
				{
					// Reached only when there are more trackers than saved indices; by then every
					// saved entry has been moved and removed, so nothing is left for the loop
					// below.
					return;
					
				}
					

				foreach (var source in saveDcSourcesMap[i])
				{
					PowerPointTrackers[i].DcInputs[0].AddSource(source);
				}
				saveDcSourcesMap.Remove(i);
			}

			// What is left?  Sources on MPPTs that don't exist anymore.  Put those on the first DC Input of the
			// first MPPT
			foreach (var sourceCollection in saveDcSourcesMap.Values)
			{
				foreach (var source in sourceCollection)
				{
					// For example, with 3 old trackers and 2 new, the sources of old tracker 2 end
					// up on input 0 of tracker 0.
					PowerPointTrackers[0].DcInputs[0].AddSource(source);
				}
			}
		}

		/// <summary>
		/// Rebuilds the trackers from the definition's counts and keeps the DC sources that were
		/// already attached.
		/// </summary>
		public void ChangeInverterDefinition(PvInverterDefinitionViewModel inverterDefinition)
		{
			var saveDcSourcesMap = GetBackupDcSourceMap();
			PowerPointTrackers.Clear();

			if (inverterDefinition.ParametricData.NumberInputsDc == null ||
				inverterDefinition.ParametricData.NumberMppTrackers == null)
			{
				// Missing counts are set to 1 on the definition object itself.
				inverterDefinition.ParametricData.NumberInputsDc = 1;
				inverterDefinition.ParametricData.NumberMppTrackers = 1;

			}
			// Integer division: 5 inputs over 2 trackers gives 2 per tracker. 1 input over 2
			// trackers gives 0, which the next line raises to 1.
			var dcInputsPerTracker = inverterDefinition.ParametricData.NumberInputsDc.Value / inverterDefinition.ParametricData.NumberMppTrackers.Value;

			dcInputsPerTracker = Math.Max(dcInputsPerTracker, 1);
			for (var i = 0; i < inverterDefinition.ParametricData.NumberMppTrackers.Value; i++)
			{
				// Trackers and inputs start from new schema objects; sources come back only
				// through the restore step.
				var mppt = new PvPowerPointTrackerViewModel(new PowerPointTrackerType(), this)
				{
					DcInputs = new ObservableCollection<PvInverterDcInputViewModel>()
				};
				for (var j = 0; j < dcInputsPerTracker; j++)
				{
					mppt.DcInputs.Add(new PvInverterDcInputViewModel(new InverterDcInputType(), mppt));
				}
				PowerPointTrackers.Add(mppt);
			}
		    RestoreDcSourceMap(saveDcSourcesMap);
		}

		/// <summary>
		/// Rebuilds the tracker list on each call, or sets it to null when there are none, and
		/// merges the comment into the extra attributes. Returns the same wrapped object, not a
		/// copy.
		/// </summary>
		public PvInverterType ToPvInverterType()
		{
			if (PowerPointTrackers.Count == 0)
			{
				_pvInverter.PowerPointTrackers = null;
			}
			else
			{
				_pvInverter.PowerPointTrackers = new List<PowerPointTrackerType>(); 
				foreach (var tracker in PowerPointTrackers)
				{
					_pvInverter.PowerPointTrackers.Add(tracker.ToPowerPointTrackerType());
				}
			}
			_pvInverter.AnyAttr = KivaCore.Utils.Utils.GetNewAttributeList(_pvInverter.AnyAttr, CommentAttributeName, _commentAttribute);
			return _pvInverter;
		}
	}
}
