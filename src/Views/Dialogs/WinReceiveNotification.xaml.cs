/*
 * Asks about receiving notifications: No just closes, while Yes awaits ZodiacClient.fnStartSignalR
 * and closes only after that call finishes.
 */
using System.Windows;

namespace Zodiac.Views.Dialogs
    {
    public partial class WinReceiveNotification : Window
        {
        public WinReceiveNotification()
            {
            InitializeComponent();
            }

        private void btnNo_Click(object sender, RoutedEventArgs e)
            {
            this.Close();
            }

        private async void btnYes_Click(object sender, RoutedEventArgs e)
            {
            await Code.ZodiacClient.fnStartSignalR();

            this.Close();
            }
        }
    }
