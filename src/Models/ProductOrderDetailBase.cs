/*
 * Supplies PropertyChanged to subclasses. OnPropertyChanged raises it for one property name and is
 * a no-op with no subscribers. It catches any handler exception and writes it to vmConsole rather
 * than rethrowing it.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    public class ProductOrderDetailBase : INotifyPropertyChanged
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
