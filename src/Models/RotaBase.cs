/*
 * Base for Rota supplying PropertyChanged. OnPropertyChanged invokes it when subscribers exist and
 * catches any exception a handler throws, writing the exception text to vmConsole instead of
 * passing it on.
 */
using System;
using System.ComponentModel;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    class RotaBase : INotifyPropertyChanged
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
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, Models.RotaBase [OnPropertyChanged()] --> " + er.ToString());
            }
        }
    }
}
