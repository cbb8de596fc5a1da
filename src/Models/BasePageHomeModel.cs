using System.ComponentModel;

namespace Zodiac.Models
{
    /// <summary>
    /// Unlike the other model bases, exceptions thrown by handlers here reach the caller.
    /// </summary>
    public class BasePageHomeModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
