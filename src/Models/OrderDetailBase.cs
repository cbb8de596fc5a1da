/*
 * Base for OrderDetail supplying PropertyChanged. OnPropertyChanged raises it for the given name
 * and skips it when nobody is subscribed. It traps any handler exception and logs its full text to
 * vmConsole.
 */
using System;
using System.ComponentModel;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    public class OrderDetailBase : INotifyPropertyChanged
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
