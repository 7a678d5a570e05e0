using System;
using System.Collections.Generic;
using System.Linq;
using KivaCore;
using KivaCore.ViewModel;
using PVA.PvDesignTree.ViewModels;
using PVA.Utils;
using PVA.ViewModels;

namespace PVA.Project.ViewModels
{
	/// <summary>
	/// Select PV Design Tree viewmodel.
	/// </summary>
	public class SelectPvDesignTreeViewModel : ViewModelBase
	{
		/// <summary>
		/// Holds the items currently marked selected in the tree; it is cleared together with the
		/// tree selection so the two stay in step.
		/// </summary>
		private readonly List<HierarchicalItemViewModel> _selectedItems = new List<HierarchicalItemViewModel>();
		private bool _allowMultipleSelection;
		private bool _allowNullSelection;
		/// <summary>
		/// Empty list, not null, so the change check can call Any and Count before any selection
		/// has been set.
		/// </summary>
		private IEnumerable<INodePath> _initialSelection = new List<INodePath>();
		/// <summary>
		/// The first click always replaces any pre or initial selection instead of adding to it.
		/// </summary>
		private bool _firstClick = true;
		private string _note;
		private string _initialNote;

		/// <summary>
		/// OkDialogCommand
		/// </summary>
		public System.Windows.Input.ICommand OkDialogCommand { get; private set; }

		/// <summary>
		/// AssignOnlyCommand
		/// </summary>
		public System.Windows.Input.ICommand AssignOnlyDialogCommand { get; private set; }

		/// <summary>
		/// DeselectAllCommand
		/// </summary>
		public System.Windows.Input.ICommand DeselectAllCommand { get; private set; }

		/// <summary>
		/// PV design tree viewmodel.
		/// </summary>
		public PvDesignTreeWizardViewModel PvDesignTreeWizardViewModel { get; private set; }

		/// <summary>
		/// Initial or preselected list.
		/// </summary>
		/// <value>The selected items.</value>
		public List<HierarchicalItemViewModel> SelectedItems
		{
			get { return _selectedItems; }
		}

		/// <summary>
		/// Note property.
		/// </summary>
		public string Note
		{
			get
			{
				return _note;
			}
			set
			{
				_note = value;
				OnPropertyChanged("Note");

				// command can execute may depend on note change
				UpdateCommands();
			}
		}

		/// <summary>
		/// InitialNote
		/// </summary>
		/// <value>The initial note.</value>
		public string InitialNote
		{
			get
			{
				return _initialNote;
			}

			set
			{
				_initialNote = value;
				// Setting the note as well makes the dialog start in the "no changes" state for
				// the change check.
				Note = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectPvDesignTreeViewModel"/> class.
		/// </summary>
		/// <param name="pvDesignTreeWizardViewModel">PV Design Tree ViewModel</param>
		/// <param name="allowMultipleSelection">Allow multiple selection of same type.</param>
		/// <param name="allowNullSelection">Allow no selection (clear selection).</param>
		/// <param name="assignedButNotSaved">if set to <c>true</c> assigned but not saved.</param>
		public SelectPvDesignTreeViewModel(PvDesignTreeWizardViewModel pvDesignTreeWizardViewModel, bool allowMultipleSelection = true, bool allowNullSelection = false, bool assignedButNotSaved = false)
		{
			_allowMultipleSelection = allowMultipleSelection;
			_allowNullSelection = allowNullSelection;

			PvDesignTreeWizardViewModel = pvDesignTreeWizardViewModel;

			// The tree view model is shared, so selection left over from an earlier use is dropped
			// here.
			PvDesignTreeWizardViewModel.ClearTreeSelection();

			// if it's assigned but not saved, chose save instead.
			if (assignedButNotSaved)
			{
				OkDialogCommand = new DelegateCommand(
					x =>
					{
					},
					x => CanExecuteOnAnySelection());
			}
			else
			{
				OkDialogCommand = new DelegateCommand(
					x =>
					{
					},
					x => CanExecuteOnlyIfChanges());
			}

			// same whether called from unassigned, or assigned but not saved state.
			AssignOnlyDialogCommand = new DelegateCommand(
				x =>
				{
				},
				x => CanExecuteOnlyIfChanges());

			DeselectAllCommand =
				new DelegateCommand(
					x =>
					{
						ClearAllSelection();

						UpdateCommands();
					},
					x => CanExecuteDeselectAll());
		}

		/// <summary>
		/// Sets the pre/initial selection.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="lastLocation">The last location.</param>
		public void SetPreOrInitialSelection(HierarchicalItemViewModel item, INodePath lastLocation)
		{
			if (item == null)
			{
				// A null last location gives a null list, which SetPreSelection treats as "select
				// nothing".
				SetPreSelection(lastLocation == null ? null : new List<INodePath> { lastLocation });
			}
			else
			{
				SetInitialSelection(new List<INodePath> { item });
			}
		}

		/// <summary>
		/// Sets the initial selection.
		/// </summary>
		/// <param name="nodes">The nodes.</param>
		public void SetInitialSelection(IEnumerable<INodePath> nodes)
		{
			// Only an initial selection is remembered for the change check; a pre-selection resets
			// it to empty.
			_initialSelection = nodes;
			ClearAllSelection();

			// The cast throws if a node is not a HierarchicalItemViewModel; the pre-selection path
			// instead looks each node up by its NodeId.
			foreach (HierarchicalItemViewModel item in _initialSelection)
			{
				if (item.Parent != null)
				{
					// Expanding the parent makes the selected child visible in the tree.
					item.Parent.IsExpanded = true;
				}

				SelectItem(item);
			}
		}

		/// <summary>
		/// Sets the pre selection.
		/// </summary>
		/// <param name="nodes">The nodes.</param>
		public void SetPreSelection(IEnumerable<INodePath> nodes)
		{
			_initialSelection = new List<INodePath>();
			ClearAllSelection();

			if (nodes == null)
			{
				return;
			}

			// Each node must be an IMeasureStore; nodes not found in the tree come back null and
			// are skipped.
			foreach (HierarchicalItemViewModel item in nodes.Select(x =>
				PvDesignTreeWizardViewModel.FindHierarchicalItemViewModel(PvDesignTreeWizardViewModel.TreeElementsWithoutSystem, ((IMeasureStore)x).NodeId)))
			{
				if (item != null)
				{
					if (item.Parent != null)
					{
						item.Parent.IsExpanded = true;
					}

					SelectItem(item);
				}
			}
		}

		/// <summary>
		/// Selects the changed handler.
		/// </summary>
		/// <param name="item">The item.</param>
		public void SelectedItemChangedHandler(HierarchicalItemViewModel item)
		{
			// only select / deselect combiners, strings, and modules - not inverters.
			if (!(item is PvCombinerTreeViewModel || item is PvStringTreeViewModel || item is PvModuleTreeViewModel))
			{
				return;
			}

			// Clicking an already selected item toggles it off rather than reselecting it.
			if (_selectedItems.Any(x => x == item))
			{
				// remove if it's already selected
				item.IsSelected = false;
				_selectedItems.Remove(item);
				UpdateCommands();
				return;
			}

			// clear all selections if multiple selections are not allowed OR if the item to be selected has a different
			// parent than the rest or if the item to be selected is a different type from the rest.
			if (!HasTheSameParent(item) || !HasTheSameType(item) || !_allowMultipleSelection || _firstClick)
			{
				ClearAllSelection();
			}

			_firstClick = false;
			SelectItem(item);
		}

		/// <summary>
		/// Clears the selection.
		/// </summary>
		private void ClearAllSelection()
		{
			// clear ALL tree selection
			PvDesignTreeWizardViewModel.ClearTreeSelection();
			_selectedItems.Clear();
		}

		/// <summary>
		/// Selects an item.
		/// </summary>
		/// <param name="item">The item.</param>
		private void SelectItem(HierarchicalItemViewModel item)
		{
			item.IsSelected = true;
			_selectedItems.Add(item);
			UpdateCommands();
		}

		/// <summary>
		/// Updates the commands that change with selection state.
		/// </summary>
		private void UpdateCommands()
		{
			// The results are discarded; the calls only run the predicates again.
			OkDialogCommand.CanExecute(null);
			AssignOnlyDialogCommand.CanExecute(null);
			DeselectAllCommand.CanExecute(null);
		}

		/// <summary>
		/// Determines whether this instance can execute.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance can execute; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteDeselectAll()
		{
			return _selectedItems.Count > 0;
		}

		/// <summary>
		/// Determines whether this instance can execute only if changes occur.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance can execute only if changes; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteOnlyIfChanges()
		{
			// The dialog is disabled only when the selection holds the same items as the initial
			// set and the note is unchanged.
			if (_initialSelection.Any() && _initialSelection.Count() == _selectedItems.Count)
			{
				// check if any items aren't the same as what was previously selected.
				IEnumerable<INodePath> sameItems = _selectedItems.Cast<INodePath>().Intersect(_initialSelection);
				if (_initialNote == _note && sameItems.Count() == _initialSelection.Count())
				{
					return false;
				}
			}

			// With nothing selected, it is enabled only when clearing the selection is allowed.
			return _selectedItems.Count > 0 || _allowNullSelection;
		}

		/// <summary>
		/// Determines whether can execute on any selection.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance [can execute on any selection]; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteOnAnySelection()
		{
			// for assigned but not saved
			return _selectedItems.Count > 0;
		}

		/// <summary>
		/// Determines whether [has same parent] [the specified add item].
		/// </summary>
		/// <param name="addItem">The add item.</param>
		/// <returns>
		///   <c>true</c> if [has same parent] [the specified add item]; otherwise, <c>false</c>.
		/// </returns>
		private bool HasTheSameParent(HierarchicalItemViewModel addItem)
		{
			// True on an empty selection, so the first item never forces a clear.
			return _selectedItems.All(item => item.Parent == addItem.Parent);
		}

		/// <summary>
		/// Determines whether [has same type] [the specified item].
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>
		///   <c>true</c> if [has same type] [the specified item]; otherwise, <c>false</c>.
		/// </returns>
		private bool HasTheSameType(HierarchicalItemViewModel item)
		{
			// Type is compared by ShortNameWithoutIndex, not by CLR type.
			return _selectedItems.All(x => x.ShortNameWithoutIndex == item.ShortNameWithoutIndex);
		}
	}
}
