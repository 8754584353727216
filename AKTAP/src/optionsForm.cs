using System.Windows.Forms;

namespace AKTAP
{
    // Program ayarları penceresidir.
    public class optionsForm : Form
    {
        public optionsForm()
        {
            this.Text = "Ayarlar";
            this.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
