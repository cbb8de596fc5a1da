/*
 * Connects the desktop client to the Zodiac server over HTTP and SignalR: it checks the license,
 * signs the user in again from saved credentials, loads the bulletin board and opens the live hub.
 * fnStartup and fnStartUpB each get the bulletin board, test the connection, confirm the license,
 * then post the saved login to either the client or the staff endpoint. Every request goes through
 * the one shared oHttpClient to BaseDomainURL, and replies are XML with a Response/Return element.
 * The license and credential files hold an encrypted PayLoad that fnDecrypt turns back into XML,
 * and fnEncrypt produces it. Results land in static view-model fields, menus and page navigation.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Zodiac.ViewModels;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Zodiac.Views;
using Zodiac.Views.Dialogs;

namespace Zodiac.Code
{
    /// <summary>
    /// All members are static, so connection, login and hub state are shared by the whole
    /// application.
    /// </summary>
    internal class ZodiacClient
    {
        /// <summary>
        /// Chooses the server in BaseDomainURL: exactly "Production" gives the first address, and
        /// any other value gives the second.
        /// </summary>
        private static string sDevelopmentMode = "Production";
        /// <summary>
        /// The text hashed by SHA-256 into the AES key in fnEncrypt and fnDecrypt. Changing it
        /// makes existing license and credential payloads unreadable.
        /// </summary>
        private static string sEncryptionKey = "YOUR_ENCRYPTION_KEY";
        public static string BaseDomainURL
        {
            get
            {
                // ZODIAC_SERVER_URL, when set, points the client at another server, such as the
                // stand-in under stubs/ZodiacServer (e.g. http://127.0.0.1:5080).
                string sServerURL = Environment.GetEnvironmentVariable("ZODIAC_SERVER_URL");
                // An environment variable that is set and non-empty wins over the mode switch.
                // Trailing slashes are trimmed so that paths such as "/License/LicenseStatus" can
                // be appended without doubling the slash. A value ending in "//" loses both
                // slashes.
                if (!string.IsNullOrEmpty(sServerURL))
                    return sServerURL.TrimEnd('/');
                if (sDevelopmentMode == "Production")
                    return "https://www.app-server.example";
                else
                    return "http://staging.app-server.example";
            }
        }
        /// <summary>
        /// Null until fnStartSignalR builds it, and set back to null by ZodiacHub_Closed, so any
        /// code that reads it must check for null first.
        /// </summary>
        internal static HubConnection ZodiacHub;
        /// <summary>
        /// Set to true by the successful login branches below. fnStartup and fnStartUpB read it to
        /// decide whether to load sites.
        /// </summary>
        public static bool IsAuthenticated { get; set; } = false;
        /// <summary>
        /// True once StartAsync has finished, and false again when the hub raises Closed.
        /// </summary>
        internal static bool bSignalRStarted = false;
        public static string sCurrency = "USD $ ";
        /// <summary>
        /// Sent to the server as txtVersion when the bulletin board is fetched.
        /// </summary>
        internal static string Version = "4.0.0.0";
        /// <summary>
        /// One HttpClient is shared by every request in this class, so settings changed on it, such
        /// as headers or the timeout, apply to all calls.
        /// </summary>
        public static HttpClient oHttpClient = new HttpClient();
        public static bool fnIsValidEmail(string sEmail)
        {
            // The 250 ms limit makes a slow match throw RegexMatchTimeoutException instead of
            // returning. A null input throws ArgumentNullException.
            return System.Text.RegularExpressions.Regex.IsMatch(sEmail, @"^[^@\s]+@[^@\s]+\.[^@\s]+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
        }
        /// <summary>
        /// Returns the Base64 form of the AES-encrypted UTF-16 text, or a string starting with
        /// "error=" if anything throws. Callers that parse the result as XML will then fail to
        /// parse, and that failure reaches their own catch.
        /// </summary>
        internal static string fnEncrypt(string toEncrypt)
        {
            string encryptResult="";
            try
            {
                using (var aes = Aes.Create())
                {
                    using (HashAlgorithm sha256 = System.Security.Cryptography.SHA256.Create())
                    {
                        // The IV comes from an Rfc2898DeriveBytes object built on
                        // vmLicense.CPUSerial with a salt-size argument of 20.
                        Rfc2898DeriveBytes ivGenerator = new Rfc2898DeriveBytes(Zodiac.ViewModels.vmLicense.CPUSerial, 20);
                        aes.Padding = PaddingMode.PKCS7;
                        aes.Mode = CipherMode.ECB;
                        aes.IV = ivGenerator.GetBytes(16);
                        // SHA-256 always yields 32 bytes, so the key is AES-256 whatever the
                        // length of sEncryptionKey. fnDecrypt must derive its key the same way.
                        aes.Key = sha256.ComputeHash(Encoding.Unicode.GetBytes(sEncryptionKey));
                        var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                        using (var ms = new MemoryStream())
                        {
                            using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                            {
                                // The writer uses UTF-16, so each character takes two bytes before
                                // padding. PKCS7 then pads the data up to the next 16-byte block,
                                // adding a full block when the data is already a multiple of 16.
                                using (var sw = new StreamWriter(cs, Encoding.Unicode))
                                {
                                    sw.Write(toEncrypt);
                                    sw.Flush();
                                    // FlushFinalBlock writes the padded last block into the
                                    // MemoryStream. Without it, ms.ToArray below would miss the
                                    // tail of the ciphertext.
                                    cs.FlushFinalBlock();
                                }
                            }
                            // Read after the CryptoStream and the writer are disposed, so the
                            // buffer holds the complete ciphertext. Base64 turns every 3 bytes
                            // into 4 characters, so 16 bytes become 24 characters.
                            encryptResult = Convert.ToBase64String(ms.ToArray());
                        }
                        return encryptResult;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is returned rather than thrown, so a caller cannot tell an
                // error from real data except by the "error=" prefix.
                return "error=" + ex.Message + "\r\n" + ex.InnerException?.ToString();
            }
            finally
            {
                // The return value has already been evaluated, so clearing the local here does not
                // change what the caller receives.
                encryptResult = null;
            }
        }
        /// <summary>
        /// Reverses fnEncrypt: it takes Base64 input, uses the same SHA-256 key, ECB mode and PKCS7
        /// padding, and returns the plaintext or an "error=" string.
        /// </summary>
        internal static string fnDecrypt(string cipherString)
        {
            string decryptResult = "";
            try
            {
                using (var aes = Aes.Create())
                {
                    using (SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
                    {
                        Rfc2898DeriveBytes ivGenerator = new Rfc2898DeriveBytes(Zodiac.ViewModels.vmLicense.CPUSerial, 20);
                        byte[] byKey = Encoding.Unicode.GetBytes(sEncryptionKey);
                        byte[] byCipherKey = sha256.ComputeHash(byKey);
                        aes.Padding = PaddingMode.PKCS7;
                        aes.Mode = CipherMode.ECB;
                        aes.Key = byCipherKey;
                        aes.IV = ivGenerator.GetBytes(16);
                        var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                        // Convert.FromBase64String throws FormatException on text that is not
                        // Base64, and a wrong key usually shows up as a padding error while
                        // reading. Both cases end in the catch below.
                        using (var ms = new MemoryStream(Convert.FromBase64String(cipherString)))
                        {
                            using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                            {
                                // No encoding is given, so StreamReader takes the encoding from a
                                // byte-order mark at the start of the plaintext and falls back to
                                // UTF-8 when there is none.
                                using (var sr = new StreamReader(cs))
                                {
                                    decryptResult = sr.ReadToEnd();
                                }
                            }
                        }
                    }
                }
                return decryptResult;
            }
            catch (Exception ex)
            {
                // Same "error=" convention as fnEncrypt. fnStartup passes this straight to
                // XDocument.Parse, which then throws into its catch.
                return "error=" + ex.Message + "\r\n" + ex.InnerException?.ToString();
            }
            finally
            {
                decryptResult = null;
            }
        }
        /// <summary>
        /// Startup path for a license kept in the local license file. It fetches the bulletin
        /// board, validates the stored license with the server, restores the saved login and loads
        /// sites once authenticated. Any exception, including a missing file or a missing XML
        /// element, is logged to the console, and the method returns without rethrowing.
        /// </summary>
        public static async Task fnStartup()
        {
            XDocument xDocDB = new XDocument();
            XDocument xDocLicense = new XDocument();
            MultipartFormDataContent form = new MultipartFormDataContent();
            string sData = "";
            XDocument xDocResponse = new XDocument();
            XDocument xDocLoginB = new XDocument();
            XDocument xDocLogin = new XDocument();
            MultipartFormDataContent formLogin = new MultipartFormDataContent();
            XDocument xDocLoginSever = new XDocument();
            NameValueCollection nvcParam = new NameValueCollection();
            try
            {
                // This runs before the connection check, so it is tried even when offline. Its own
                // catch logs the failure.
                await fnBulletinBoardGet();
                //if om startup (start session) license and login pull from local file.
                xDocDB = XDocument.Parse(File.ReadAllText(MainWindow.LicenseData));
                // The file is XML whose Root/PayLoad text is the encrypted License document.
                // Reading and decrypting it happen before the connection check, so a missing or
                // unreadable file ends in the catch even with no network.
                xDocLicense = XDocument.Parse(fnDecrypt(xDocDB.Element("Root").Element("PayLoad").Value.Trim()));
                // Runs only when the server answers 200 on its connection probe. Otherwise it only
                // writes the offline status message.
                if (await fnCheckConnection())
                {
                    // An empty stored email is treated as having no license, and control goes to
                    // the PageNoLicense branch below without contacting the license endpoint.
                    if (xDocLicense.Element("License").Element("EmailAddress").Value.Trim() != "")
                    {
                        form.Add(new StringContent(xDocLicense.Element("License").Element("OrderID").Value), "txtOrderID");
                        form.Add(new StringContent(xDocLicense.Element("License").Element("EmailAddress").Value), "txtEmailAddress");
                        form.Add(new StringContent(xDocLicense.Element("License").Element("LicenseKey").Value), "txtLicenseKey");
                        form.Add(new StringContent(vmLicense.CPUSerial), "txtCPUSerial");
                        // Posts the stored order ID, email, key and this machine's CPU serial. The
                        // reply must contain Response/Return, and on success Response/Expires.
                        HttpResponseMessage vResponse = await Zodiac.Code.ZodiacClient.oHttpClient.PostAsync(BaseDomainURL + "/License/LicenseStatus", form);
                        sData = await vResponse.Content.ReadAsStringAsync();
                        xDocResponse = XDocument.Parse(sData);
                        vResponse.Dispose();
                        // Only an exact "success" (after trimming) accepts the license. Any other
                        // Return value shows the no-license page.
                        if (xDocResponse.Element("Response").Element("Return").Value.Trim() == "success")
                        {
                            vmLicense.EmailAddress = xDocLicense.Element("License").Element("EmailAddress").Value;
                            vmLicense.LicenseKey = xDocLicense.Element("License").Element("LicenseKey").Value;
                            // DateTime.Parse uses the current culture. The display format gives an
                            // abbreviated weekday in parentheses, 24-hour time, the day, the full
                            // month name and a four-digit year.
                            vmLicense.ExpiryDate = DateTime.Parse(xDocResponse.Element("Response").Element("Expires").Value).ToString("(ddd) HH:mm, dd MMMM yyyy");
                            // The state is set to LoggedOff before the login attempt, so every
                            // failed path below leaves it that way. Only a success switches it to
                            // LoggedIn.
                            MainWindow.fnLoginState("LoggedOff");
                            xDocLoginB = XDocument.Load(MainWindow.CredentialData);
                            // Credentials are stored the same way as the license: a Root/PayLoad
                            // element holding an encrypted Login document with EmailAddress and
                            // Password.
                            xDocLogin = XDocument.Parse(fnDecrypt(xDocLoginB.Root.Element("PayLoad").Value.Trim()));
                            // If either saved field is empty, no login request is sent. Home is
                            // shown, then the login page replaces it after one second.
                            if (string.IsNullOrEmpty(xDocLogin.Element("Login").Element("EmailAddress").Value) || string.IsNullOrEmpty(xDocLogin.Element("Login").Element("Password").Value))
                            {
                                await MainWindow.fnNavigate(new PageHome());
                                await Task.Delay(1000);
                                await MainWindow.fnNavigate(new PageLogin());
                            }
                            else
                            {
                                // The presence of "@" picks the endpoint. For example,
                                // "someone@host" goes to the client login, and a plain username
                                // goes to the staff login.
                                if (xDocLogin.Element("Login").Element("EmailAddress").Value.Contains("@"))
                                {
                                    formLogin.Add(new StringContent(xDocLogin.Element("Login").Element("EmailAddress").Value), "txtEmailAddress");
                                    formLogin.Add(new StringContent(xDocLogin.Element("Login").Element("Password").Value), "txtPassword");
                                    HttpResponseMessage vResponseLogin = await Zodiac.Code.ZodiacClient.oHttpClient.PostAsync(BaseDomainURL + "/Clients/Login", formLogin);
                                    sData = await vResponseLogin.Content.ReadAsStringAsync();
                                    xDocLoginSever = XDocument.Parse(sData);
                                    vResponseLogin.Dispose();
                                    // The switch is on the untrimmed Return value, unlike the
                                    // trimmed license check above, so surrounding whitespace sends
                                    // a reply to the default branch.
                                    switch (xDocLoginSever.Element("Response").Element("Return").Value)
                                    {
                                        case "success":
                                            IsAuthenticated = true;
                                            vmClientLogin.ClientID = xDocLoginSever.Element("Response").Element("DocumentElement").Element("tblLogin").Element("colClientID").Value;
                                            vmClientLogin.EmailAddress = xDocLogin.Element("Login").Element("EmailAddress").Value;
                                            vmClientLogin.Password = xDocLogin.Element("Login").Element("Password").Value;
                                            vmClientLogin.Key = xDocLoginSever.Element("Response").Element("DocumentElement").Element("tblLogin").Element("colKey").Value;
                                            // The follow-up loads run in this order before the
                                            // state becomes LoggedIn: menu, roles, staff order,
                                            // then live-activity visibility.
                                            Zodiac.Menus.vmMenus.fnMenuGet();
                                            await Zodiac.ViewModels.vmStaffs.fnRolesGet();
                                            await Zodiac.ViewModels.vmStaffs.fnStaffOrderGet();
                                            await PageHome.fnShowHideLiveActivities();
                                            MainWindow.fnLoginState("LoggedIn");
                                            break;
                                        // An "Exception" reply is written to the console as
                                        // Return=Message, and the user is sent to the login page
                                        // without a dialog.
                                        case "Exception":
                                            MainWindow.fnLoginState("LoggedOff");
                                            await MainWindow.fnNavigate(new PageHome());
                                            await Task.Delay(1000);
                                            await MainWindow.fnNavigate(new PageLogin());
                                            vmConsole.fnConsoleMessageAdd(xDocLoginSever.Element("Response").Element("Return").Value + "=" + xDocLoginSever.Element("Response").Element("Message").Value);
                                            break;
                                        // Any other Return value shows Message in a dialog with
                                        // Return as its title and a Hand icon.
                                        default:
                                            MainWindow.fnLoginState("LoggedOff");
                                            await MainWindow.fnNavigate(new PageHome());
                                            await Task.Delay(1000);
                                            await MainWindow.fnNavigate(new PageLogin());
                                            MessageBox.Show(xDocLoginSever.Element("Response").Element("Message").Value, xDocLoginSever.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Hand);
                                            break;
                                    }
                                }
                                else
                                {
                                    // The saved EmailAddress field is reused as the staff username
                                    // and posted as txtUsername.
                                    formLogin.Add(new StringContent(xDocLogin.Element("Login").Element("EmailAddress").Value), "txtUsername");
                                    formLogin.Add(new StringContent(xDocLogin.Element("Login").Element("Password").Value), "txtPassword");
                                    HttpResponseMessage vResponseLogin = await Zodiac.Code.ZodiacClient.oHttpClient.PostAsync(BaseDomainURL + "/Staff/StaffLogin", formLogin);
                                    sData = await vResponseLogin.Content.ReadAsStringAsync();
                                    xDocLoginSever = XDocument.Parse(sData);
                                    vResponseLogin.Dispose();
                                    switch (xDocLoginSever.Element("Response").Element("Return").Value)
                                    {
                                        case "success":
                                            // StartsWith is case-sensitive, so only a value
                                            // beginning with "Yes" forces the change-password
                                            // dialog. In that case IsAuthenticated stays false and
                                            // the state stays LoggedOff.
                                            if (xDocLoginSever.Element("Response").Element("DocumentElement").Element("tblStaffLogins").Element("colChangePasswordNextLogin").Value.StartsWith("Yes"))
                                            {
                                                nvcParam.Add("txtUsername", xDocLogin.Element("Login").Element("EmailAddress").Value);
                                                nvcParam.Add("txtPasswordCurrent", xDocLogin.Element("Login").Element("Password").Value);
                                                MessageBox.Show("You are required to change your password now.", "Change Password", MessageBoxButton.OK);
                                                // The dialog receives the username and current
                                                // password through the NameValueCollection under
                                                // txtUsername and txtPasswordCurrent.
                                                MainWindow.fnShowDialog(new WinStaffChangePassword(nvcParam));

                                            }
                                            else
                                            {
                                                IsAuthenticated = true;
                                                vmClientLogin.ClientID = xDocLoginSever.Element("Response").Element("DocumentElement").Element("tblStaffLogins").Element("colClientID").Value;
                                                vmClientLogin.EmailAddress = xDocLogin.Element("Login").Element("EmailAddress").Value;
                                                vmClientLogin.Password = xDocLogin.Element("Login").Element("Password").Value;
                                                // The staff path records an expiry date instead of a
                                                // key and skips fnStaffOrderGet, which the client
                                                // path calls.
                                                vmClientLogin.Expires= DateTime.Parse(xDocLoginSever.Element("Response").Element("DocumentElement").Element("tblStaffLogins").Element("colExpires").Value).ToString("(ddd) HH:mm, dd MMMM yyyy");
                                                Zodiac.Menus.vmMenus.fnMenuGet();
                                                await Zodiac.ViewModels.vmStaffs.fnRolesGet();
                                                await PageHome.fnShowHideLiveActivities();
                                                MainWindow.fnLoginState("LoggedIn");
                                            }
                                            break;
                                        case "Exception":
                                            MainWindow.fnLoginState("LoggedOff");
                                            await MainWindow.fnNavigate(new PageHome());
                                            await Task.Delay(1000);
                                            await MainWindow.fnNavigate(new PageLogin());
                                            vmConsole.fnConsoleMessageAdd(xDocLoginSever.Element("Response").Element("Return").Value + "=" + xDocLoginSever.Element("Response").Element("Message").Value);
                                            break;
                                        default:
                                            MainWindow.fnLoginState("LoggedOff");
                                            await MainWindow.fnNavigate(new PageHome());
                                            await Task.Delay(1000);
                                            await MainWindow.fnNavigate(new PageLogin());
                                            MessageBox.Show(xDocLoginSever.Element("Response").Element("Message").Value, xDocLoginSever.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Hand);
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A rejected license is logged, the menu is cleared, and PageNoLicense
                            // is shown one second after Home.
                            vmConsole.fnConsoleMessageAdd(xDocResponse.Element("Response").Element("Return").Value + "=" + xDocResponse.Element("Response").Element("Message").Value);
                            Zodiac.Menus.vmMenus.obcMenu.Clear();
                            await MainWindow.fnNavigate(new PageHome());
                            await Task.Delay(1000);
                            await MainWindow.fnNavigate(new PageNoLicense());
                        }
                    }
                    else
                    {
                        Zodiac.Menus.vmMenus.obcMenu.Clear();
                        await MainWindow.fnNavigate(new PageHome());
                        await Task.Delay(1000);
                        await MainWindow.fnNavigate(new PageNoLicense());
                    }                    
                    // Sites load only after a success branch has set IsAuthenticated, and before
                    // the final status message is written.
                    if (IsAuthenticated)
                    {
                        await Zodiac.ViewModels.vmSites.fnSitesGet();

                    }
                }
                else
                {
                    // This branch skips license and login entirely, and the lines after it still
                    // log "Done" and set the status to "Ready.".
                    fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
                vmConsole.fnConsoleMessageAdd("Code.Startup... Done");
                fnStatusMessageWrite("Ready.");
            }
            catch (Exception ex)
            {
                // Any exception in the steps above ends here, so later steps, including the
                // "Ready." status, do not run.
                vmConsole.fnConsoleMessageAdd("Exception in ZodiacClient, [fnStartup()] --> " + ex.Message);
            }
            finally
            {
                // Clearing the locals here does not dispose the MultipartFormDataContent objects.
                xDocDB = null;
                xDocLicense = null;
                form = null;
                sData = null;
                xDocResponse = null;
                xDocLoginB = null;
                xDocLogin = null;
                formLogin = null;
                xDocLoginSever = null;
                nvcParam = null;
            }
        }
        /// <summary>
        /// Startup path that identifies the license by hardware instead of the local license file.
        /// The server returns the license email and key for this CPU serial and motherboard, and
        /// the login part then runs as in fnStartup. It adds an "Expired" result that still records
        /// the expiry date.
        /// </summary>
        public static async Task fnStartUpB()
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            string sData = "";
            XDocument xDocResponse = new XDocument();
            XDocument xDocLoginB = new XDocument();
            XDocument xDocLogin = new XDocument();
            MultipartFormDataContent formLogin = new MultipartFormDataContent();
            XDocument xDocLoginSever = new XDocument();
            NameValueCollection nvcParam = new NameValueCollection();
            try
            {
                await fnBulletinBoardGet();
                if (await fnCheckConnection())
                {
                    // The three hardware values are the only license input here. If any of them is
                    // null, the StringContent constructor throws and the method ends in the catch.
                    form.Add(new StringContent(vmLicense.CPUSerial), "txtCPUSerial");
                    form.Add(new StringContent(vmLicense.MotherboardManufacturer), "txtMotherboardManufacturer");
                    form.Add(new StringContent(vmLicense.MotherboardProduct), "txtMotherboardProduct");
                    HttpResponseMessage vResponse = await Zodiac.Code.ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/License/LicenseStatusB", form);
                    sData = await vResponse.Content.ReadAsStringAsync();
                    xDocResponse = XDocument.Parse(sData);
                    vResponse.Dispose();
                    // The trimmed Return value selects one of three outcomes: "success" continues
                    // to login, "Expired" and any other value show the no-license page.
                    switch (xDocResponse.Element("Response").Element("Return").Value.Trim())
                    {
                        case "success":
                            vmLicense.EmailAddress = xDocResponse.Element("Response").Element("EmailAddress").Value;
                            vmLicense.LicenseKey = xDocResponse.Element("Response").Element("LicenseKey").Value;
                            // On success the email and key come from the server reply rather than
                            // from a local file.
                            vmLicense.ExpiryDate = DateTime.Parse(xDocResponse.Element("Response").Element("Expires").Value).ToString("(ddd) HH:mm, dd MMMM yyyy");
                            MainWindow.fnLoginState("LoggedOff");
                            xDocLoginB = XDocument.Load(MainWindow.CredentialData);
                            // The saved login file is decrypted in the same way as in fnStartup,
                            // and the same empty-field and "@" rules choose what happens next.
                            xDocLogin = XDocument.Parse(fnDecrypt(xDocLoginB.Root.Element("PayLoad").Value.Trim()));
                            if (string.IsNullOrEmpty(xDocLogin.Element("Login").Element("EmailAddress").Value) || string.IsNullOrEmpty(xDocLogin.Element("Login").Element("Password").Value))
                            {
                                await MainWindow.fnNavigate(new PageHome());
                                await Task.Delay(1000);
                                await MainWindow.fnNavigate(new PageLogin());
                            }
                            else
                            {
                                if (xDocLogin.Element("Login").Element("EmailAddress").Value.Contains("@"))
                                {
                                    formLogin.Add(new StringContent(xDocLogin.Element("Login").Element("EmailAddress").Value), "txtEmailAddress");
                                    formLogin.Add(new StringContent(xDocLogin.Element("Login").Element("Password").Value), "txtPassword");
                                    HttpResponseMessage vResponseLogin = await Zodiac.Code.ZodiacClient.oHttpClient.PostAsync(BaseDomainURL + "/Clients/Login", formLogin);
                                    sData = await vResponseLogin.Content.ReadAsStringAsync();
                                    xDocLoginSever = XDocument.Parse(sData);
                                    vResponseLogin.Dispose();
                                    switch (xDocLoginSever.Element("Response").Element("Return").Value)
                                    {
                                        case "success":
                                            IsAuthenticated = true;
                                            vmClientLogin.ClientID = xDocLoginSever.Element("Response").Element("DocumentElement").Element("tblLogin").Element("colClientID").Value;
                                            vmClientLogin.EmailAddress = xDocLogin.Element("Login").Element("EmailAddress").Value;
                                            vmClientLogin.Password = xDocLogin.Element("Login").Element("Password").Value;
                                            vmClientLogin.Key = xDocLoginSever.Element("Response").Element("DocumentElement").Element("tblLogin").Element("colKey").Value;
                                            Zodiac.Menus.vmMenus.fnMenuGet();
                                            await Zodiac.ViewModels.vmStaffs.fnRolesGet();
                                            await Zodiac.ViewModels.vmStaffs.fnStaffOrderGet();
                                            await PageHome.fnShowHideLiveActivities();
                                            MainWindow.fnLoginState("LoggedIn");
                                            break;
                                        case "Exception":
                                            MainWindow.fnLoginState("LoggedOff");
                                            await MainWindow.fnNavigate(new PageHome());
                                            await Task.Delay(1000);
                                            await MainWindow.fnNavigate(new PageLogin());
                                            vmConsole.fnConsoleMessageAdd(xDocLoginSever.Element("Response").Element("Return").Value + "=" + xDocLoginSever.Element("Response").Element("Message").Value);
                                            break;
                                        default:
                                            MainWindow.fnLoginState("LoggedOff");
                                            await MainWindow.fnNavigate(new PageHome());
                                            await Task.Delay(1000);
                                            await MainWindow.fnNavigate(new PageLogin());
                                            MessageBox.Show(xDocLoginSever.Element("Response").Element("Message").Value, xDocLoginSever.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Hand);
                                            break;
                                    }
                                }
                                else
                                {
                                    formLogin.Add(new StringContent(xDocLogin.Element("Login").Element("EmailAddress").Value), "txtUsername");
                                    formLogin.Add(new StringContent(xDocLogin.Element("Login").Element("Password").Value), "txtPassword");
                                    HttpResponseMessage vResponseLogin = await Zodiac.Code.ZodiacClient.oHttpClient.PostAsync(ZodiacClient.BaseDomainURL + "/Staff/StaffLogin", formLogin);
                                    sData = await vResponseLogin.Content.ReadAsStringAsync();
                                    xDocLoginSever = XDocument.Parse(sData);
                                    vResponseLogin.Dispose();
                                    switch (xDocLoginSever.Element("Response").Element("Return").Value)
                                    {
                                        case "success":
                                            if (xDocLoginSever.Element("Response").Element("DocumentElement").Element("tblStaffLogins").Element("colChangePasswordNextLogin").Value.StartsWith("Yes"))
                                            {
                                                nvcParam.Add("txtUsername", xDocLogin.Element("Login").Element("EmailAddress").Value);
                                                nvcParam.Add("txtPasswordCurrent", xDocLogin.Element("Login").Element("Password").Value);
                                                MessageBox.Show("You are required to change your password now.", "Change Password", MessageBoxButton.OK);
                                                MainWindow.fnShowDialog(new WinStaffChangePassword(nvcParam));

                                            }
                                            else
                                            {
                                                IsAuthenticated = true;
                                                vmClientLogin.ClientID = xDocLoginSever.Element("Response").Element("DocumentElement").Element("tblStaffLogins").Element("colClientID").Value;
                                                vmClientLogin.EmailAddress = xDocLogin.Element("Login").Element("EmailAddress").Value;
                                                vmClientLogin.Password = xDocLogin.Element("Login").Element("Password").Value;
                                                vmClientLogin.Expires = DateTime.Parse(xDocLoginSever.Element("Response").Element("DocumentElement").Element("tblStaffLogins").Element("colExpires").Value).ToString("(ddd) HH:mm, dd MMMM yyyy");
                                                Zodiac.Menus.vmMenus.fnMenuGet();
                                                await Zodiac.ViewModels.vmStaffs.fnRolesGet();
                                                await PageHome.fnShowHideLiveActivities();
                                                MainWindow.fnLoginState("LoggedIn");
                                            }
                                            break;
                                        case "Exception":
                                            MainWindow.fnLoginState("LoggedOff");
                                            await MainWindow.fnNavigate(new PageHome());
                                            await Task.Delay(1000);
                                            await MainWindow.fnNavigate(new PageLogin());
                                            vmConsole.fnConsoleMessageAdd(xDocLoginSever.Element("Response").Element("Return").Value + "=" + xDocLoginSever.Element("Response").Element("Message").Value);
                                            break;
                                        default:
                                            MainWindow.fnLoginState("LoggedOff");
                                            await MainWindow.fnNavigate(new PageHome());
                                            await Task.Delay(1000);
                                            await MainWindow.fnNavigate(new PageLogin());
                                            MessageBox.Show(xDocLoginSever.Element("Response").Element("Message").Value, xDocLoginSever.Element("Response").Element("Return").Value, MessageBoxButton.OK, MessageBoxImage.Hand);
                                            break;
                                    }
                                }
                            }
                            break;
                        // Unlike the default branch, this one also stores the server's Expires
                        // value so the page can show when the license ran out.
                        case "Expired":
                            vmLicense.ExpiryDate = DateTime.Parse(xDocResponse.Element("Response").Element("Expires").Value).ToString("(ddd) HH:mm, dd MMMM yyyy");
                            vmConsole.fnConsoleMessageAdd(xDocResponse.Element("Response").Element("Return").Value + "=" + xDocResponse.Element("Response").Element("Message").Value);
                            Zodiac.Menus.vmMenus.obcMenu.Clear();
                            await MainWindow.fnNavigate(new PageHome());
                            await Task.Delay(1000);
                            await MainWindow.fnNavigate(new PageNoLicense());
                            break;
                        // Any other reply, including "Exception", is logged as Return=Message and
                        // leads to the no-license page.
                        default:
                            vmConsole.fnConsoleMessageAdd(xDocResponse.Element("Response").Element("Return").Value + "=" + xDocResponse.Element("Response").Element("Message").Value);
                            Zodiac.Menus.vmMenus.obcMenu.Clear();
                            await MainWindow.fnNavigate(new PageHome());
                            await Task.Delay(1000);
                            await MainWindow.fnNavigate(new PageNoLicense());
                            break;
                    }
                    // Sites are fetched only when one of the login branches above set
                    // IsAuthenticated.
                    if (IsAuthenticated)
                    {
                        await Zodiac.ViewModels.vmSites.fnSitesGet();

                    }
                }
                else
                {
                    fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
                vmConsole.fnConsoleMessageAdd("Code.Startup... Done");
                fnStatusMessageWrite("Ready.");
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in ZodiacClient, [fnStartUpB()] --> " + ex.Message);
            }
            finally
            {
                form = null;
                sData = null;
                xDocResponse = null;
                xDocLoginB = null;
                xDocLogin = null;
                formLogin = null;
                xDocLoginSever = null;
                nvcParam = null;
            }
        }
        /// <summary>
        /// Builds a new hub connection each time it runs, registers its two server callbacks and
        /// the Closed handler, then starts it. It does nothing but write a status message when the
        /// server probe fails.
        /// </summary>
        internal static async Task fnStartSignalR()
        {
            string sResponse = "";
            try
            {
                if ( await fnCheckConnection())
                {
                    // The hub address is BaseDomainURL plus "/ZodiacHub", so it follows the same
                    // environment and mode choice as the HTTP calls.
                    ZodiacHub = new HubConnectionBuilder()
                    .WithUrl(BaseDomainURL + "/ZodiacHub")
                    .Build();
                    // When the server asks for credentials, the client calls fnHereIsMyCredentials
                    // with the stored login email and password and keeps the reply in the captured
                    // sResponse.
                    ZodiacHub.On("fnWhatsYourCredentials", async () =>
                    {
                        // vmClientLogin must already be filled in by a successful login, or the
                        // values passed here are whatever those fields hold at that moment.
                        sResponse = await ZodiacHub.InvokeAsync<string>("fnHereIsMyCredentials", vmClientLogin.EmailAddress, vmClientLogin.Password);
                    });
                    // Activity alerts from the server go straight to PageHome with their single
                    // string argument.
                    ZodiacHub.On<string>("fnActivityAlert", async sParam =>
                    {
                        await PageHome.fnActivityAlert(sParam);
                    });
                    // The handler is removed again inside ZodiacHub_Closed, so each new connection
                    // gets exactly one subscription.
                    ZodiacHub.Closed += ZodiacHub_Closed;
                    await ZodiacHub.StartAsync();
                    // Set only after StartAsync succeeds. A failed start throws into the catch and
                    // leaves the flag unchanged.
                    bSignalRStarted = true;
                    // fnSignalRStatus gets whatever sResponse holds after this 500 ms pause. If
                    // the credential exchange has not finished by then, it gets the empty string.
                    await Task.Delay(500);
                    PageHome.fnSignalRStatus(sResponse);
                    fnStatusMessageWrite("Ready.");
                }
                else
                {
                    fnStatusMessageWrite("No Internet Connection.  Could not contact Zodiac Pro Server.  The system may be down due to maintenance.  Please wait a while before trying again.");
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, ZodiacClient, [fnStartSignalR()] --> " + ex.Message);
            }
            finally
            {
                sResponse = null;
            }
        }
        /// <summary>
        /// Runs on every close, whether from fnCloseHub or a dropped connection. It clears the flag
        /// and the hub reference, then shows the start control and hides the stop control on the
        /// home page.
        /// </summary>
        private static async Task ZodiacHub_Closed(Exception arg)
        {
            try
            {
                bSignalRStarted = false;
                // The handler is detached before the reference is cleared, since ZodiacHub cannot
                // be reached once it is null.
                ZodiacHub.Closed -= ZodiacHub_Closed;
                // With the reference cleared, fnCloseHub does nothing until fnStartSignalR builds
                // a new connection.
                ZodiacHub = null;
                await Task.Delay(500);
                PageHome.fnSignalRStatus(null);
                // The visibility pair is always set together so that exactly one of the start and
                // stop controls is shown.
                MainWindow.oPageHomeViewModel.StartSignalR = Visibility.Visible;
                MainWindow.oPageHomeViewModel.StopSignalR = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, ZodiacClient, [ZodiacHub_Closed()] --> " + ex.Message);
            }
        }
        /// <summary>
        /// Stops the hub only when it exists and is Connected. Stopping raises Closed, so
        /// ZodiacHub_Closed then does the cleanup.
        /// </summary>
        internal static async Task fnCloseHub()
        {
            try
            {
                if (ZodiacHub != null)
                {
                    // A hub that is connecting or reconnecting is left running, because only the
                    // Connected state leads to StopAsync.
                    if (ZodiacHub.State == HubConnectionState.Connected)
                    {
                        await ZodiacHub.StopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, ZodiacClient, [fnCloseHub()] --> " + ex.Message);
            }
        }
        /// <summary>
        /// Posts an empty form to the server's probe path and returns true only for status 200. Any
        /// other status, including other 2xx codes, gives false, and an exception is logged and
        /// also gives false.
        /// </summary>
        internal static async Task<bool> fnCheckConnection()
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            try
            {
                using HttpResponseMessage vResponse = await oHttpClient.PostAsync(BaseDomainURL + "/Helpers/InternetConnected", form);
                // The response is disposed by the using declaration on every path out of the try
                // block.
                if (vResponse.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, Zodiac Pro, [fnCheckConnection()] --> " + ex.Message);
                return false;
            }
            finally
            {
                // The empty form is disposed whether the request succeeded, failed or threw.
                form.Dispose();
            }
        }
        /// <summary>
        /// Adds the local time to the message: "Ready." becomes "Ready. : [" followed by the long
        /// time string and "]".
        /// </summary>
        internal static void fnStatusMessageWrite(string sMessage)
        {
            MainWindow.fnStatusMessageWrite(sMessage + " : [" + DateTime.Now.ToLongTimeString() + "]");
        }
        /// <summary>
        /// This method is not async. The POST and the read block through .Result, and a Task that
        /// has already completed is returned, so callers that await it see all the work done before
        /// the await returns.
        /// </summary>
        internal static Task fnBulletinBoardGet()
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            XDocument xDocPayLoadB = new XDocument();
            try
            {
                // The client's Version string is the only value sent.
                form.Add(new StringContent(Version), "txtVersion");
                HttpResponseMessage vResponse = oHttpClient.PostAsync(BaseDomainURL + "/Clients/BulletinBoardClientGet", form).Result;
                xDocPayLoadB = XDocument.Parse(vResponse.Content.ReadAsStringAsync().Result);
                vResponse.Dispose();
                // Only "success" and "Exception" are handled. Any other Return value leaves the
                // bulletin board fields unchanged and logs nothing.
                switch (xDocPayLoadB.Element("Response").Element("Return").Value)
                {
                    case "success":
                        Zodiac.ViewModels.vmBulletingBoard.colVersion = xDocPayLoadB.Element("Response").Element("DocumentElement").Element("tblBulletinBoards").Element("colVersion").Value;
                        Zodiac.ViewModels.vmBulletingBoard.colMessage = xDocPayLoadB.Element("Response").Element("DocumentElement").Element("tblBulletinBoards").Element("colMessage").Value;
                        Zodiac.ViewModels.vmBulletingBoard.colBackgroundColor = xDocPayLoadB.Element("Response").Element("DocumentElement").Element("tblBulletinBoards").Element("colBackgroundColor").Value;
                        Zodiac.ViewModels.vmBulletingBoard.colTextColor = xDocPayLoadB.Element("Response").Element("DocumentElement").Element("tblBulletinBoards").Element("colTextColor").Value;
                        // bool.Parse accepts only "True" or "False", in any letter case and with
                        // surrounding whitespace. Any other text throws FormatException, which the
                        // catch logs. Fields assigned before that point keep their new values.
                        Zodiac.ViewModels.vmBulletingBoard.colModal = bool.Parse(xDocPayLoadB.Element("Response").Element("DocumentElement").Element("tblBulletinBoards").Element("colModal").Value);
                        Zodiac.ViewModels.vmBulletingBoard.colShowUpdate = bool.Parse(xDocPayLoadB.Element("Response").Element("DocumentElement").Element("tblBulletinBoards").Element("colShowUpdate").Value);
                        break;
                    case "Exception":
                        vmConsole.fnConsoleMessageAdd(xDocPayLoadB.Element("Response").Element("Return").Value + " : " + xDocPayLoadB.Element("Response").Element("Message").Value);
                        break;
                }
                // The same already-completed Task is returned on success and, below, on failure,
                // so callers cannot detect a failure from the return value.
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                // Exceptions from .Result come wrapped in AggregateException, so the logged
                // message is the outer wrapper's text.
                vmConsole.fnConsoleMessageAdd("Exception in ZodiacClient, ZodiacProgram [fnBulletinBoardGet()] --> " + ex.Message);
                return Task.CompletedTask;
            }
            finally
            {
                // The form is disposed and the parsed document dropped whichever path the method
                // took.
                form.Dispose();
                xDocPayLoadB = null;
            }
        }
    }
}
