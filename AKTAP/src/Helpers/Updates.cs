/*
 * Decides whether an update should run by comparing a version record with the local installation.
 * It answers true only when the package's exe and Guncelle.exe both exist in the working
 * directory, the first MAC address differs from the uploader's, CMP/pck.info exists, and the
 * published date is later than the date DataHelper reads.
 */
using System;
using System.IO;

namespace AKTAP.Helpers
{
    // Güncellemeye yarayan proceslere yardımcı bir sınıftır.
    internal static class Updates
    {
        // Mevcut verilen package ile güncelleme gerekip gerekmediğini kontrol eder. Eğer aynı makineden güncelleme yapılmışsa false döner.
        internal static bool IsUpdateNeeded(AktapLicenseManager.Types.Version versionInfo)
        {
            string exeLocation = versionInfo.Package.PackageCode + ".exe";
            if (File.Exists(exeLocation) && File.Exists("Guncelle.exe"))
            {
                string[] macAddresses = Utilities.SystemInfo.GetMacAddresses;
                if (macAddresses[0] != versionInfo.UploaderMacAddress)
                {
                    string cmpFile = Path.Combine(Directory.GetCurrentDirectory(), "CMP");
                    cmpFile = Path.Combine(cmpFile, "pck.info");
                    if (!File.Exists(cmpFile)) return false;
                    try
                    {
                        DateTime date = AktapLicenseManager.Helpers.DataHelper.GetVersionDateFromFile();
                        if (versionInfo.DatePublished > date)
                            return true;
                        return false;
                    }
                    catch
                    {
                        // A failure while reading the local version date is treated as needing an
                        // update.
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
