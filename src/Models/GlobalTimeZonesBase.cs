/*
 * Gives subclasses a PropertyChanged event and a method that raises it while logging handler
 * exceptions instead of letting them escape.
 */
using Microsoft.Web.WebView2.Wpf;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Windows;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    class GlobalTimeZonesBase : INotifyPropertyChanged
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
                // If one handler throws, the handlers after it in the invocation list are not run
                // for this name. The error text goes to vmConsole and the caller carries on.
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, Models.GlobalTimeZones [OnPropertyChanged()] --> " + er.ToString());
            }
        }
    }
}
