/*
 * Reads the date of the installed package from CMP/pck.info in the working folder. The file holds
 * the date as text, for example 2024-03-01. A missing file or an unreadable date throws.
 */
using System;
using System.Globalization;
using System.IO;

namespace AktapLicenseManager.Helpers
{
    // Paket dosyalarından bilgi okur.
    public static class DataHelper
    {
        public static DateTime GetVersionDateFromFile()
        {
            string file = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "CMP"), "pck.info");
            return DateTime.Parse(File.ReadAllText(file).Trim(), CultureInfo.InvariantCulture);
        }
    }
}
