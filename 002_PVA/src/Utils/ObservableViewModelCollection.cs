using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace PVA.Utils
{
    /// <summary>
    ///     Creates an observable collection of view models based on a given 
    ///     observable collection and a factory method to create models.
    /// </summary>
    /// <typeparam name="TViewModel">view model type</typeparam>
    /// <typeparam name="TModel">model type</typeparam>
    public class ObservableViewModelCollection<TViewModel, TModel> : ObservableCollection<TViewModel>
    {
        #region Members

        private readonly ObservableCollection<TModel> _source;
        private readonly Func<TModel, TViewModel> _viewModelFactory;

        #endregion

        #region Constructor

        /// <summary>
        ///     Creates the view models of the source's items, and follows the source's changes
        /// </summary>
        public ObservableViewModelCollection(ObservableCollection<TModel> source, Func<TModel, TViewModel> viewModelFactory)
        {
            _source = source;
            _viewModelFactory = viewModelFactory;
            foreach (TModel model in _source)
            {
                Add(CreateViewModel(model));
            }
            _source.CollectionChanged += OnSourceCollectionChanged;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Creates a view model of the given type using the view model factory method
        /// </summary>
        protected virtual TViewModel CreateViewModel(TModel model)
        {
            return _viewModelFactory.Invoke(model);
        }

        #endregion
        /// <summary>
        ///     Occurs when the source collection is changed to adjust the view model contents
        /// </summary>
        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each case keeps this collection index-aligned with the source, so positions taken
            // from the event apply directly here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    Clear();

                    // A Reset normally carries no NewItems, so usually the list is just emptied;
                    // it is not rebuilt from the source.
                    if (e.NewItems != null)
                    {
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            Add(CreateViewModel((TModel)e.NewItems[i]));
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        Insert(e.NewStartingIndex + i, CreateViewModel((TModel)e.NewItems[i]));
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Removing at the same index repeatedly drops a contiguous run, since each
                    // removal shifts the next item into that slot. For example, OldStartingIndex 2
                    // with three old items removes positions 2, 3 and 4.
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        RemoveAt(e.OldStartingIndex);
                    }

                    break;

                // Old items are removed before new ones are inserted, so NewStartingIndex refers
                // to the list after the removal.
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        RemoveAt(e.OldStartingIndex);
                    }

                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        Insert(e.NewStartingIndex + i, CreateViewModel((TModel)e.NewItems[i]));
                    }

                    break;

                case NotifyCollectionChangedAction.Move:
                    Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
            }
        }
    }
}
