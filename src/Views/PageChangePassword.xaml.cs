/*
 * Runs a WPF page where a client changes the account password. Pressing save first checks the
 * connection, then validates the inputs, collecting every problem into one message and marking
 * each field red or gray. Only when nothing fails are the fields posted as multipart form data to
 * the server's ChangePassword endpoint. The reply's Response/Return value picks the outcome, and
 * on "success" the new credentials are encrypted into the stored credential file and copied into
 * the login view model. Exceptions are written to the console view model, not shown in a dialog.
 */
using System;
using System.Net.Http;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Zodiac.Code;
using Zodiac.ViewModels;


namespace Zodiac.Views
{
	public partial class PageChangePassword : Page
	{
		public PageChangePassword()
		{
			InitializeComponent();
		}

		private async void btnGoBack_Click(object sender, RoutedEventArgs e)
		{
			await MainWindow.fnGoBack();
		}

		private async void btnSavePassword_Click(object sender, RoutedEventArgs e)
		{
			MultipartFormDataContent form = new MultipartFormDataContent();
			string sError = string.Empty;
			XDocument oResponse = new XDocument();
			string sEncryptedPayload = string.Empty;
			try
			{
                // Validation and posting happen only when the connection check returns true;
                // otherwise only a status message is written.
                if (await ZodiacClient.fnCheckConnection() == true)
				{					
					// An empty or whitespace-only address such as "  " counts as missing, and only
					// a nonblank one is checked for format.
					if (string.IsNullOrEmpty(txtEmailAddress.Text) || string.IsNullOrWhiteSpace(txtEmailAddress.Text))
					{
						txtEmailAddress.BorderBrush = Brushes.Red;
						sError = sError + "Please type in your current email address.\r\n";
					}
					else if (ZodiacClient.fnIsValidEmail(txtEmailAddress.Text) == true)
					{
						txtEmailAddress.BorderBrush = Brushes.Gray;
					}
					else
					{
						txtEmailAddress.BorderBrush = Brushes.Red;
						sError = sError + "Please type a valid current email address.\r\n";
					}

					// The current password is checked only for being blank, not for format.
					if (string.IsNullOrEmpty(txtPasswordCurrent.Password) || string.IsNullOrWhiteSpace(txtPasswordCurrent.Password))
					{
						txtPasswordCurrent.BorderBrush = Brushes.Red;
						sError = sError + "Please type in your current password.\r\n";
					}
					else
					{
						txtPasswordCurrent.BorderBrush = Brushes.Gray;
					}

					// The retyped password is compared only when the first is nonblank, using a
					// case-sensitive ordinal comparison, so "Abc" and "abc" do not match.
					if (string.IsNullOrEmpty(txtPasswordNew1.Password) || string.IsNullOrWhiteSpace(txtPasswordNew1.Password))
					{
						txtPasswordNew1.BorderBrush = Brushes.Red;
						sError = sError + "Please type in your new password.\r\n";
					}
                    else if (string.Equals(txtPasswordNew1.Password, txtPasswordNew2.Password) == true)
					{
						txtPasswordNew1.BorderBrush = Brushes.Gray;
						txtPasswordNew2.BorderBrush = Brushes.Gray;
					}
					else
					{
						txtPasswordNew1.BorderBrush = Brushes.Red;
						txtPasswordNew2.BorderBrush = Brushes.Red;
						sError = sError + "New Password and Retype New Password do not match.\r\n";
					}

					// Messages accumulate, so an empty string means every check passed; a blank
					// email plus mismatched passwords gives two lines in one dialog.
					if (sError == string.Empty)
					{						
						form.Add(new StringContent(txtEmailAddress.Text), "txtEmailAddress");
						form.Add(new StringContent(txtPasswordCurrent.Password), "txtPasswordCurrent");
						form.Add(new StringContent(txtPasswordNew1.Password), "txtPasswordNew1");
						form.Add(new StringContent(txtPasswordNew2.Password), "txtPasswordNew2");

						using HttpResponseMessage vResponse = await ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Clients/ChangePassword", form);
						// A body that is not XML, or lacks Response/Return, throws and ends the
						// handler through the catch below, which logs it.
						oResponse = XDocument.Parse(await vResponse.Content.ReadAsStringAsync());

						switch (oResponse.Element("Response").Element("Return").Value)
						{
							case "success":
								// SecurityElement.Escape encodes XML special characters, so a
								// password containing < or & keeps the Login element well formed;
								// the email is trimmed but the password is not.
								sEncryptedPayload = "<Login>" +
													"<EmailAddress>" + SecurityElement.Escape(this.txtEmailAddress.Text.Trim()) + "</EmailAddress>" +
													"<Password>" + SecurityElement.Escape(this.txtPasswordNew1.Password) + "</Password>" +
													"</Login>";
								// The existing credential file is loaded, only its PayLoad element
								// is replaced with the encrypted text, and the file is saved back.
								XDocument xCredentials = XDocument.Load(MainWindow.CredentialData);
								sEncryptedPayload = ZodiacClient.fnEncrypt(sEncryptedPayload);
								xCredentials.Root.SetElementValue("PayLoad", sEncryptedPayload);
								xCredentials.Save(MainWindow.CredentialData);

								// The view model receives the untrimmed email, while the file
								// stores the trimmed one.
								vmClientLogin.EmailAddress = this.txtEmailAddress.Text;
								vmClientLogin.Password = this.txtPasswordNew1.Password;

								MainWindow.fnGoToRoot();

								MessageBox.Show(oResponse.Element("Response").Element("Message").Value, oResponse.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Information);
								break;
							// A server-side "Exception" reply goes to the console with no dialog;
							// any other Return value is shown as an error box using that value as
							// the caption.
							case "Exception":
								vmConsole.fnConsoleMessageAdd(oResponse.Element("Response").Element("Return").Value + "=" + oResponse.Element("Response").Element("Message").Value);
								break;
							default:
								MessageBox.Show(oResponse.Element("Response").Element("Message").Value, oResponse.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Error);
								break;
						}
					}
					else
					{
						MessageBox.Show(sError, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					}

					// "Ready." is written after every connected path that does not throw.
					ZodiacClient.fnStatusMessageWrite("Ready.");
				}
				else
				{
					ZodiacClient.fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
				}
			}
			catch (Exception ex)
			{
				vmConsole.fnConsoleMessageAdd("Exception in Zodiac Client, PageChangePassword, [btnSavePassword_Click()] --> " + ex.Message);
			}
			finally
			{
				form = null;
				sError = null;
				oResponse = null;
			}
		}
	}
}
