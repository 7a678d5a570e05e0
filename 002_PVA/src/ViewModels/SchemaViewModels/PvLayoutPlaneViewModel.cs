/*
 * Wraps a polygon plane schema object for editing. Its 2D outline points are copied into an
 * observable collection that views can change. ToPolygonPlaneType writes that collection back into
 * the same wrapped object and returns it. Id and Name write through to the wrapped object
 * directly.
 */
namespace PVA.ViewModels.SchemaViewModels
{
    using KivaCore.ViewModel;
    using Lanlevio.SchemaUtils;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;
    using Window = System.Windows.Window;

    public class PvLayoutPlaneViewModel : ViewModelBase
    {
        internal PolygonPlaneType _pvLayoutPlane;

        public PvLayoutPlaneViewModel(PolygonPlaneType pvlp)
        {
            _pvLayoutPlane = pvlp;
            PlaneShape2DLocations = new ObservableCollection<Location2dType>();
            // A null outline becomes an empty collection, so views can always bind to and add
            // points.
            if (pvlp.PlaneShape2d != null)
            {
                foreach (Location2dType item in pvlp.PlaneShape2d)
                {
                    PlaneShape2DLocations.Add(item);
                }
            }
        }

        public string Id
        {
            get { return _pvLayoutPlane.id; }
            set {
                _pvLayoutPlane.id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Name
        {
            get { return _pvLayoutPlane.Name; }
            set {
                _pvLayoutPlane.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public ObservableCollection<Location2dType> PlaneShape2DLocations { get; internal set; }

        public PolygonPlaneType ToPolygonPlaneType()
        {
            // An empty outline is written back as null rather than an empty list, which matches
            // how a missing outline is read in the constructor.
            if (PlaneShape2DLocations.Count == 0)
                _pvLayoutPlane.PlaneShape2d = null;
            else
            {
                // A new list is built, so the schema object never shares the view's collection.
                // The point objects themselves are the same instances.
                _pvLayoutPlane.PlaneShape2d = new List<Location2dType>();
                foreach(Location2dType item in PlaneShape2DLocations)
                {
                    _pvLayoutPlane.PlaneShape2d.Add(item);
                }
            }
            return _pvLayoutPlane;
        }
    }
}
