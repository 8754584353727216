/*
 * Shows the latest stored licence for the root module as rows of caption and value labels, and
 * offers a button to switch the licence when the package allows several users. The constructor
 * builds the controls, applies the company icon and then fills the panel. Variables.CompanyInfo
 * and the loaded module list must therefore exist before the form is created. The code from
 * Modules.GetRootInfo selects which licence RegistryOps returns.
 */
using AktapLicenseManager.Helpers.Licensing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AKTAP.Windows
{
    public class frmUserInfo : Form
    {
        private Panel pnlUserInfo;
        private Button btnChangeUser;

        private AktapLicenseManager.Types.License _license { get; set; }

        private IContainer components = null;

        public frmUserInfo()
        {
            InitializeComponent();
            AKTAP.Helpers.Company.SetTaskbarIcon(this);
            SetLicenseInfo();
        }

        private void SetLicenseInfo() {
            string rootCode = string.Empty;
            string rootName = string.Empty;
            Helpers.Modules.GetRootInfo(ref rootCode, ref rootName);
            _license = RegistryOps.GetLastRegistryLicense(rootCode);

            Dictionary<string, string> inputInfo = new Dictionary<string, string>();
            inputInfo.Add("Program", _license.Package.PackageName);
            inputInfo.Add("Kullanıcı", _license.User.EmailAddress);
            inputInfo.Add("Ad Soyad", _license.User.FullName);
            inputInfo.Add("Firma", _license.User.Company);
            inputInfo.Add("Başlama Zamanı", _license.DateStart.ToString());
            // Rows start 5 pixels down and step by 30, so with 25-pixel labels the five rows sit
            // at 5, 35, 65, 95 and 125 with 5-pixel gaps.
            int top = 5;
            // Clearing first means a rebuild after changing user replaces the rows instead of
            // stacking a second set on top.
            pnlUserInfo.Controls.Clear();
            foreach (KeyValuePair<string, string> item in inputInfo)
            {
                AddLabels(pnlUserInfo,top,item.Key,item.Value);
                top += 30;
            }
            // The change-user button is visible only for packages whose IsMultiple flag is set.
            btnChangeUser.Visible = _license.Package.IsMultiple;
        }

        /// <summary>
        /// Splits the panel width in half. With the 484-pixel panel, labelWidth is 242: the caption
        /// runs from x=5 to 242 and the bordered value from x=242 to 479, both 237 pixels wide.
        /// </summary>
        private void AddLabels(Panel pnlUserInfo, int top, string text, string value)
        {
            int labelWidth = pnlUserInfo.Width / 2;
            Label lblText = new Label();
            lblText.AutoSize = false;
            lblText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            lblText.Location = new System.Drawing.Point(5, top);
            lblText.Text = text + ":";
            lblText.Height = 25;
            lblText.Width = labelWidth - 5;
            lblText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lblText.BackColor = Color.White;
            pnlUserInfo.Controls.Add(lblText);

            Label lblValue = new Label();
            lblValue.AutoSize = false;
            lblValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            lblValue.Location = new System.Drawing.Point(labelWidth, top);
            lblValue.Text = value.ToString();
            lblValue.Height = 25;
            lblValue.Width = labelWidth - 5;
            lblValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lblValue.BackColor = Color.White;
            pnlUserInfo.Controls.Add(lblValue);
        }

        private void btnChangeUser_Click(object sender, EventArgs e)
        {
            // The panel is rebuilt from the registry only when ChangeLicense reports success, so a
            // cancelled or failed switch leaves the old rows shown.
            if (RegistryOps.ChangeLicense(_license))
            {
                SetLicenseInfo();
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
            this.pnlUserInfo = new System.Windows.Forms.Panel();
            this.btnChangeUser = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pnlUserInfo
            // 
            this.pnlUserInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlUserInfo.Location = new System.Drawing.Point(0, 0);
            this.pnlUserInfo.Name = "pnlUserInfo";
            this.pnlUserInfo.Size = new System.Drawing.Size(484, 253);
            this.pnlUserInfo.TabIndex = 0;
            // 
            // btnChangeUser
            // 
            this.btnChangeUser.BackColor = System.Drawing.Color.White;
            this.btnChangeUser.Location = new System.Drawing.Point(347, 264);
            this.btnChangeUser.Name = "btnChangeUser";
            this.btnChangeUser.Size = new System.Drawing.Size(125, 35);
            this.btnChangeUser.TabIndex = 1;
            this.btnChangeUser.Text = "Kullanıcı Değiştir";
            this.btnChangeUser.UseVisualStyleBackColor = false;
            this.btnChangeUser.Click += new System.EventHandler(this.btnChangeUser_Click);
            // 
            // frmUserInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 311);
            this.Controls.Add(this.btnChangeUser);
            this.Controls.Add(this.pnlUserInfo);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(500, 350);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 350);
            this.Name = "frmUserInfo";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Kullanıcı Bilgisi";
            this.ResumeLayout(false);
        }
    }
}
