/*
 * The main window: a header with the application logo and name, the module menu strip or tree,
 * the panel that holds the running module, and a status line with a progress bar that it hands
 * over to Utilities.Logger. On load it brands itself, finds the modules, checks the licence of
 * their root and, with no licence stored, says so and closes.
 */
using AKTAP.Helpers;
using AKTAP.Windows;
using AktapLicenseManager.Helpers.Licensing;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AKTAP
{
    public class MainAppForm : Form
    {
        internal MenuStrip mspMenu;
        internal Panel pnlHeader;
        internal PictureBox pbAppIcon;
        internal Label lblAppName;
        internal LinkLabel lnkUserInfo;
        internal PictureBox pbPoweredBy;
        internal Panel pnlModules;
        internal TreeView tvApplication;
        internal Panel pnlModuleContainer;
        internal PictureBox pbMain;
        internal Panel pnlStatus;
        internal Label lblStatus;
        internal ProgressBar pbStatus;

        private IContainer components = null;

        public MainAppForm()
        {
            InitializeComponent();
            Utilities.Logger.RegisterStatus(lblStatus, pbStatus);
        }

        private void MainAppForm_Load(object sender, EventArgs e)
        {
            Company.SetCompanyInfo();
            this.Text = Variables.CompanyInfo.Title;
            lblAppName.Text = Variables.CompanyInfo.Title;
            Company.SetTaskbarIcon(this);
            Company.SetIcon(pbAppIcon);
            Company.SetPoweredBy(pbPoweredBy);
            Company.SetBackgroundImage(pnlModuleContainer);
            Company.SetMainBackground(pbMain);
            Modules.LoadModules();
            if (!CheckLicense())
            {
                this.Close();
                return;
            }
            Company.SetSettingsValue();
            Modules.StartModule();
        }

        // Lisans kontrolü açıksa kök modülün kayıtlı lisansını arar; bulamazsa kullanıcıya bildirir.
        private bool CheckLicense()
        {
            if (!Variables.CompanyInfo.LicenseCheck) return true;
            string rootCode = string.Empty;
            string rootName = string.Empty;
            Modules.GetRootInfo(ref rootCode, ref rootName);
            if (RegistryOps.GetLastRegistryLicense(rootCode) != null) return true;
            string message = "Kayıtlı bir lisans bulunamadı. Program kapatılacak.";
            Utilities.Logger.LogError(message + " (" + rootCode + ")", true);
            MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        // Alt düğümü olmayan düğüm, menüdeki gibi modülünü başlatır.
        private void tvApplication_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Nodes.Count == 0 && (Variables._activeModule == null || Variables._activeModule.SaveWork()))
                Modules.StartModule(e.Node.Name);
        }

        private void lnkUserInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (frmUserInfo userInfo = new frmUserInfo())
            {
                userInfo.ShowDialog(this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mspMenu = new System.Windows.Forms.MenuStrip();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.pbAppIcon = new System.Windows.Forms.PictureBox();
            this.lblAppName = new System.Windows.Forms.Label();
            this.lnkUserInfo = new System.Windows.Forms.LinkLabel();
            this.pbPoweredBy = new System.Windows.Forms.PictureBox();
            this.pnlModules = new System.Windows.Forms.Panel();
            this.tvApplication = new System.Windows.Forms.TreeView();
            this.pnlModuleContainer = new System.Windows.Forms.Panel();
            this.pbMain = new System.Windows.Forms.PictureBox();
            this.pnlStatus = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pbStatus = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // mspMenu
            // 
            this.mspMenu.Name = "mspMenu";
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.White;
            this.pnlHeader.Controls.Add(this.lblAppName);
            this.pnlHeader.Controls.Add(this.pbAppIcon);
            this.pnlHeader.Controls.Add(this.lnkUserInfo);
            this.pnlHeader.Controls.Add(this.pbPoweredBy);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(984, 50);
            // 
            // pbAppIcon
            // 
            this.pbAppIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbAppIcon.Dock = System.Windows.Forms.DockStyle.Left;
            this.pbAppIcon.Name = "pbAppIcon";
            this.pbAppIcon.Size = new System.Drawing.Size(50, 50);
            // 
            // lblAppName
            // 
            this.lblAppName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAppName.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold);
            this.lblAppName.Name = "lblAppName";
            this.lblAppName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lnkUserInfo
            // 
            this.lnkUserInfo.Dock = System.Windows.Forms.DockStyle.Right;
            this.lnkUserInfo.Name = "lnkUserInfo";
            this.lnkUserInfo.Size = new System.Drawing.Size(120, 50);
            this.lnkUserInfo.Text = "Kullanıcı Bilgisi";
            this.lnkUserInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkUserInfo_LinkClicked);
            // 
            // pbPoweredBy
            // 
            this.pbPoweredBy.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbPoweredBy.Dock = System.Windows.Forms.DockStyle.Right;
            this.pbPoweredBy.Name = "pbPoweredBy";
            this.pbPoweredBy.Size = new System.Drawing.Size(120, 50);
            // 
            // pnlModules
            // 
            this.pnlModules.Controls.Add(this.tvApplication);
            this.pnlModules.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlModules.Name = "pnlModules";
            this.pnlModules.Size = new System.Drawing.Size(220, 600);
            // 
            // tvApplication
            // 
            this.tvApplication.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvApplication.Name = "tvApplication";
            this.tvApplication.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvApplication_NodeMouseClick);
            // 
            // pnlModuleContainer
            // 
            this.pnlModuleContainer.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlModuleContainer.Controls.Add(this.pbMain);
            this.pnlModuleContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlModuleContainer.Name = "pnlModuleContainer";
            // 
            // pbMain
            // 
            this.pbMain.BackColor = System.Drawing.Color.Transparent;
            this.pbMain.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbMain.Name = "pbMain";
            // 
            // pnlStatus
            // 
            this.pnlStatus.Controls.Add(this.lblStatus);
            this.pnlStatus.Controls.Add(this.pbStatus);
            this.pnlStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Size = new System.Drawing.Size(984, 24);
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbStatus
            // 
            this.pbStatus.Dock = System.Windows.Forms.DockStyle.Right;
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Size = new System.Drawing.Size(200, 24);
            this.pbStatus.Visible = false;
            // 
            // MainAppForm
            // 
            this.ClientSize = new System.Drawing.Size(984, 661);
            this.Controls.Add(this.pnlModuleContainer);
            this.Controls.Add(this.pnlModules);
            this.Controls.Add(this.pnlStatus);
            this.Controls.Add(this.pnlHeader);
            this.Controls.Add(this.mspMenu);
            this.MainMenuStrip = this.mspMenu;
            this.Name = "MainAppForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AKTAP";
            this.Load += new System.EventHandler(this.MainAppForm_Load);
            this.ResumeLayout(false);
        }
    }
}
