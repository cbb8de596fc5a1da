/*
 * Holds the signed-in client's identity as static strings, empty until set; vmBlocks reads
 * ClientID, EmailAddress and Password and posts them with each request.
 */
using System;

namespace Zodiac.ViewModels
{
    internal class vmClientLogin
    {
        public vmClientLogin()
        {

        }

        public static string ClientID { get; set; } = String.Empty;
        public static string EmailAddress { get; set; } = String.Empty;
        public static string Password { get; set; } = String.Empty;
        public static string Expires { get; set; } = String.Empty;
        public static string Key { get; set; } = String.Empty;

    }
}
