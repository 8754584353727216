namespace AktapLicenseManager.Types
{
    // Lisanslanan pakettir. IsMultiple ise lisans başka bir kullanıcıya aktarılabilir.
    public class Package
    {
        public string PackageCode { get; set; }
        public string PackageName { get; set; }
        public bool IsMultiple { get; set; }
    }
}
