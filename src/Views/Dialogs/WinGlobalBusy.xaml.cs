/*
 * Busy dialog that shows the spinner image from the application resources once loaded, and exposes
 * fnCloseDialog so other code can close it.
 */
using Zodiac.Properties;
using System.Windows;
using System.Windows.Forms;


namespace Zodiac.Views.Dialogs
    {
    public partial class WinGlobalBusy : Window
        {
        public WinGlobalBusy()
            {
            InitializeComponent();
            }

        private void Window_Loaded(object sender, RoutedEventArgs e)
            {
            pictureBoxLoading.Image = Zodiac.Properties.Resources.spinner;
            }

        internal void fnCloseDialog()
            {
            this.Close();
            }
        }
    }
