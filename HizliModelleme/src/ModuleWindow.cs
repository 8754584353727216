/*
 * The "Hızlı Modelleme" window: the items of the module's database grouped in a combo box, the
 * chosen item's picture, parameter editors and training documents, and a button that runs the item
 * into CATIA by its type. An item's files lie in Data\HizliModelleme\<group>\<file name without
 * extension>\.
 */
using CatiaAccessLayer;
using CatiaAccessLayer.CatInstance;
using DataAccessLayer;
using DataAccessLayer.DBOperations;
using HizliModelleme.Helpers;
using MECMOD;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Utilities;
using static CatiaAccessLayer.CatiaParameter;

namespace HizliModelleme
{
    /// <summary>
    /// The controls are internal so that TypesHelper, which receives this window in each call, can
    /// fill the picture, the parameter panel and the document panel.
    /// </summary>
    public class ModuleWindow : UserControl
    {
        /// <summary>
        /// Rows of this table are expected to carry the GroupName, ItemName, FileName and Type
        /// columns read below.
        /// </summary>
        internal const string TableName = "Items";

        /// <summary>
        /// Static, so one list is shared by every instance of this window. RunPartDesign writes
        /// values into this list and passes it to CATIA.
        /// </summary>
        internal static List<ParameterType> parameters = new List<ParameterType>();

        internal ComboBox cmbGroups;
        internal ComboBox cmbItem;
        internal PictureBox pbSelectedType;
        internal Button btnRun;
        internal GroupBox gbxParameters;
        internal Panel pnlParameters;
        internal GroupBox gbxDocuments;
        internal Panel pnlDocuments;
        private Panel pnlLeft;
        private Label lblGroups;
        private Label lblItem;

        private IContainer components = null;
        /// <summary>
        /// Starts as an empty table, so the handlers find no rows, rather than a null table, when
        /// the database is missing.
        /// </summary>
        private DataTable _items = new DataTable();

        public ModuleWindow()
        {
            InitializeComponent();
            LoadItems();
        }

        // İlk öğenin düzenleyicileri, pencere yerleşip boyutunu aldıktan sonra yeniden kurulur.
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // BeginInvoke queues the handler until the current message has been processed. Passing
            // this as the sender is enough, because the handler only reads SelectedRow.
            BeginInvoke(new Action(() => cmbItem_SelectedIndexChanged(this, e)));
        }

        // Modülün veritabanındaki öğeleri okur ve gruplarını listeler.
        private void LoadItems()
        {
            // Looks for the module's database file through the executing assembly. If none is
            // found, the error is logged and both combo boxes stay unbound.
            var dbPath = AssemblyOperations.GetAssemblySourceFile(Assembly.GetExecutingAssembly(), Extensions.db);
            if (string.IsNullOrEmpty(dbPath))
            {
                Logger.LogError("Hızlı Modelleme veritabanı bulunamadı.", true);
                return;
            }
            _items = new GenericOperations(dbPath).GetTable(TableName);
            Logger.LogInfo(_items.Rows.Count + " adet hızlı modelleme öğesi bulundu.");
            cmbGroups.DisplayMember = "GroupName";
            cmbGroups.ValueMember = "GroupName";
            // ToTable(true, "GroupName") builds a one-column table of distinct group names, so
            // each group appears only once in the list.
            cmbGroups.DataSource = _items.DefaultView.ToTable(true, "GroupName");
        }

        internal DataRow SelectedRow
        {
            // Returns null when nothing is selected or when the selected item is not a
            // DataRowView; callers check for that before use.
            get { return (cmbItem.SelectedItem as DataRowView)?.Row; }
        }

        private void cmbGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbGroups.SelectedValue == null) return;
            // Clone copies only the schema, and ImportRow then adds each row whose GroupName
            // string equals the selected value. If the group has 3 rows, cmbItem gets those 3.
            var groupItems = _items.Clone();
            foreach (DataRow row in _items.Rows)
                if (row["GroupName"].ToString() == cmbGroups.SelectedValue.ToString())
                    groupItems.ImportRow(row);
            cmbItem.DisplayMember = "ItemName";
            cmbItem.ValueMember = "FileName";
            cmbItem.DataSource = groupItems;
        }

        private void cmbItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            var row = SelectedRow;
            if (row == null) return;
            TypesHelper.SetPicture(this, row);
            TypesHelper.SetParameterControls(this, row);
            TypesHelper.SetDocuments(this, row);
        }

        // Tıklanan eğitim dokümanını açar.
        public void btnDocument_Click(object sender, EventArgs e)
        {
            // A document button's text is used as the file name inside the item's folder.
            var path = Path.Combine(TypesHelper.GetItemFolder(this), ((Button)sender).Text);
            try
            {
                // Opens the file with its associated program. A failure is logged, not rethrown.
                Process.Start(path);
            }
            catch (Exception exception)
            {
                Logger.LogError("Doküman açılamadı: " + path + " Hata Mesajı: " + exception.Message, true);
            }
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            RunSelectedItem();
        }

        // Seçili öğeyi tipine göre CATIA'da çalıştırır.
        internal bool RunSelectedItem()
        {
            var row = SelectedRow;
            if (row == null) return false;
            var filePath = Path.Combine(TypesHelper.GetItemFolder(this), row["FileName"].ToString());
            if (!File.Exists(filePath))
            {
                Logger.LogWarning("Öğenin dosyası bulunamadı: " + filePath, true);
                return false;
            }
            // The Type column must hold a member of HizliModellemeType, otherwise Enum.Parse
            // throws here.
            var type = (HizliModellemeType)Enum.Parse(typeof(HizliModellemeType), row["Type"].ToString());
            Logger.LogInfo(row["ItemName"] + " çalıştırılıyor. Tip: " + type, true);
            switch (type)
            {
                case HizliModellemeType.PartDesign:
                    return RunPartDesign(filePath);
                case HizliModellemeType.CatPowerCopy:
                    return CatInstanceOps.RunPowerCopy(CatiaAccessLayer.CatDocument.CatDocument.GetActivePartDocument(), filePath);
                case HizliModellemeType.CatMacro:
                    // Runs the macro file's CATMain entry point with no arguments.
                    return CatInstanceOps.ExecuteScript(Path.GetDirectoryName(filePath), Path.GetFileName(filePath), "CATMain", new object[0]);
                case HizliModellemeType.WinExecutable:
                    Process.Start(filePath);
                    return true;
            }
            // Reached by any type without a case above.
            return false;
        }

        // Parçayı kopyalar, CATIA'da açar ve parametrelerine girilen değerleri atar.
        private bool RunPartDesign(string filePath)
        {
            // The part is copied first so that the item's own file is not changed. File.Copy
            // without overwrite throws if the copy path already exists.
            var copyPath = TypesHelper.GetAppDataFilePath(Path.GetFileName(filePath));
            File.Copy(filePath, copyPath);
            var document = CatiaAccessLayer.CatDocument.CatDocument.OpenNewDocument(copyPath) as PartDocument;
            // The cast yields null when the opened document is not a part, and the run reports
            // failure.
            if (document == null) return false;
            foreach (var parameter in parameters)
                parameter.ParamValue = parameter.MappedControl != null ? parameter.MappedControl.Text : parameter.DefaultValue?.ToString();
            return CatiaParameter.AddParametersWithCheck(document.Part, parameters);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// WinForms docks controls in reverse order of their collection. pnlLeft, added last, takes
        /// the left edge, gbxDocuments takes the bottom, and gbxParameters fills the rest. The
        /// picture and both group boxes start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.lblGroups = new System.Windows.Forms.Label();
            this.cmbGroups = new System.Windows.Forms.ComboBox();
            this.lblItem = new System.Windows.Forms.Label();
            this.cmbItem = new System.Windows.Forms.ComboBox();
            this.pbSelectedType = new System.Windows.Forms.PictureBox();
            this.btnRun = new System.Windows.Forms.Button();
            this.gbxParameters = new System.Windows.Forms.GroupBox();
            this.pnlParameters = new System.Windows.Forms.Panel();
            this.gbxDocuments = new System.Windows.Forms.GroupBox();
            this.pnlDocuments = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pnlLeft
            // 
            this.pnlLeft.Controls.Add(this.pbSelectedType);
            this.pnlLeft.Controls.Add(this.btnRun);
            this.pnlLeft.Controls.Add(this.cmbItem);
            this.pnlLeft.Controls.Add(this.lblItem);
            this.pnlLeft.Controls.Add(this.cmbGroups);
            this.pnlLeft.Controls.Add(this.lblGroups);
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Padding = new System.Windows.Forms.Padding(5);
            this.pnlLeft.Size = new System.Drawing.Size(300, 500);
            // 
            // lblGroups
            // 
            this.lblGroups.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblGroups.Name = "lblGroups";
            this.lblGroups.Text = "Grup";
            // 
            // cmbGroups
            // 
            this.cmbGroups.Dock = System.Windows.Forms.DockStyle.Top;
            this.cmbGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGroups.Name = "cmbGroups";
            this.cmbGroups.SelectedIndexChanged += new System.EventHandler(this.cmbGroups_SelectedIndexChanged);
            // 
            // lblItem
            // 
            this.lblItem.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblItem.Name = "lblItem";
            this.lblItem.Text = "Tip";
            // 
            // cmbItem
            // 
            this.cmbItem.Dock = System.Windows.Forms.DockStyle.Top;
            this.cmbItem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbItem.Name = "cmbItem";
            this.cmbItem.SelectedIndexChanged += new System.EventHandler(this.cmbItem_SelectedIndexChanged);
            // 
            // pbSelectedType
            // 
            this.pbSelectedType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbSelectedType.Name = "pbSelectedType";
            this.pbSelectedType.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbSelectedType.Visible = false;
            // 
            // btnRun
            // 
            this.btnRun.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(290, 35);
            this.btnRun.Text = "Çalıştır";
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // gbxParameters
            // 
            this.gbxParameters.Controls.Add(this.pnlParameters);
            this.gbxParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxParameters.Name = "gbxParameters";
            this.gbxParameters.Text = "Parametreler";
            this.gbxParameters.Visible = false;
            // 
            // pnlParameters
            // 
            this.pnlParameters.AutoScroll = true;
            this.pnlParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlParameters.Name = "pnlParameters";
            this.pnlParameters.Size = new System.Drawing.Size(490, 280);
            // 
            // gbxDocuments
            // 
            this.gbxDocuments.Controls.Add(this.pnlDocuments);
            this.gbxDocuments.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbxDocuments.Name = "gbxDocuments";
            this.gbxDocuments.Size = new System.Drawing.Size(500, 180);
            this.gbxDocuments.Text = "Eğitim Dokümanları";
            this.gbxDocuments.Visible = false;
            // 
            // pnlDocuments
            // 
            this.pnlDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDocuments.Name = "pnlDocuments";
            this.pnlDocuments.Size = new System.Drawing.Size(490, 160);
            // 
            // ModuleWindow
            // 
            this.Controls.Add(this.gbxParameters);
            this.Controls.Add(this.gbxDocuments);
            this.Controls.Add(this.pnlLeft);
            this.Name = "ModuleWindow";
            this.Size = new System.Drawing.Size(800, 500);
            this.ResumeLayout(false);
        }
    }
}
