namespace AktapLicenseManager.Types
{
    // Lisans sahibi kullanıcıdır.
    public class User
    {
        public string EmailAddress { get; set; }
        public string FullName { get; set; }
        public string Company { get; set; }
    }
}
