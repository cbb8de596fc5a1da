/*
 * Shows a bulletin message whose text and colors come from static vmBulletingBoard state when the
 * window loads. OK opens the Store page and quits when vmBulletingBoard.colShowUpdate is set, and
 * Cancel closes the dialog. Exceptions in either handler are logged to vmConsole instead of being
 * raised.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Zodiac.ViewModels;

namespace Zodiac.Views.Dialogs
{
    public partial class WinBulletingBoard : Window
    {
        #region "Constructor"

        public WinBulletingBoard()
        {
            InitializeComponent();
        }

        #endregion

        #region "btnOK_Click"

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // When no update is flagged, OK does nothing and the dialog stays open.
                if (vmBulletingBoard.colShowUpdate)
                {
                    // UseShellExecute lets the shell's protocol handler open the ms-windows-store
                    // URI instead of running it as an executable.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "ms-windows-store://pdp/?ProductId=YOUR_PRODUCT_ID",
                        UseShellExecute = true
                    });

                    Application.Current.Shutdown();

                }

            }
            catch (Exception Ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinBulletingBoard, [" + System.Reflection.MethodBase.GetCurrentMethod()!.Name + "()] --> " + Ex.Message);
            }
        }

        #endregion

        #region "btnCancel_Click"

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region "Window_Loaded"

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // An empty message leaves the XAML default colors and text in place.
                if (vmBulletingBoard.colMessage != string.Empty)
                {
                    // BrushConverter accepts named colors or hex strings like #FF0000. A string it
                    // cannot parse throws, is logged below, and skips the remaining assignments.
                    Background = (Brush)new BrushConverter().ConvertFromString(vmBulletingBoard.colBackgroundColor);
                    txtMessage.Foreground = (Brush)new BrushConverter().ConvertFromString(vmBulletingBoard.colTextColor);
                    txtMessage.Text = vmBulletingBoard.colMessage;
                }

            }
            catch (Exception Ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinBulletingBoard, [" + System.Reflection.MethodBase.GetCurrentMethod()!.Name + "()] --> " + Ex.Message);
            }
        }

        #endregion

    }
}
