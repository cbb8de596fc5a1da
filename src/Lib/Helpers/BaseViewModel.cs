using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Zodiac.Lib.Helpers
{
    /// <summary>
    /// The one notifying base of the page view models and of BasePageHomeModel. The caller's
    /// property name is filled in when none is given. Unlike the other model bases, exceptions
    /// thrown by handlers here reach the caller.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
