using System.Windows.Forms;

namespace AKTAP
{
    // Yardım penceresidir.
    public class frmHelp : Form
    {
        public frmHelp()
        {
            this.Text = "Yardım";
            this.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
