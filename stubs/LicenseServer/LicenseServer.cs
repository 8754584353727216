/*
 * Stand-in for the licence server, which can't be had here. Moving a licence to another user is
 * that server's work, so this stand-in refuses every request.
 */
using AktapLicenseManager.Types;

namespace AktapLicenseManager.Helpers.Licensing
{
    internal static class LicenseServer
    {
        internal static bool ChangeLicense(License license)
        {
            return false;
        }
    }
}
