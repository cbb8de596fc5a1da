/*
 * Stores licence details and hardware identifiers as static strings shared across the application,
 * each starting empty; the class has no behaviour, and its instances carry no state.
 */
using System;
using Zodiac.Code;
using Zodiac.Models;

namespace Zodiac.ViewModels
{
    internal class vmLicense
    {
        public vmLicense()
        {
        }

        public static string EmailAddress { get; set; } = String.Empty;
        public static string LicenseKey { get; set; } = String.Empty;
        public static string CPUSerial { get; set; } = String.Empty;
        public static string HardDriveSerial { get; set; } = String.Empty;
        public static string MotherboardSerial { get; set; } = String.Empty;
        public static string MotherboardManufacturer { get; set; } = String.Empty;
        public static String MotherboardProduct { get; set; } = String.Empty;
        public static string ExpiryDate { get; set; } = String.Empty;

    }
}
