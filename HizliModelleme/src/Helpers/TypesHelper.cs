/*
 * Fills a ModuleWindow for one selected item row with three things: the item's picture, one input
 * row per item parameter, and one button per attached document. Pictures are loaded from a folder
 * built from the assembly's source folder and the group and item selections. SetParameterControls
 * stores the parameters parsed from the row's JSON in the static ModuleWindow.parameters, and
 * GenerateControls reads that list back, so the list must be set first. Each generated editor is
 * stored in its parameter's MappedControl, which links the list entries to the on-screen inputs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CatiaAccessLayer.CatInstance;
using static CatiaAccessLayer.CatiaParameter;
using DataAccessLayer;
using Newtonsoft.Json;
using Utilities;

namespace HizliModelleme.Helpers
{
    internal static class TypesHelper
    {
        internal static void SetPicture(ModuleWindow moduleWindow, DataRow itemRow)
        {
            // Hide the picture box first so an earlier item's image does not stay visible when
            // this item's file is missing or fails to load.
            WindowAnimation.HideControl(moduleWindow.pbSelectedType);
            var folder = GetItemFolder(moduleWindow);
            var fileName = itemRow["Picture"].ToString();
            // When no item is selected the folder is empty and Path.Combine returns only the file
            // name, e.g. "a.png", which resolves against the working directory.
            var path = Path.Combine(folder, fileName);
            try
            {
                // A missing file logs nothing and leaves the box hidden; only a failed load
                // reaches the catch.
                if (File.Exists(path))
                {
                    moduleWindow.pbSelectedType.Load(path);
                    WindowAnimation.ShowControl(moduleWindow.pbSelectedType);
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("Resim alanına resim eklenmeye çalışırken bir hata oluştu. Hata Mesajı: " + exception.Message, true);
            }
        }

        /// <summary>
        /// Builds &lt;assembly source folder&gt;\&lt;group value&gt;\&lt;item value without
        /// extension&gt;; for example, group "G1" and item "Part.xml" give &lt;source&gt;\G1\Part.
        /// </summary>
        internal static string GetItemFolder(ModuleWindow moduleWindow)
        {
            var assemblySourceFolder = AssemblyOperations.GetAssemblySourceFolder(Assembly.GetExecutingAssembly());
            var groupFolder = moduleWindow.cmbGroups.SelectedValue.ToString();
            if (moduleWindow.cmbItem.SelectedValue == null)
                return string.Empty;
            var itemName = Path.GetFileNameWithoutExtension(moduleWindow.cmbItem.SelectedValue.ToString());
            return Path.Combine(Path.Combine(assemblySourceFolder, groupFolder), itemName);
        }

        internal static string GetAppDataFilePath(string fileName)
        {
            var folder = AssemblyOperations.GetModuleAppDataFolder(Assembly.GetExecutingAssembly());
            // Prefixes the name with the current local time so repeated calls do not reuse a path;
            // a file saved at 14:05:09 gets a name whose time part is "140509_".
            return Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss_") + fileName);
        }

        internal static void SetParameterControls(ModuleWindow moduleWindow, DataRow itemRow)
        {
            // Hide and clear first so a previous item's rows never remain, whatever branch returns
            // below.
            moduleWindow.gbxParameters.Visible = false;
            moduleWindow.pnlParameters.Controls.Clear();
            if (itemRow["Type"].ToString() != HizliModellemeType.PartDesign.ToString())
            {
                // Non-PartDesign items get an empty list rather than keeping the previous item's
                // parameters in the shared static field.
                ModuleWindow.parameters = new List<ParameterType>();
                return;
            }
            try
            {
                // Malformed JSON falls back to an empty list; JSON "null" deserializes to null,
                // which the next check also treats as no parameters.
                ModuleWindow.parameters = JsonConvert.DeserializeObject<List<ParameterType>>(itemRow["Parameters"].ToString());
            }
            catch
            {
                ModuleWindow.parameters = new List<ParameterType>();
            }
            if (ModuleWindow.parameters == null || ModuleWindow.parameters.Count == 0)
                return;
            GenerateControls(moduleWindow.pnlParameters);
            // If every parameter is hidden, no rows are added and the group box stays hidden.
            moduleWindow.gbxParameters.Visible = moduleWindow.pnlParameters.Controls.Count > 0;
        }

        internal static void GenerateControls(Panel pnlContainer)
        {
            // Rows are 28 px high and start 32 px apart, so tops run 5, 37, 69 and so on, leaving
            // a 4 px gap between rows.
            var nextTop = 5;
            foreach (var parameterType in ModuleWindow.parameters)
            {
                // Hidden parameters stay in the list but get no row and no MappedControl.
                if (parameterType.IsHidden) continue;
                var pnl = new Panel();
                // The name and the stripe colour use the number of rows already added, so skipped
                // hidden parameters do not break the alternating white and light grey pattern.
                pnl.Name = "pnlParameterItem_" + pnlContainer.Controls.Count;
                pnl.BackColor = Color.White;
                pnl.Font = new Font(pnl.Font.FontFamily, 9, FontStyle.Regular);
                pnl.Height = 28;
                pnl.BackColor = pnlContainer.Controls.Count % 2 == 0 ? Color.White : Color.FromArgb(247, 247, 247);
                pnl.BorderStyle = BorderStyle.FixedSingle;
                pnl.Width = pnlContainer.Width - 20;
                pnl.Location = new Point(0, nextTop);
                pnlContainer.Controls.Add(pnl);

                var pnlLeft = GetLeft(pnl, parameterType);
                pnl.Controls.Add(pnlLeft);
                var pnlRight = GetRight(pnl, parameterType);
                pnl.Controls.Add(pnlRight);
                nextTop += 32;
            }
        }

        /// <summary>
        /// A value list with more than one entry takes precedence over ParamType and produces a
        /// dropdown; a one-entry list falls through to the type-based editors. The panel width is
        /// 35% of the row, e.g. 140 px for a 400 px row.
        /// </summary>
        private static Panel GetRight(Panel pnl, ParameterType parameterType)
        {
            var pnlRight = new Panel();
            pnlRight.Name = pnl.Name + "_Right";
            pnlRight.Width = pnl.Width * 35 / 100;
            pnlRight.Dock = DockStyle.Right;
            pnlRight.Padding = new Padding(30, 3, 30, 3);

            if (parameterType.ValueList != null && parameterType.ValueList.Length > 1)
            {
                var cmb = new ComboBox();
                cmb.Name = pnlRight.Name.Replace("pnl", "cmb");
                cmb.Dock = DockStyle.Fill;
                cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                foreach (var item in parameterType.ValueList)
                    cmb.Items.Add(item);
                // Selects the default when it is one of the listed values; otherwise the first
                // entry is selected.
                if (parameterType.ValueList.Contains(parameterType.DefaultValue.ToString()))
                    cmb.Text = parameterType.DefaultValue.ToString();
                else
                    cmb.SelectedIndex = 0;
                pnlRight.Controls.Add(cmb);
                // Keeps the editor on the parameter object in the shared list so the entered value
                // can be found from the parameter later.
                parameterType.MappedControl = cmb;
                if (!string.IsNullOrEmpty(parameterType.ParamUnit))
                {
                    var lbl = new Label();
                    lbl.Name = pnlRight.Name.Replace("pnl", "lbl");
                    lbl.AutoSize = true;
                    lbl.Dock = DockStyle.Right;
                    lbl.TextAlign = ContentAlignment.MiddleLeft;
                    lbl.Text = parameterType.ParamUnit;
                    pnlRight.Controls.Add(lbl);
                }
            }
            else if (parameterType.ParamType == ParameterEnum.Numeric)
            {
                var nud = new NumericUpDown();
                nud.Name = pnlRight.Name.Replace("pnl", "nud");
                nud.Increment = 1;
                nud.AutoSize = true;
                nud.Dock = DockStyle.Fill;
                // Maximum is set before Value because NumericUpDown rejects values outside its
                // range; Minimum stays at its default of 0. A default of 1500, a negative default
                // or one that cannot be converted is swallowed below, and the box shows 0.
                nud.Maximum = 999;
                try
                {
                    nud.Value = Convert.ToDecimal(parameterType.DefaultValue);
                }
                catch
                {
                    // ignored
                }
                pnlRight.Controls.Add(nud);
                parameterType.MappedControl = nud;
                if (!string.IsNullOrEmpty(parameterType.ParamUnit))
                {
                    var lbl = new Label();
                    lbl.Name = pnlRight.Name.Replace("pnl", "lbl");
                    lbl.AutoSize = true;
                    lbl.Dock = DockStyle.Right;
                    lbl.TextAlign = ContentAlignment.MiddleLeft;
                    lbl.Text = parameterType.ParamUnit;
                    pnlRight.Controls.Add(lbl);
                }
            }
            else if (parameterType.ParamType == ParameterEnum.Text)
            {
                var tbx = new TextBox();
                tbx.Name = pnlRight.Name.Replace("pnl", "tbx");
                tbx.Dock = DockStyle.Fill;
                tbx.Text = parameterType.DefaultValue.ToString();
                pnlRight.Controls.Add(tbx);
                parameterType.MappedControl = tbx;
            }
            else if (parameterType.ParamType == ParameterEnum.Boolean)
            {
                var cmb = new ComboBox();
                cmb.Name = pnlRight.Name.Replace("pnl", "cmb");
                cmb.Dock = DockStyle.Fill;
                cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                cmb.Items.Clear();
                cmb.Items.Add("true");
                cmb.Items.Add("false");
                // The Boolean editor offers only the literal texts "true" and "false".
                cmb.Text = parameterType.DefaultValue.ToString();
                pnlRight.Controls.Add(cmb);
                parameterType.MappedControl = cmb;
            }
            // A parameter that matches none of the branches gets an empty right panel, and its
            // MappedControl is left unchanged.
            return pnlRight;
        }

        private static Panel GetLeft(Panel pnl, ParameterType parameterType)
        {
            var pnlLeft = new Panel();
            pnlLeft.Name = pnl.Name + "_Left";
            // The label takes 60% of the row and the editor 35%, which leaves the middle 5% empty
            // between them.
            pnlLeft.Width = pnl.Width * 60 / 100;
            pnlLeft.Dock = DockStyle.Left;
            pnlLeft.Padding = new Padding(5, 3, 5, 3);
            var lbl = new Label();
            lbl.Name = pnlLeft.Name.Replace("pnl", "lbl");
            lbl.Text = parameterType.ParamName;
            lbl.AutoSize = false;
            lbl.TextAlign = ContentAlignment.MiddleRight;
            lbl.Dock = DockStyle.Fill;
            pnlLeft.Controls.Add(lbl);
            return pnlLeft;
        }

        internal static void SetDocuments(ModuleWindow moduleWindow, DataRow itemRow)
        {
            moduleWindow.gbxDocuments.Visible = false;
            moduleWindow.pnlDocuments.Controls.Clear();
            moduleWindow.pnlDocuments.AutoScroll = true;
            // EduFile holds a JSON array of document paths. Unlike the parameter JSON, a parse
            // failure here is not caught and propagates to the caller.
            var edufile = itemRow["EduFile"].ToString();
            if (string.IsNullOrEmpty(edufile)) return;
            var docs = JsonConvert.DeserializeObject<List<string>>(edufile);
            if (docs == null || docs.Count == 0) return;

            var nextTop = 5;
            foreach (var doc in docs)
            {
                var btn = new Button();
                btn.Name = "btnDocuments_" + moduleWindow.pnlDocuments.Controls.Count;
                // The button shows only the file name; moduleWindow.btnDocument_Click handles the
                // click.
                btn.Text = Path.GetFileName(doc);
                btn.FlatStyle = FlatStyle.Flat;
                btn.BackColor = Color.White;
                btn.Height = 30;
                // Buttons are 30 px high and placed 35 px apart, so each one sits 5 px below the
                // previous one.
                btn.Width = moduleWindow.pnlDocuments.Width - 25;
                btn.Location = new Point(0, nextTop);
                btn.Click += moduleWindow.btnDocument_Click;
                btn.Cursor = Cursors.Hand;
                btn.Font = new Font(btn.Font.FontFamily, btn.Font.Size, FontStyle.Regular);
                moduleWindow.pnlDocuments.Controls.Add(btn);
                nextTop += 35;
            }
            // The documents box is shown only after at least one button has been added.
            moduleWindow.gbxDocuments.Visible = true;
        }
    }
}
