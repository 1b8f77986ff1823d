/*
 * Base for view models that raise PropertyChanged by property name; when nothing is subscribed,
 * raising does nothing because the handler is checked first.
 */
using System.ComponentModel;

namespace DorraRo
{
    public abstract class ObservableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
