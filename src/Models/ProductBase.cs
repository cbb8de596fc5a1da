/*
 * Supplies a PropertyChanged event to subclasses. OnPropertyChanged raises it with the given name,
 * does nothing when no one listens, and catches any exception a handler throws, sending its full
 * text to vmConsole.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    public class ProductBase : INotifyPropertyChanged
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, Models.Product [OnPropertyChanged()] --> " + er.ToString());
            }
        }
    }
}
