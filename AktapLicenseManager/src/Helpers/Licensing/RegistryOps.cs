/*
 * Licences stored under the current user's registry, one key a licence, grouped by the root code
 * of the modules they cover: Software\AKTAP\Licenses\<rootCode>\<any name>, with the values
 * PackageCode, PackageName, IsMultiple, EmailAddress, FullName, Company and DateStart. Moving a
 * licence to another user is the licence server's work.
 */
using AktapLicenseManager.Types;
using Microsoft.Win32;
using System;
using System.Globalization;

namespace AktapLicenseManager.Helpers.Licensing
{
    // Kayıt defterindeki lisansları okur.
    public static class RegistryOps
    {
        private const string LicensesKey = @"Software\AKTAP\Licenses";

        /// <summary>
        /// Returns the licence with the latest DateStart stored for rootCode, or null when there is
        /// none.
        /// </summary>
        public static License GetLastRegistryLicense(string rootCode)
        {
            if (string.IsNullOrEmpty(rootCode)) return null;
            using (RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(LicensesKey + @"\" + rootCode))
            {
                if (rootKey == null) return null;
                License last = null;
                foreach (string name in rootKey.GetSubKeyNames())
                {
                    using (RegistryKey key = rootKey.OpenSubKey(name))
                    {
                        License license = ReadLicense(key);
                        if (last == null || license.DateStart > last.DateStart)
                            last = license;
                    }
                }
                return last;
            }
        }

        private static License ReadLicense(RegistryKey key)
        {
            License license = new License();
            license.Package = new Package();
            license.Package.PackageCode = Convert.ToString(key.GetValue("PackageCode"));
            license.Package.PackageName = Convert.ToString(key.GetValue("PackageName"));
            license.Package.IsMultiple = Convert.ToString(key.GetValue("IsMultiple")) == "1";
            license.User = new User();
            license.User.EmailAddress = Convert.ToString(key.GetValue("EmailAddress"));
            license.User.FullName = Convert.ToString(key.GetValue("FullName"));
            license.User.Company = Convert.ToString(key.GetValue("Company"));
            license.DateStart = DateTime.Parse(Convert.ToString(key.GetValue("DateStart")), CultureInfo.InvariantCulture);
            return license;
        }

        // Lisansı başka bir kullanıcıya aktarır; aktarımı lisans sunucusu yapar.
        public static bool ChangeLicense(License license)
        {
            return LicenseServer.ChangeLicense(license);
        }
    }
}
