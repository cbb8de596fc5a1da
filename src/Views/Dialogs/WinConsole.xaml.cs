/*
 * Console log window whose list box is bound to vmConsole.obcConsoleMessage when the window is
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WinConsole.xaml
    /// </summary>
    public partial class WinConsole : Window
    {
        public WinConsole()
        {
            InitializeComponent();
            lisConsoleMessages.ItemsSource = vmConsole.obcConsoleMessage;
        }
    }
}
