/*
 * Base for RotaAssignment. OnPropertyChanged raises PropertyChanged for the given name and catches
 * any handler exception, logging it to vmConsole. Later handlers are skipped, but the calling
 * setter is not interrupted.
 */
using System;
using System.ComponentModel;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    class RotaAssignmentBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            try
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
            catch(Exception er)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, Models.RotaBase [OnPropertyChanged()] --> " + er.ToString());
            }
        }
    }
}
