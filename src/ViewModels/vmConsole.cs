/*
 * Keeps an in-memory log of timestamped messages; each instance is one entry, and the static list
 * collects them.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Zodiac.ViewModels
{
    internal class vmConsole
    {
        public string Time { get; set; }
        public string ConsoleMessage { get; set; }

        public vmConsole()
        {
        }

        public vmConsole(string sTime, string sConsoleMessage)
        {
            this.ConsoleMessage = sConsoleMessage;
            this.Time = sTime;
        }

        /// <summary>
        /// Adds the entry through the UI dispatcher so any thread may log. The time is read when
        /// the dispatcher runs it, and callers cannot await it.
        /// </summary>
        public static async void fnConsoleMessageAdd(string sConsoleMessage)
        {
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                obcConsoleMessage.Add(new vmConsole(DateTime.Now.ToLongTimeString(), sConsoleMessage));
            });
        }

        public static ObservableCollection<vmConsole> obcConsoleMessage = new ObservableCollection<vmConsole>();
    }
}
