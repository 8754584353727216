/*
 * Applies company branding and user settings to the forms through the shared static state in
 * Variables. SetCompanyInfo must run first, because the other methods build their paths from
 * CompanyInfo.Name as CMP/<Name>/ beside the executable. Image and icon setters do nothing when
 * their file is missing. SetSettingsValue reads the Settings table and then walks every control of
 * the main form to apply the font size, using the company's private font when one was loaded.
 */
using AKTAP.Windows;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace AKTAP.Helpers
{
    // Firmaya özel yapıların işlenmesini sağlar.
    internal static class Company
    {
        internal static void SetCompanyInfo()
        {
            // Only Rows[0] is read, so sorting by IsActive descending makes an active company win
            // over inactive ones.
            string sql = "SELECT * FROM Companies ORDER BY IsActive DESC";
            DataTable _configTable = Variables._dbSqlite.GetTableWithQuery(sql);
            // With no table or no rows the built-in defaults are used. SpecialFont still gets an
            // empty collection, so later reads of Families find zero entries instead of null.
            if (_configTable == null || _configTable.Rows.Count == 0)
            {
                Variables.CompanyInfo.Name = "MIROLIA";
                Variables.CompanyInfo.Title = "AKTAP";
                Variables.CompanyInfo.AppLogo = "AKTAP.png";
                Variables.CompanyInfo.BGImage = string.Empty;
                Variables.CompanyInfo.LicenseCheck = true;
                Variables.CompanyInfo.MenuType = Variables.MenuType.MT_MenuStrip;
                Variables.CompanyInfo.PoweredByLogo = "PB_Eltavia.png";
                Variables.CompanyInfo.SpecialFont = new System.Drawing.Text.PrivateFontCollection();
                Variables.CompanyInfo.Version = "1";
                Variables.CompanyInfo.AboutLogo = new string[] { };
                return;
            }

            Variables.CompanyInfo.Name = _configTable.Rows[0]["Name"].ToString();
            Variables.CompanyInfo.Title = _configTable.Rows[0]["Title"].ToString();
            Variables.CompanyInfo.AppLogo = _configTable.Rows[0]["AppLogo"].ToString();
            Variables.CompanyInfo.BGImage = _configTable.Rows[0]["BGImage"].ToString();
            Variables.CompanyInfo.PoweredByLogo = _configTable.Rows[0]["PoweredByLogo"].ToString();
            Variables.CompanyInfo.Version = _configTable.Rows[0]["Version"].ToString();
            // Any MenuStyle other than "0", including an empty value, selects the menu strip.
            Variables.CompanyInfo.MenuType = (_configTable.Rows[0]["MenuStyle"].ToString() == "0" ? Variables.MenuType.MT_TreeView : Variables.MenuType.MT_MenuStrip);
            // Any LicenseCheck value other than "0" enables the check.
            Variables.CompanyInfo.LicenseCheck = (_configTable.Rows[0]["LicenseCheck"].ToString() == "0" ? false : true);
            // A value such as "a.png,b.png" gives two entries; an empty column gives one empty
            // string.
            Variables.CompanyInfo.AboutLogo = _configTable.Rows[0]["AboutLogo"].ToString().Split(',');
            // After this line the collection is never null. It stays empty unless SpecialFont is
            // "1" and the font file exists.
            Variables.CompanyInfo.SpecialFont = new System.Drawing.Text.PrivateFontCollection();
            if (_configTable.Rows[0]["SpecialFont"].ToString() == "1")
                SetSpecialFont();
        }

        /// <summary>
        /// Loads CMP/&lt;Name&gt;/&lt;Name&gt;.ttf. When the file is absent the collection stays
        /// empty, and SetAllControlsFont keeps each control's own family.
        /// </summary>
        private static void SetSpecialFont()
        {
            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string imageDir = Path.Combine(assemblyPath, "CMP/" + Variables.CompanyInfo.Name);
            string file = Path.Combine(imageDir, Variables.CompanyInfo.Name + ".ttf");
            if (File.Exists(file))
            {
                Variables.CompanyInfo.SpecialFont = new System.Drawing.Text.PrivateFontCollection();
                Variables.CompanyInfo.SpecialFont.AddFontFile(file);
            }
        }

        internal static void SetTaskbarIcon(Form form)
        {
            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string imageDir = Path.Combine(assemblyPath, "CMP/" + Variables.CompanyInfo.Name);
            string file = Path.Combine(imageDir, Variables.CompanyInfo.Name + ".ico");
            if (File.Exists(file))
            {
                form.Icon = new Icon(file);
            }
        }

        /// <summary>
        /// Keeps the picture box height and sets its width from the image's aspect ratio. For
        /// example, a 200x50 logo in a 40-pixel-high box gives ratio 4 and width 160.
        /// </summary>
        internal static void SetIcon(PictureBox pbAppIcon)
        {
            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string imageDir = Path.Combine(assemblyPath, "CMP/" + Variables.CompanyInfo.Name);
            string file = Path.Combine(imageDir, Variables.CompanyInfo.AppLogo);
            if (File.Exists(file))
            {
                Image img = Image.FromFile(file);

                pbAppIcon.BackgroundImage = img;

                double ratio = Convert.ToDouble(img.Width) / Convert.ToDouble(img.Height);
                pbAppIcon.Width = Convert.ToInt32(pbAppIcon.Height * ratio);
            }
        }

        /// <summary>
        /// The box is shown only when the logo file exists, so a company without one leaves no
        /// empty frame.
        /// </summary>
        internal static void SetPoweredBy(PictureBox pictureBox)
        {
            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string imageDir = Path.Combine(assemblyPath, "CMP/" + Variables.CompanyInfo.Name);
            string file = Path.Combine(imageDir, Variables.CompanyInfo.PoweredByLogo);
            if (File.Exists(file))
            {
                pictureBox.Visible = true;
                pictureBox.BackgroundImage = Image.FromFile(file);
            }
            else
            {
                pictureBox.Visible = false;
            }
        }

        /// <summary>
        /// Looks under Data/&lt;namespace of the active module's type&gt;/bg.jpg rather than under
        /// CMP. This requires Variables._activeModule to be set, which StartModule does before
        /// calling it.
        /// </summary>
        internal static void SetBackground(UserControl userControl)
        {
            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string imageDir = Path.Combine(assemblyPath, "Data");
            string moduleDir = Path.Combine(imageDir, Variables._activeModule.GetType().Namespace);
            string file = Path.Combine(moduleDir, "bg.jpg");
            if (File.Exists(file))
            {
                userControl.BackgroundImageLayout = ImageLayout.Stretch;
                userControl.BackgroundImage = Image.FromFile(file);
            }
        }

        /// <summary>
        /// Recursively gives every control the configured size. Only Bold is kept from the old
        /// style, so italic or underline are dropped. Direct UserControl subclasses and TabControls
        /// keep their own family; other controls take the first private font family when one was
        /// loaded.
        /// </summary>
        internal static void SetAllControlsFont(System.Windows.Forms.Control.ControlCollection ctrls)
        {
            int fSize = Variables.Settings.FontSize;
            foreach (System.Windows.Forms.Control item in ctrls)
            {
                FontStyle style = (item.Font.Bold ? FontStyle.Bold : FontStyle.Regular);
                FontFamily family = new FontFamily(System.Drawing.Text.GenericFontFamilies.SansSerif);

                if ((item.GetType().BaseType == typeof(UserControl) || item.GetType() == typeof(TabControl))
                    || Variables.CompanyInfo.SpecialFont.Families.Length == 0)
                {
                    family = item.Font.FontFamily;
                }
                else
                {
                    family = Variables.CompanyInfo.SpecialFont.Families[0];
                }

                item.Font = new Font(family, fSize, style);
                // Children are visited after their parent's font is set, so each child gets its
                // own explicit font rather than inheriting one.
                if (item.Controls.Count > 0)
                {

                    SetAllControlsFont(item.Controls);
                }

                // Runs after the header's children were visited, so the app name label ends up 4
                // points larger, for example 13 when FontSize is 9.
                if (item == Variables._mainAppForm.pnlHeader)
                {
                    Variables._mainAppForm.lblAppName.Font = new Font(family, fSize + 4, style);
                }

            }
        }

        internal static void SetBackgroundImage(System.Windows.Forms.Panel pnlModuleContainer)
        {
            // The built-in defaults leave BGImage empty, so the panel keeps its look.
            if (String.IsNullOrEmpty(Variables.CompanyInfo.BGImage)) return;
            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string imageDir = Path.Combine(assemblyPath, "CMP/" + Variables.CompanyInfo.Name);
            string file = Path.Combine(imageDir, Variables.CompanyInfo.BGImage);
            if (File.Exists(file))
            {
                pnlModuleContainer.BackgroundImage = System.Drawing.Image.FromFile(file);
            }
        }

        /// <summary>
        /// Only the IsOnTop and FontSize keys are read; other keys are ignored and a missing key
        /// leaves the earlier value. Convert.ToBoolean accepts "True" or "False" in any case and
        /// throws on other text.
        /// </summary>
        internal static void SetSettingsValue()
        {
            string sql = "SELECT * FROM Settings";
            DataTable dtSettings = Variables._dbSqlite.GetTableWithQuery(sql);
            foreach (DataRow row in dtSettings.Rows)
            {
                if (row["Key"].ToString() == "IsOnTop")
                {
                    Variables.Settings.IsOnTop = Convert.ToBoolean(row["Value"].ToString());
                }
                if (row["Key"].ToString() == "FontSize")
                {
                    Variables.Settings.FontSize = Convert.ToInt32(row["Value"].ToString());
                }
            }

            Variables._mainAppForm.TopMost = Variables.Settings.IsOnTop;
            // The form font is set before its controls are walked, and SetAllControlsFont then
            // overrides every child.
            Variables._mainAppForm.Font = new Font(Variables._mainAppForm.Font.FontFamily, Variables.Settings.FontSize);
            SetAllControlsFont(Variables._mainAppForm.Controls);
        }

        internal static void SetMainBackground(PictureBox pictureBox)
        {
            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string imageDir = Path.Combine(assemblyPath, "CMP/" + Variables.CompanyInfo.Name);
            string file = Path.Combine(imageDir, "Main.png");
            if (File.Exists(file))
            {
                pictureBox.BackgroundImage = Image.FromFile(file);
            }
        }

        internal static class Revision
        {
            internal static DateTime GetRevisionDate()
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length > 0)
                {
                    DateTime date = DateTime.Now;

                    if (!DateTime.TryParse((attributes[0] as AssemblyCopyrightAttribute).Copyright, out date))
                        return DateTime.Now;
                    else
                        return date;
                }
                else return DateTime.Now;
            }

            /// <summary>
            /// Returns the fourth version component, for example 45 for 1.2.3.45.
            /// </summary>
            internal static int GetRevision()
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                return assembly.GetName().Version.Revision;
            }
        }
    }
}
