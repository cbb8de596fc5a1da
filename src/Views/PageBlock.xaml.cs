using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Zodiac.Models;
using Zodiac.ViewModels;
using Zodiac.Views.Dialogs;

namespace Zodiac.Views
{
    /// <summary>
    /// Interaction logic for PageBlock.xaml
    /// </summary>
    public partial class PageBlock : Page
    {
        public PageBlock()
        {
            InitializeComponent();

            // This runs after InitializeComponent, which creates the ListBoxes. Binding to the
            // shared collections lets later changes to them show on this page.
            lsbSites.ItemsSource = vmSites.obcSites;   // Assigns the list of Sites to the Listbox Control
            lsbBlocks.ItemsSource = vmBlocks.obcBlocks;  // Assigns the list of Blocks to the Listbox Control

        }//end of constructor


        #region "-------------------- USER INTERFACE --------------------"

        /// <summary>
        /// Event handler for the Go Back button.
        /// Calls the fnGoBack method in MainWindow to navigate to the previous page.
        /// </summary>

        private async void btnGoBack_Click(object sender, RoutedEventArgs e)
        {

            await MainWindow.fnGoBack();   // Calls the method to navigate back

        }//end of the controller method btnGoBack_Click()


        /// <summary>
        /// Event handler for the Add Block button.
        /// Checks if a site is selected before opening the WinBlockAdd dialog for adding a new block.
        /// </summary>
        
        private void btnAddBlock_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                if (vmBlocks.SelectedSite == null)   // Check if a site is selected
                {

                    MessageBox.Show("Please select a Site first", "Site Not Selected");   // Display a message if no site is selected

                }
                else
                {

                    MainWindow.fnShowDialog(new WinBlockAdd());   // Show the dialog for adding a new block

                }//end of if-else STATEMENT

            }
            catch(Exception ex) { vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageBlock [btnAddBlock_Click()] --> " + ex.Message); }   // Log any exception to the console view model

        }//end of the controller method btnAddBlock_Click()


        /// <summary>
        /// Event handler for the selection change in the blocks ListBox.
        /// Updates the SelectedBlock property in the vmBlocks ViewModel with the currently selected block.
        /// </summary>

        private void lsbBlocks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                // The result is null when nothing is selected, for example after the selected
                // block is removed. An item that is not a Block throws here and is logged.
                vmBlocks.SelectedBlock = (Block)lsbBlocks.SelectedItem;   // Sets the selected block in the view model
            }
            catch (Exception ex)
            {

                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageBlock, [lsbBlocks_SelectionChanged()] --> " + ex.Message);   // Log any exception to the console view model

            }//end of try-catch BLOCK

        }//end of the controller method lsbBlocks_SelectionChanged()


        /// <summary>
        /// Asynchronous event handler for the selection change in the sites ListBox.
        /// Sets the selected site in the view model. If a site is selected, collapses the Expander for Sites and
        /// expands the Expander for Blocks. Clears the selected block and calls the method to fetch blocks for the selected site.
        /// </summary>

        private async void lsbSites_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                vmBlocks.SelectedSite = (Site)lsbSites.SelectedItem;   // Sets the selected site in the view model

                // SelectedItem is null when the selection is cleared. In that case the expanders
                // and the block list are left as they are.
                if (vmBlocks.SelectedSite != null)   // If a site is selected
                {

                    expSites.IsExpanded = false;    // Close the Sites expander
                    expBlocks.IsExpanded = true;   // Open the Blocks expander
                    // The old block is cleared before the fetch, so Edit or Delete cannot act on a
                    // block from the previous site while the new list loads.
                    vmBlocks.SelectedBlock = null;   // No block has been selected yet
                    // An exception from the awaited fetch comes back here and is logged by the
                    // catch. Without the catch it would escape this async void handler.
                    await vmBlocks.fnBlocksGet();   // Get the blocks for the selected site
                }

            }
            catch (Exception ex)
            {

                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageBlock, [lsbSites_SelectionChanged()] --> " + ex.Message);   // Log any exception to the console view model

            }//end of try-catch BLOCK

        }//end of the controller method lsbSites_SelectionChanged()


        /// <summary>
        /// Event handler for the Edit option in the context menu of the Blocks Listbox.
        /// Checks if a block is selected before opening the WinBlockEdit dialog for editing that block.
        /// </summary>

        private void conmenBlockEdit_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                if (vmBlocks.SelectedBlock == null)   // Check if a block is selected
                {

                    MessageBox.Show("Please select a Block first.", "Block Not Selected");   // Display a message if no block is selected

                }
                else
                {

                    MainWindow.fnShowDialog(new WinBlockEdit());   // Show the dialog for editing the selected block

                }//end of if-else STATEMENT

            }
            catch (Exception ex) { vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageBlock [conmenBlockEdit_Click()] --> " + ex.Message); }   // Log any exception to the console view model

        }//end of the controller method conmenBlockEdit_Click()


        /// <summary>
        /// Event handler for when the Sites Expander is expanded.
        /// Collapses the Blocks Expander if it is not null.
        /// </summary>

        private void expSites_Expanded(object sender, RoutedEventArgs e)
        {

            try
            {
                // expBlocks is declared after expSites in the XAML. It may still be null if this
                // runs while InitializeComponent is building the page.
                if (expBlocks != null)   // Check if the blocks expander is not null
                {
                    expBlocks.IsExpanded = false;   // Collapse the block expander
                }

            }
            catch (Exception) { }

        }//end of the controller method expSites_Expanded()


        /// <summary>
        /// Asynchronous event handler for the Delete option in the context menu of the Blocks ListBox.
        /// Ensures that a site and block are selected, then asks for confirmation before deleting the selected block.
        /// If confirmed, it sends a POST request to delete the block, handles the response, and updates the UI accordingly.
        /// </summary>
        
        private async void conmenBlockDelete_Click(object sender, RoutedEventArgs e)
        {
            // These are declared outside the try so the finally block can reach them.
            MultipartFormDataContent formContent = new MultipartFormDataContent();    // Class instance to hold the form content
            XDocument xDoc = new XDocument();   // Class instance for XML parsing of the response

            try
            {
                if (vmBlocks.SelectedSite == null)   // Check if a site is selected
                {

                    MessageBox.Show("Please select a Site first.", "No Site Selected", MessageBoxButton.OK, MessageBoxImage.Error);   // Display a message if no site is selected

                    return;   // Exit the method

                }//end if STATEMENT


                if (vmBlocks.SelectedBlock == null)   // Check if a block is selected
                {

                    MessageBox.Show("Please select a Site first, then Block.", "No Block Selected", MessageBoxButton.OK, MessageBoxImage.Error);   // Display a message if no block is selected

                    return;   // Exit the method

                }//end if STATEMENT


                // Only Yes goes ahead. No, or closing the box, leaves everything unchanged.
                if (MessageBox.Show("Are you sure you want to delete this Block permanently?  \r\n\r\nAll other Points and Field Activities relating to this Block will be deleted as well.  \r\n\r\nDelete Block?", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)   // Ask for confirmation
                {

                    // Kept, so the block removed below is the one deleted even if another block
                    // is selected while the request is out.
                    Block oBlock = vmBlocks.SelectedBlock;

                    // The login details go with every request as form fields. A null value makes
                    // StringContent throw before anything is sent.
                    formContent.Add(new StringContent(vmClientLogin.ClientID), "txtClientID");   // Add the Client ID to the form content
                    formContent.Add(new StringContent(vmClientLogin.EmailAddress), "txtEmailAddress");   // Add the email address to the form content
                    formContent.Add(new StringContent(vmClientLogin.Password), "txtPassword");   // Add the password to the form content

                    // The server receives both the site and the block numbers, so both selections
                    // are checked above.
                    formContent.Add(new StringContent(vmBlocks.SelectedSite.AutoNumberSite.ToString()), "txtAutoNumberSite");   // Add the autonumber of the selected site to the form content
                    formContent.Add(new StringContent(oBlock.AutoNumberBlock.ToString()), "txtAutoNumberBlock");   // Add the autonumber of the selected block to the form content

                    //Perform POST

                    using HttpResponseMessage responseMessage = await Code.ZodiacClient.oHttpClient.PostAsync(Code.ZodiacClient.BaseDomainURL + "/Clients/BlockDelete", formContent);   // Send a POST request to delete the block

                    // The body is parsed whatever the HTTP status code. A body that is not XML
                    // throws, and the catch below logs it.
                    xDoc = XDocument.Parse(await responseMessage.Content.ReadAsStringAsync());   // Parse the XML response

                    // A missing Response or Return element throws NullReferenceException, which
                    // the catch below logs. The match is case-sensitive, so only the exact text
                    // "success" updates the local lists.
                    switch (xDoc.Element("Response").Element("Return").Value)   // Switch on the response
                    {
                         case "success":
                            // Walks backwards so RemoveAt only shifts items already checked. With
                            // five points, removing index 3 moves the old index 4 down to 3, which
                            // the loop has already passed.
                            for (int iPointIdx = vmPoints.obcPoints.Count - 1; iPointIdx >= 0; iPointIdx--)
                            {
                                // Compares with the block kept before the request, the one deleted.
                                if (vmPoints.obcPoints[iPointIdx].AutoNumberBlock == oBlock.AutoNumberBlock) { vmPoints.obcPoints.RemoveAt(iPointIdx); }
                            }

                            // Removing the selected item from the bound collection can change the
                            // ListBox selection and run lsbBlocks_SelectionChanged, which
                            // overwrites SelectedBlock.
                            vmBlocks.obcBlocks.Remove(oBlock);
                            vmBlocks.SelectedBlock = null;
                             break;

                        case "Exception":   // If an exception occurs on the server
                             vmConsole.fnConsoleMessageAdd(xDoc.Element("Response").Element("Return").Value + "=" + xDoc.Element("Response").Element("Message").Value);   // Log the exception
                             break;

                         // Any other Return value is shown to the user, with Return as the
                         // caption. This also needs a Message element.
                         default:
                             MessageBox.Show(xDoc.Element("Response").Element("Message").Value, xDoc.Element("Response").Element("Return").Value);   // Handle unexpected responses
                             break;
                    
                    }//end of switch-case STATEMENT

                }//end of if STATEMENT

            }
            catch(Exception ex) { vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageBlock [conmenBlockDelete_Click()] --> " + ex.Message); }   // Log any exception to the console view model
            finally
            {

                formContent.Dispose();   // Release the form content
                xDoc = null;   // Clear the XML document

            }//end of try-catch-finally BLOCK

        }//end of the controller method conmenBlockDelete_Click()

        #endregion

    }//end of the class PageBlock

}//end of the namespace Zodiac.Views
