/*
 * Finds plug-in modules in the DLLs of the startup folder, builds the main form's tree view or
 * menu strip from them, and runs a chosen module inside the module container panel. LoadModules
 * must run first, because it stores the found libraries in Variables._libraries, which every other
 * method reads. It also needs Variables.CompanyInfo and the main form. Starting a module disposes
 * the previous module's controls, makes the new one active, attaches its control and applies fonts
 * and background. GetRootInfo derives the code and name used to find the licence.
 */
using AKTAP.Windows;
using AktapLicenseManager.Helpers.Licensing;
using AktapLicenseManager.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace AKTAP.Helpers
{
    // Programa Entegre Edilen Modülleri yükleyen sınıftır.
    internal static class Modules
    {
        // Yüklenecek kütüphaneleri oluşturur ve modülleri yükler
        internal static int LoadModules()
        {
            List<ILibrary> libraries = CreateModuleLibraries();
            // The sort makes a new list, so Variables._libraries keeps file order while menu items
            // are added in ModuleID order.
            libraries = libraries.OrderBy(item => item.GetLicenseInformation().ModuleID).ToList<ILibrary>();
            Utilities.Logger.LogInfo(libraries.Count + " adet kütüphane bulundu.");
            SetMenuVisibilities();
            // The counter only numbers the log lines, for example "3/5".
            int libCount = 1;
            foreach (var library in libraries)
            {
                var libInfo = library.GetLicenseInformation();

                if (Variables.CompanyInfo.MenuType == Variables.MenuType.MT_TreeView)
                {
                    UpdateTreeView(libInfo);
                }
                else if (Variables.CompanyInfo.MenuType == Variables.MenuType.MT_MenuStrip)
                {
                    UpdateMenuStrip(libInfo);
                }
                Utilities.Logger.LogInfo("Kütüphane eklendi: " + libInfo.ModuleName +", "+libCount++ +"/"+ libraries.Count +". ");
            }

            if (Variables._mainAppForm.tvApplication.Nodes.Count > 0)
                Variables._mainAppForm.tvApplication.ExpandAll();

            return libraries.Count;
        }

        /// <summary>
        /// With one library both navigation controls are hidden, since StartModule() then runs it
        /// directly. With several, only the control matching MenuType stays, and the menu-strip
        /// case grows the form by 24 pixels. With none, nothing changes.
        /// </summary>
        private static void SetMenuVisibilities()
        {
            if (Variables._libraries.Count == 1)
            {
                Variables._mainAppForm.pnlModules.Visible = false;
                Variables._mainAppForm.mspMenu.Visible = false;
            }
            else if (Variables._libraries.Count > 1)
            {
                if (Variables.CompanyInfo.MenuType == Variables.MenuType.MT_TreeView)
                {
                    Variables._mainAppForm.mspMenu.Visible = false;
                }
                else if (Variables.CompanyInfo.MenuType == Variables.MenuType.MT_MenuStrip)
                {
                    Variables._mainAppForm.pnlModules.Visible = false;
                    Variables._mainAppForm.Height += 24;
                }
            }
        }


        /// <summary>
        /// Every DLL in the startup folder is loaded in name order; a DLL that is no .NET assembly,
        /// such as a native one, is skipped. Each candidate type is created
        /// with Activator.CreateInstance, which needs a public parameterless constructor.
        /// </summary>
        private static List<ILibrary> CreateModuleLibraries()
        {
            var result = new List<ILibrary>();
            string[] files = Directory.GetFiles(Application.StartupPath, "*.dll");
            Array.Sort(files);
            foreach (var file in files)
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                var types = GetTypesSafely(assembly);
                foreach (var type in types)
                {
                    var obj = Activator.CreateInstance(type) as ILibrary;
                    if (obj != null)
                        result.Add(obj);
                }
            }
            Variables._libraries = result;
            return result;
        }

        /// <summary>
        /// Only classes that implement ILibrary and are not abstract are returned. When some types
        /// fail to load, those of the types that did load are returned.
        /// </summary>
        private static IEnumerable<Type> GetTypesSafely(Assembly assembly)
        {
            IEnumerable<Type> availableTypes;
            try
            {
                availableTypes = assembly.GetTypes().Where(item => !item.IsAbstract && item.GetInterfaces().Contains(typeof(ILibrary)));
            }
            catch (ReflectionTypeLoadException e)
            {
                availableTypes = e.Types.Where(item => item != null && !item.IsAbstract && item.GetInterfaces().Contains(typeof(ILibrary)));
            }
            return availableTypes;
        }

        // Seçilen sadece tek kütüphane varsa, kütüphaneyi çalıştırır.
        internal static void StartModule()
        {
            // Runs only when exactly one library exists; otherwise the user picks a module from
            // the menu or tree.
            if (Variables._libraries.Count != 1) return;
            string nodeName = Variables._libraries.FirstOrDefault().GetLicenseInformation().ModuleCode;
            StartModule(nodeName);
        }

        // Verilen NodeName'e göre kütüphaneyi bulur ve çalıştırır.
        internal static void StartModule(string nodeName)
        {
            // The container is hidden while the old controls are disposed and the new one is
            // added. It is shown again at the end even when the module returns no control.
            Panel container = Variables._mainAppForm.pnlModuleContainer;
            container.Visible = false;
            foreach (Control control in container.Controls)
            {
                control.Dispose();
            }

            // The first library whose ModuleCode equals nodeName becomes active.
            Variables._activeModule = Variables._libraries.Where(item => item.GetLicenseInformation().ModuleCode == nodeName).FirstOrDefault();
            Variables._mainAppForm.lblAppName.Text = Variables._activeModule.GetLicenseInformation().ModuleName;
            var moduleControl = Variables._activeModule.StartModule(Variables._mainAppForm);
            if (moduleControl != null)
            {
                // The tree view follows the module control's enabled state through SetAppEnable.
                moduleControl.EnabledChanged += SetAppEnable;
                // The border is set before the control has a window: setting it later recreates the
                // window, and under Mono the old child windows then stay on screen.
                moduleControl.BorderStyle = BorderStyle.FixedSingle;
                container.Controls.Add(moduleControl);
                Helpers.Company.SetAllControlsFont(container.Controls);
                Helpers.Company.SetBackground(moduleControl);
                moduleControl.Dock = DockStyle.Fill;
            }
            container.Visible = true;
        }

        private static void SetAppEnable(object sender, EventArgs e)
        {
            var control = sender as UserControl;
            Variables._mainAppForm.tvApplication.Enabled = control.Enabled;
        }

        /// <summary>
        /// Adds a module node under its master, searching every level of the tree for it, and
        /// returns the added node. A missing master is first created by recursion. For example, B
        /// with master A and no A node yet: A is added at top and returned, then B goes under it.
        /// A later C with master A finds A and is added under it.
        /// </summary>
        private static TreeNode UpdateTreeView(AktapLicenseManager.Types.Module moduleInfo)
        {
            var nodes = Variables._mainAppForm.tvApplication.Nodes;
            TreeNode node = new TreeNode();
            node.Name = moduleInfo.ModuleCode;
            node.Text = moduleInfo.ModuleName;
            if (moduleInfo.MasterModule == null)
            {
                nodes.Add(node);
                return node;
            }
            TreeNode masterNode = nodes.Find(moduleInfo.MasterModule.ModuleCode, true).FirstOrDefault();
            if (masterNode == null)
            {
                masterNode = UpdateTreeView(moduleInfo.MasterModule);
                masterNode.Nodes.Add(node);
                return node;
            }
            else
            {
                masterNode.Nodes.Add(node);
                return node;
            }
        }

        /// <summary>
        /// Works like UpdateTreeView on the menu strip. Every item it creates, masters included,
        /// gets the click handler.
        /// </summary>
        private static ToolStripMenuItem UpdateMenuStrip(AktapLicenseManager.Types.Module moduleInfo)
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            menuItem.Name = moduleInfo.ModuleCode;
            menuItem.Text = moduleInfo.ModuleName;
            if (moduleInfo.MasterModule == null)
            {
                Variables._mainAppForm.mspMenu.Items.Add(menuItem);
                menuItem.Click += moduleNode_Click;
                return menuItem;
            }
            ToolStripMenuItem masterItem = FindMenuItem(Variables._mainAppForm.mspMenu.Items, moduleInfo.MasterModule.ModuleCode);

            if (masterItem == null)
            {
                masterItem = UpdateMenuStrip(moduleInfo.MasterModule);
                masterItem.DropDownItems.Add(menuItem);
                menuItem.Click += moduleNode_Click;
                return menuItem;
            }
            else
            {
                masterItem.DropDownItems.Add(menuItem);
                menuItem.Click += moduleNode_Click;
                return menuItem;
            }
        }

        // Searches the items and their drop-down items at every level; under Mono
        // ToolStripItemCollection.Find does not search the drop-down items.
        private static ToolStripMenuItem FindMenuItem(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripMenuItem item in items)
            {
                var found = item.Name == name ? item : FindMenuItem(item.DropDownItems, name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// A module starts only from an item without sub-items. If a module is active, its SaveWork
        /// must return true before the switch.
        /// </summary>
        private static void moduleNode_Click(object sender, EventArgs e)
        {
            var node = sender as ToolStripMenuItem;
            if (Variables._libraries.Count > 0 && node.DropDownItems.Count == 0)
            {
                if (Variables._activeModule == null || Variables._activeModule.SaveWork())
                    StartModule(node.Name);
            }
        }
        /// <summary>
        /// With no libraries both values are empty, and with one they are that module's. When the
        /// menu or tree has a single top-level item, the master of the first library in file order
        /// is used. For example, two modules under master X give X's code and name. In every other
        /// case the company name and title are used.
        /// </summary>
        internal static void GetRootInfo(ref string rootCode, ref string rootName)
        {
            if (Variables._libraries.Count == 0)
            {
                rootCode = string.Empty;
                rootName = string.Empty;
            }
            else if (Variables._libraries.Count == 1)
            {
                var info = Variables._libraries[0].GetLicenseInformation();
                rootCode = info.ModuleCode;
                rootName = info.ModuleName;
            }
            else if (Variables._mainAppForm.mspMenu.Items.Count == 1 || Variables._mainAppForm.tvApplication.Nodes.Count == 1)
            {
                var info = Variables._libraries[0].GetLicenseInformation().MasterModule;
                rootCode = info.ModuleCode;
                rootName = info.ModuleName;
            }
            else
            {
                rootCode = Variables.CompanyInfo.Name;
                rootName = Variables.CompanyInfo.Title;
            }
        }

    }

}
