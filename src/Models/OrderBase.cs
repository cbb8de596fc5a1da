/*
 * Base for Order. OnPropertyChanged raises PropertyChanged with the given name and does nothing
 * without subscribers. It catches any handler exception and writes it to vmConsole, so the calling
 * setter completes.
 */
using System;
using System.ComponentModel;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    public class OrderBase : INotifyPropertyChanged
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, Models.Order [OnPropertyChanged()] --> " + er.ToString());
            }
        }
    }
}
