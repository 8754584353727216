/*
 * The start of the "Hızlı Modelleme" module: AKTAP finds this class in HizliModelleme.dll and runs
 * its window in the main window.
 */
using AktapLicenseManager.Interfaces;
using AktapLicenseManager.Types;
using System.Windows.Forms;

namespace HizliModelleme
{
    public class HizliModellemeLibrary : ILibrary
    {
        public Module GetLicenseInformation()
        {
            return new Module { ModuleID = 4, ModuleCode = "HizliModelleme", ModuleName = "Hızlı Modelleme" };
        }

        public UserControl StartModule(Form mainForm)
        {
            return new ModuleWindow();
        }

        // Modül kaydedilecek bir iş tutmaz.
        public bool SaveWork()
        {
            return true;
        }
    }
}
