using System;

namespace AktapLicenseManager.Types
{
    // Paketin yayınlanmış sürümüdür.
    public class Version
    {
        public Package Package { get; set; }
        public string UploaderMacAddress { get; set; }
        public DateTime DatePublished { get; set; }
    }
}
