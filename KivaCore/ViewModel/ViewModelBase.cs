using System.ComponentModel;

namespace KivaCore.ViewModel
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for bindings.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name shown for this view model, where it has one.
        /// </summary>
        public virtual string DisplayName { get; protected set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
