using System.ComponentModel;

namespace DorbeNix.Models
{
    /// <summary>
    /// Base of the models the views bind to: raises PropertyChanged by property name.
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
