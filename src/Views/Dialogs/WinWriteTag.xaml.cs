/*
 * Prepares and writes an NFC tag for the site, block and point selected in vmPoints. On load, the
 * dialog posts the login fields and the three selection numbers to the server, keeps the returned
 * payload in sTagText and opens the reader. The write button initialises the tag, writes the
 * payload as text, then runs SetPassword and fnMakeReadOnly against the same tag. Each of those
 * two helpers reads the card type again and stops at the first failing reader call, flashing the
 * reader's failure signal. Unloading clears the payload and closes the reader, and fnStatusMessage
 * shows and logs each status.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Xml.Linq;
using uFCoderMulti;
using Zodiac.Code;
using Zodiac.ViewModels;
using Brushes = System.Windows.Media.Brushes;

namespace Zodiac.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WinWriteTag.xaml
    /// </summary>
    public partial class WinWriteTag : Window
    {
        /// <summary>
        /// Filled from the server payload in Window_Loaded and written to the tag by
        /// btnWriteTag_Click. It is cleared once written and on unload, so a failed initialisation
        /// keeps it for the next try. Because it is static, every open instance of this dialog
        /// shares it.
        /// </summary>
        private static string sTagText = "";

        /// <summary>
        /// Fills the six labels from the current selection, or shows a message and calls Close when
        /// any of the three is null. Any exception is logged to the console rather than rethrown.
        /// </summary>
        public WinWriteTag()
        {
            try
            {
                InitializeComponent();

                if (vmPoints.SelectedSite == null || vmPoints.SelectedBlock == null || vmPoints.SelectedPoint == null)
                {
                    MessageBox.Show("Please go back and make sure you have selected a Site, Block and Point before trying to write to a tag.", "Selection Error");
                    Close();
                }
                else
                {
                    lblSiteName.Content = vmPoints.SelectedSite.SiteName;
                    lblSiteDescription.Content = vmPoints.SelectedSite.SiteDescription;

                    lblBlockName.Content = vmPoints.SelectedBlock.BlockName;
                    lblBlockDescription.Content = vmPoints.SelectedBlock.BlockDescription;
                    
                    lblPointName.Content = vmPoints.SelectedPoint.PointName;
                    lblPointDescription.Content = vmPoints.SelectedPoint.PointDescription;
                }

                gifCheckMark.Image = Properties.Resources.checkmark;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, WinWriteTag, [WinWriteTag()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Repeats the constructor's selection check before it touches the tag.
        /// </summary>
        private async void btnWriteTag_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (vmPoints.SelectedSite == null || vmPoints.SelectedBlock == null || vmPoints.SelectedPoint == null)
                {
                    MessageBox.Show("Please go back and make sure you have selected a Site, Block and Point before trying to write to a tag.", "Selection Error");
                    Close();
                }
                else
                {
                    // Only UFR_OK goes on. Any other status is shown in amber as the status name
                    // followed by " - Error".
                    var result = uFCoder.ndef_card_initialization();

                    if (result == DL_STATUS.UFR_OK)
                    {
                        NFCUtil.write_text(sTagText);
                        sTagText = null;
                        stkPlaceTagOnWriter.Visibility = Visibility.Hidden;
                        stkTagWriten.Visibility = Visibility.Visible;

                        // Both helpers run against the tag still on the reader, password first.
                        // Neither returns a status; each reports failure only through the reader
                        // signal, a message box or the console. So the green message below follows
                        // whenever initialisation returned UFR_OK.
                        SetPassword();
                        fnMakeReadOnly();

                        fnStatusMessage(result + " - TAG Preparation Done", "Green");
                    }
                    else
                    {
                        fnStatusMessage(result + " - Error", "Amber");
                    }
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, WinWriteTag, [btnWriteTag_Click()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Fetches the payload for the current selection and opens the reader. A null selection
        /// makes building the form throw, and the catch logs it and closes the dialog.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Net.Http.MultipartFormDataContent oMdcAuthenticator = new MultipartFormDataContent();
            XDocument oXDoc = new XDocument();

            try
            {
                // The server receives the stored login fields and the AutoNumber of the selected
                // site, block and point as named form fields.
                oMdcAuthenticator.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");
                oMdcAuthenticator.Add(new StringContent(vmClientLogin.Password), "txtPassword");
                oMdcAuthenticator.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");
                oMdcAuthenticator.Add(new StringContent(vmPoints.SelectedSite.AutoNumberSite.ToString()), "txtAutoNumberSite");
                oMdcAuthenticator.Add(new StringContent(vmPoints.SelectedBlock.AutoNumberBlock.ToString()), "txtAutoNumberBlock");
                oMdcAuthenticator.Add(new StringContent(vmPoints.SelectedPoint.AutoNumberPoint.ToString()), "txtAutoNumberPoint");

                HttpResponseMessage oResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/PreparePayLoad", oMdcAuthenticator);

                oXDoc = XDocument.Parse(await oResponse.Content.ReadAsStringAsync());

                // The Return text of the XML Response element picks the branch. "success" carries
                // a PayLoad; "Exception" is only logged and closes the window; any other value is
                // shown in a message box and disables the button. A missing element throws and
                // lands in the catch.
                switch (oXDoc.Element("Response").Element("Return").Value)
                {
                    case "success":
                        sTagText = oXDoc.Element("Response").Element("PayLoad").Value;

                        // The awaited result 0 counts as connected. Any other value closes the
                        // reader again and turns the status red.
                        if (await NFCUtil.reader_open() == 0)
                        {
                            NFCUtil.reader_open_do();
                            uFCoder.ReaderUISignal(1, 1);

                            fnStatusMessage("Writer - CONNECTED.", "Green");
                        }
                        else
                        {
                            NFCUtil.reader_close_do();
                            fnStatusMessage("Writer - NOT CONNECTED.", "Red");
                        }
                        // Enabled on a success reply whatever the reader result was.
                        btnWriteTag.IsEnabled = true;
                        break;

                    case "Exception":
                        vmConsole.fnConsoleMessageAdd(oXDoc.Element("Response").Element("Return").Value + "=" + oXDoc.Element("Response").Element("Message").Value);

                        Close();
                        break;

                    default:
                        MessageBox.Show(oXDoc.Element("Response").Element("Message").Value, oXDoc.Element("Response").Element("Return").Value);
                        btnWriteTag.IsEnabled = false;
                        break;
                }

                // Written after every handled reply, but not after an exception.
                ZodiacClient.fnStatusMessageWrite("Ready.");
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, WinWriteTag, [Window_Loaded()] --> " + ex.Message);
                Close();
            }
            finally
            {
                oMdcAuthenticator = null;
                oXDoc = null;
            }
        }

        /// <summary>
        /// Clears the payload and closes the reader through both uFCoder and NFCUtil; an exception
        /// here is only logged.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                sTagText = null;
                uFCoder.ReaderClose();
                NFCUtil.reader_close_do();
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, WinWriteTag, [Window_Unloaded()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Logs "message=colour", then colours the status bar. "Red" gives red, "Green" gives lime
        /// green and "Amber" gives yellow; any other name, including a misspelt one, gives light
        /// blue. For example, ("Writer - CONNECTED.", "Green") logs "Writer - CONNECTED.=Green".
        /// </summary>
        private void fnStatusMessage(string sMessage, string sColor)
        {
            try
            {
                vmConsole.fnConsoleMessageAdd(sMessage + "=" + sColor);

                switch (sColor)
                {
                    case "Red":
                        lblMessage.Content = sMessage;
                        stkStatusBar.Background = Brushes.Red;
                        break;

                    case "Green":
                        lblMessage.Content = sMessage;
                        stkStatusBar.Background = Brushes.LimeGreen;
                        break;

                    case "Amber":
                        lblMessage.Content = sMessage;
                        stkStatusBar.Background = Brushes.Yellow;
                        break;

                    default:
                        lblMessage.Content = sMessage;
                        stkStatusBar.Background = Brushes.LightBlue;
                        break;
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, WinWriteTag, [fnStatusMessage()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Protects the tag with vmClientLogin.Key: its first four characters go to the password
        /// block and its last two to the pack block. It then reads and rewrites the Auth0 block and
        /// the access block. Every reader call must return 0. The first one that does not flashes
        /// the failure signal and returns, and the blocks written before it stay written.
        /// </summary>
        private void SetPassword()
        {
            try
            {
                // Exactly six characters are needed. Any other length, such as the five-character
                // "ABC12", only shows a message and writes nothing.
                if (vmClientLogin.Key.Length != 6)
                {
                    MessageBox.Show("Password needs to be 6 characters long");
                }
                else
                {
                    byte[] arrPWD = Enumerable.ToArray(Enumerable.Repeat<byte>(0, 4));
                    byte[] arrPACK = Enumerable.ToArray(Enumerable.Repeat<byte>(0, 2));

                    // For a Key of "AB12CD", sPWD is "AB12" and sPACK is "CD".
                    string sPWD = vmClientLogin.Key.Substring(0, 4);
                    string sPACK = vmClientLogin.Key.Substring(4, 2);

                    // These are UTF-8 bytes, so a non-ASCII character takes more than one byte.
                    // BlockCopy below copies only the first four bytes, or the first two.
                    arrPWD = System.Text.Encoding.UTF8.GetBytes(sPWD);
                    arrPACK = System.Text.Encoding.UTF8.GetBytes(sPACK);

                    DLOGIC_CARD_TYPE DlCardType;
                    unsafe
                    {
                        byte CardType = 0x08;
                        // If the card type cannot be read, the method flashes failure and returns
                        // before any write.
                        if (uFCoder.GetDlogicCardType(&CardType) != 0)
                        {
                            uFCoder.ReaderUISignal(2, 2);
                            return;
                        }
                        DlCardType = (DLOGIC_CARD_TYPE)CardType;

                        // Only these five types are handled. NTAG203 gets a message, and any other
                        // type returns with no write and no signal.
                        if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_210 ||
                            DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_212 ||
                            DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_213 ||
                            DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_215 ||
                            DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_216)
                        {
                            // writedata receives the Auth0 block as read and is written back with
                            // a single byte changed.
                            byte[] writedata = new byte[16];
                            byte NumOfBlock = 0x00;
                            byte KeyType = 0x60;

                            byte[] MFAKey = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                            byte[] PasswordByte = { 0xFF, 0xFF, 0xFF, 0xFF };
                            byte[] PackByte = { 0xFF, 0xFF };

                            // Four characters encode to at least four bytes and two to at least
                            // two, so every default byte in PasswordByte and PackByte is
                            // overwritten.
                            Buffer.BlockCopy(arrPWD, 0, PasswordByte, 0, 4);
                            Buffer.BlockCopy(arrPACK, 0, PackByte, 0, 2);

                            // Block numbers depend on the card type. For NTAG213 the sequence
                            // below writes the password to 43 and the pack to 44, then uses 41 for
                            // Auth0 and 42 for access.
                            if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_210)
                                NumOfBlock = 18;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_212)
                                NumOfBlock = 39;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_213)
                                NumOfBlock = 43;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_215)
                                NumOfBlock = 133;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_216)
                                NumOfBlock = 229;

                            /*--- Write Password ---*/
                            if (uFCoder.BlockWrite_PK(PasswordByte, NumOfBlock, KeyType, MFAKey) != 0)
                            {
                                uFCoder.ReaderUISignal(2, 2);
                                return;
                            }

                            // For every type, the pack block is one past the password block.
                            if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_210)
                                NumOfBlock = 19;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_212)
                                NumOfBlock = 40;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_213)
                                NumOfBlock = 44;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_215)
                                NumOfBlock = 134;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_216)
                                NumOfBlock = 230;

                            /*--- Write Pack ---*/
                            if (uFCoder.BlockWrite_PK(PackByte, NumOfBlock, KeyType, MFAKey) != 0)
                            {
                                uFCoder.ReaderUISignal(2, 2);
                                return;
                            }

                            // For every type, the Auth0 block is two below the password block.
                            if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_210)
                                NumOfBlock = 16;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_212)
                                NumOfBlock = 37;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_213)
                                NumOfBlock = 41;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_215)
                                NumOfBlock = 131;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_216)
                                NumOfBlock = 227;

                            /*--- Read Auth0 - Read data from block ---*/
                            if (uFCoder.BlockRead_PK(writedata, NumOfBlock, KeyType, MFAKey) != 0)
                            {
                                uFCoder.ReaderUISignal(2, 2);
                                return;
                            }

                            // Only byte 3, AUTH0, is changed (to 0); the other bytes go back as they
                            // were read.
                            writedata[3] = 0;

                            /*--- Write Auth0 ---*/
                            if (uFCoder.BlockWrite_PK(writedata, NumOfBlock, KeyType, MFAKey) != 0)
                            {
                                uFCoder.ReaderUISignal(2, 2);
                                return;
                            }

                            // For every type, the access block is one below the password block.
                            if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_210)
                                NumOfBlock = 17;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_212)
                                NumOfBlock = 38;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_213)
                                NumOfBlock = 42;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_215)
                                NumOfBlock = 132;
                            else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_216)
                                NumOfBlock = 228;

                            /*--------------------- Read ACCESS ---------------------*/
                            byte[] writedata_ACCESS = new byte[16];

                            if (uFCoder.BlockRead_PK(writedata_ACCESS, NumOfBlock, KeyType, MFAKey) != 0)
                            {
                                uFCoder.ReaderUISignal(2, 2);
                                return;
                            }

                            // Only byte 0 is replaced; the remaining bytes are written back as
                            // they were read.
                            writedata_ACCESS[0] = 0x80;

                            /*--- Write ACCESS ---*/
                            if (uFCoder.BlockWrite_PK(writedata_ACCESS, NumOfBlock, KeyType, MFAKey) != 0)
                            {
                                uFCoder.ReaderUISignal(2, 2);
                                return;
                            }

                            vmConsole.fnConsoleMessageAdd("Password set successfully");

                            // Reached only after all four writes and both reads succeeded.
                            uFCoder.ReaderUISignal(1, 1);
                        }
                        else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_203)
                        {
                            // The type check above leaves NTAG203 out, so it lands here, although
                            // fnMakeReadOnly does process NTAG203 tags.
                            MessageBox.Show("NTAG203 is not supported.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, WinWriteTag, [SetPassword()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Handles only NTAG203, 213, 215 and 216 tags; other types return with no write and no
        /// signal. It first writes block 2 with bytes 2 and 3 set to 0xFF, then writes a
        /// type-specific block with three set bytes. Both writes use the same key and key type as
        /// SetPassword, and a failing call flashes failure and returns.
        /// </summary>
        private void fnMakeReadOnly()
        {
            try
            {
                DL_STATUS UFR_Status;

                byte[] aucWriteData = Enumerable.ToArray(Enumerable.Repeat<byte>(0, 16));

                byte bt_AUTH0 = 0x02;

                byte[] aucKey = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

                DLOGIC_CARD_TYPE DlCardType;
                unsafe
                {
                    byte CardType = 0x08;
                    UFR_Status = uFCoder.GetDlogicCardType(&CardType);
                    if (UFR_Status != DL_STATUS.UFR_OK)
                    {
                        uFCoder.ReaderUISignal(2, 2);
                        return;
                    }
                    DlCardType = (DLOGIC_CARD_TYPE)CardType;

                    if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_203 ||
                        DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_213 ||
                        DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_215 ||
                        DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_216)
                    {
                        byte ucKeyType = 0x60;
                        // Despite its name, bt_AUTH0 holds a block number: 2 for the first write,
                        // then the type's second block.
                        bt_AUTH0 = 0x02;
                        aucWriteData = Enumerable.ToArray(Enumerable.Repeat<byte>(0, 16));
                        aucWriteData[2] = 0xff;
                        aucWriteData[3] = 0xff;

                        UFR_Status = uFCoder.BlockWrite_PK(aucWriteData, bt_AUTH0, ucKeyType, aucKey);
                        if (UFR_Status != DL_STATUS.UFR_OK)
                        {
                            uFCoder.ReaderUISignal(2, 2);
                            return;
                        }

                        // A fresh zeroed buffer keeps block 2's 0xFF bytes out of the second
                        // write.
                        aucWriteData = Enumerable.ToArray(Enumerable.Repeat<byte>(0, 16));
                        // For example, NTAG213 writes ff 0f 00 and thirteen zero bytes to block
                        // 0x28 (40). NTAG215 writes ff 00 0f to block 0x82 (130), and NTAG216
                        // writes ff 3f 7f to block 0xE2 (226).
                        if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_203)
                        {
                            bt_AUTH0 = 0x28;
                            aucWriteData[0] = 0xff;
                            aucWriteData[1] = 0x11;
                            aucWriteData[2] = 0x00;
                        }
                        else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_213)
                        {
                            bt_AUTH0 = 0x28;
                            aucWriteData[0] = 0xff;
                            aucWriteData[1] = 0x0f;
                            aucWriteData[2] = 0x00;
                        }
                        else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_215)
                        {
                            bt_AUTH0 = 0x82;
                            aucWriteData[0] = 0xff;
                            aucWriteData[1] = 0x00;
                            aucWriteData[2] = 0x0f;
                        }
                        else if (DlCardType == DLOGIC_CARD_TYPE.DL_NTAG_216)
                        {
                            bt_AUTH0 = 0xE2;
                            aucWriteData[0] = 0xff;
                            aucWriteData[1] = 0x3f;
                            aucWriteData[2] = 0x7f;
                        }
                        UFR_Status = uFCoder.BlockWrite_PK(aucWriteData, bt_AUTH0, ucKeyType, aucKey);
                        if (UFR_Status != DL_STATUS.UFR_OK)
                        {
                            uFCoder.ReaderUISignal(2, 2);
                            return;
                        }
                        // Reached only after both writes have returned UFR_OK, so this flashes the
                        // success signal.
                        if (UFR_Status == DL_STATUS.UFR_OK)
                        {
                            uFCoder.ReaderUISignal(1, 1);
                        }
                        else
                        {
                            uFCoder.ReaderUISignal(2, 2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, WinWriteTag, [fnMakeReadOnly()] --> " + ex.Message);
            }
        }
    }
}
