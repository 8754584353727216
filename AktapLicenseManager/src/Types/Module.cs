namespace AktapLicenseManager.Types
{
    // Modülün lisans bilgisidir. Üst modülü olmayan modüller kök olarak listelenir.
    public class Module
    {
        public int ModuleID { get; set; }
        public string ModuleCode { get; set; }
        public string ModuleName { get; set; }
        public Module MasterModule { get; set; }
    }
}
