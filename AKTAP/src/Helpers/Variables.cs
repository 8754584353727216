/*
 * Holds the program-wide state that the helpers and forms share as static members. This covers the
 * discovered module libraries and the active one, the open forms, the SQLite access object,
 * company branding and user settings. Only the database object is created here, so the rest must
 * be filled by Modules and Company before it is read.
 */
using AktapLicenseManager.Interfaces;
using DataAccessLayer.DBOperations;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace AKTAP.Helpers
{
    // Programın ortak sınıflarını taşır.
    internal static class Variables
    {
        internal static List<ILibrary> _libraries { get; set; }

        internal static ILibrary _activeModule { get; set; }

        internal static MainAppForm _mainAppForm { get; set; }

        internal static optionsForm _optionsForm { get; set; }

        internal static frmHelp _helpForm { get; set; }

        /// <summary>
        /// The database is CMP\cmp.db beside the executable, fixed when the class is first used.
        /// </summary>
        private static string dbPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\CMP\cmp.db";
        internal static GenericOperations _dbSqlite = new DataAccessLayer.DBOperations.GenericOperations(dbPath);


        internal enum MenuType
        {
            /// <summary>
            /// The value 0 matches the "0" MenuStyle that Company.SetCompanyInfo maps to the tree
            /// view.
            /// </summary>
            MT_TreeView = 0,
            MT_MenuStrip
        }

        internal static class CompanyInfo
        {
            internal static string Name { get; set; }
            internal static string Title { get; set; }
            internal static string AppLogo { get; set; }
            internal static string BGImage { get; set; }
            internal static string PoweredByLogo { get; set; }
            internal static MenuType MenuType { get; set; }
            internal static bool LicenseCheck { get; set; }
            internal static PrivateFontCollection SpecialFont { get; set; }
            internal static string Version { get; set; }
            internal static string[] AboutLogo { get; set; }

        }

        /// <summary>
        /// Company.SetSettingsValue fills these; until then they are false and 0.
        /// </summary>
        internal static class Settings
        {
            internal static bool IsOnTop { get; set; }
            internal static int FontSize { get; set; }
        }

    }
}
