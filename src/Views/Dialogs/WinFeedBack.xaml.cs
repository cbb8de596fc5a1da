/*
 * Lets the user send feedback to the server. On load, it prefills the email box from the login
 * view model and posts an empty multipart form to FeedBackTopicsGet, filling the topic combo box
 * from the XML reply. On submit, it checks topic, subject and comment, marks each failing control
 * and reports all problems at once; only a form with no errors is posted to FeedBackSubmit. Both
 * handlers treat the reply as XML whose Response/Return text is "success" on success; otherwise
 * Return and Message go to the console view model, as do exception messages. The window closes
 * itself only after a successful submit.
 */
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Media;


namespace Zodiac.Views.Dialogs
    {
    public partial class WinFeedBack : Window
        {
        public WinFeedBack()
            {
            InitializeComponent();
            }

        private async void FeedBack_Window_Loaded(object sender, RoutedEventArgs e)
            {
            var oHttpContent = new MultipartFormDataContent();
            System.Xml.Linq.XDocument oResponseXML = new System.Xml.Linq.XDocument();

            try
                {
                // Email is prefilled only when the login value is neither null nor empty; the box
                // stays editable, and its current text is what gets submitted.
                if (ViewModels.vmClientLogin.EmailAddress != null && ViewModels.vmClientLogin.EmailAddress != string.Empty)
                    {
                    this.txtEmailAddress.Text = ViewModels.vmClientLogin.EmailAddress;
                    }

                // Clearing first means the list holds only the topics from this reply.
                cboTopic.Items.Clear();
                // The form content has no fields added, so this request sends an empty multipart
                // body.
                HttpResponseMessage httpResponseMessage = await Code.ZodiacClient.oHttpClient.PostAsync(Code.ZodiacClient.BaseDomainURL + "/Home/FeedBackTopicsGet", oHttpContent);
                // Non-XML text makes Parse throw, and a missing expected element makes Element
                // return null so .Value throws; either way the catch logs it and the topic list
                // stays empty.
                oResponseXML = System.Xml.Linq.XDocument.Parse(await httpResponseMessage.Content.ReadAsStringAsync());
                httpResponseMessage.Dispose();

                // Trim lets whitespace around "success" still match, but the comparison is
                // case-sensitive.
                if (oResponseXML.Element("Response").Element("Return").Value.Trim() == "success")
                    {
                    // Each tblFeedBacks row adds its colTopic text as a plain string item, so
                    // SelectedItem at submit time yields that text.
                    foreach (System.Xml.Linq.XElement node in oResponseXML.Element("Response").Element("DocumentElement").Elements("tblFeedBacks").ToList())
                        {
                        this.cboTopic.Items.Add(node.Element("colTopic").Value);
                        }
                    }
                else
                    {
                    ViewModels.vmConsole.fnConsoleMessageAdd(oResponseXML.Element("Response").Element("Return").Value + "=" + oResponseXML.Element("Response").Element("Message").Value);
                    }

                // Runs after both success and failure replies, but is skipped when an exception is
                // thrown.
                Code.ZodiacClient.fnStatusMessageWrite("Ready.");
                }
            catch (System.Exception ex)
                {
                ViewModels.vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinFeedBack, [FeedBack_Window_Loaded()] --> " + ex.Message);
                }
            finally
                {
                oHttpContent = null;
                oResponseXML = null;
                }
            }

        private async void btnSubmitFeedBack_Click(object sender, RoutedEventArgs e)
            {
            var oHttpContent = new MultipartFormDataContent();
            System.Xml.Linq.XDocument oResponseXML = new System.Xml.Linq.XDocument();
            // Collects every validation message, so the user sees all problems in one box; an
            // empty value means the form passed.
            string sError = string.Empty;

            try
                {
                if (this.cboTopic.SelectedIndex < 0)
                    {
                    sError += "Please select a Topic for your comment.\r\n\r\n";
                    // Red marks a failing control, and Gray on valid input clears a mark left by
                    // an earlier attempt.
                    cboTopic.BorderBrush = Brushes.Red;
                    }
                else
                    {
                    cboTopic.BorderBrush = Brushes.Gray;
                    }

                // A subject of only spaces or line breaks counts as missing.
                if (string.IsNullOrEmpty(this.txtSubject.Text) || string.IsNullOrWhiteSpace(this.txtSubject.Text))
                    {
                    sError += "Please enter the Subject of your feedback.\r\n\r\n";
                    txtSubject.BorderBrush = Brushes.Red;
                    }
                else
                    {
                    txtSubject.BorderBrush = Brushes.Gray;
                    }

                if (string.IsNullOrEmpty(this.txtComment.Text) || string.IsNullOrWhiteSpace(this.txtComment.Text))
                    {
                    sError += "Please enter some Comment.\r\n\r\n";
                    txtComment.BorderBrush = Brushes.Red;
                    }
                else
                    {
                    txtComment.BorderBrush = Brushes.Gray;
                    }

                if (sError == string.Empty)
                    {
                    // Email is sent untrimmed and unvalidated and may be empty, while subject and
                    // comment are trimmed.
                    oHttpContent.Add(new StringContent(this.txtEmailAddress.Text), "txtEmailAddress");
                    // SelectedItem is not null here because the index check above passed.
                    oHttpContent.Add(new StringContent(this.cboTopic.SelectedItem.ToString()), "txtTopic");
                    oHttpContent.Add(new StringContent(this.txtSubject.Text.Trim()), "txtSubject");
                    oHttpContent.Add(new StringContent(this.txtComment.Text.Trim()), "txtComment");

                    HttpResponseMessage httpResponseMessage = await Code.ZodiacClient.oHttpClient.PostAsync(Code.ZodiacClient.BaseDomainURL + "/Home/FeedBackSubmit", oHttpContent);
                    oResponseXML = System.Xml.Linq.XDocument.Parse(await httpResponseMessage.Content.ReadAsStringAsync());
                    httpResponseMessage.Dispose();

                    if (oResponseXML.Element("Response").Element("Return").Value.Trim() == "success")
                        {
                        // Because the window closes only on success, the typed text stays in place
                        // for another try when the server rejects it.
                        this.Close();
                        }
                    else
                        {
                        ViewModels.vmConsole.fnConsoleMessageAdd(oResponseXML.Element("Response").Element("Return").Value + "=" + oResponseXML.Element("Response").Element("Message").Value);
                        }

                    Code.ZodiacClient.fnStatusMessageWrite("Ready.");
                    }
                else
                    {
                    // Nothing is posted when validation fails.
                    MessageBox.Show(sError, "Entry Error");
                    return;
                    }
                }
            catch (System.Exception ex)
                {
                ViewModels.vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, WinFeedBack, [btnSubmitFeedBack_Click()] --> " + ex.Message);
                }
            finally
                {
                oHttpContent = null;
                oResponseXML = null;
                }
            }
        }
    }
