using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DorraRo.Helpers
{
    /// <summary>
    /// ObservableBase with a setter helper that raises PropertyChanged only when the value changes.
    /// </summary>
    public abstract class BindableBase : ObservableBase
    {
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
