using System;
using System.ComponentModel;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    /// <summary>
    /// Handler exceptions are logged to the console and swallowed, so the raising setter finishes.
    /// </summary>
    class StaffBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            try
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception er)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, Models.StaffBase [OnPropertyChanged()] --> " + er.ToString());
            }
        }
    }
}
