using System;

namespace AktapLicenseManager.Types
{
    // Kullanıcıya verilmiş paket lisansıdır.
    public class License
    {
        public Package Package { get; set; }
        public User User { get; set; }
        public DateTime DateStart { get; set; }
    }
}
