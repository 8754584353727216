/*
 * A module that AKTAP finds in the DLLs of its folder: it tells its licence information, builds its
 * control inside the main window and saves its work before another module takes its place.
 */
using System.Windows.Forms;

namespace AktapLicenseManager.Interfaces
{
    // Programa entegre edilen modüllerin arayüzüdür.
    public interface ILibrary
    {
        Types.Module GetLicenseInformation();

        // Ana pencereyi alır ve modülün kontrolünü döner.
        UserControl StartModule(Form mainForm);

        // Çalışma kaydedildiyse ya da kaydedilecek bir şey yoksa true döner.
        bool SaveWork();
    }
}
