/*
 * Resolves per-assembly folders and files from an assembly's location, and turns an array of
 * objects into a DataTable. Source paths sit beside the assembly in a Data subfolder named after
 * the assembly file. The app-data folder sits under the user's roaming application-data folder and
 * is created on demand.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DataAccessLayer
{
    public static class AssemblyOperations
    {
        const string DataFolderName = "Data";
        public static string GetAssemblySourceFolder(Assembly assembly)
        {
            string currentPath = assembly.Location;
            // Example: an assembly at C:\App\Mod.dll gives C:\App\Data\Mod. Whether that folder
            // exists is not checked here.
            return Path.Combine(Path.Combine(Path.GetDirectoryName(currentPath), DataFolderName), Path.GetFileNameWithoutExtension(currentPath));
        }
        public static string GetModuleAppDataFolder(Assembly assembly)
        {
            string sysFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PRIRINOR");
            string moduleName = Path.GetFileNameWithoutExtension(assembly.Location);
            string moduleFolder = Path.Combine(sysFolder, moduleName);

            // CreateDirectory also creates the fixed parent subfolder, so callers get back a
            // folder that exists.
            if (!Directory.Exists(moduleFolder))
            {
                Directory.CreateDirectory(moduleFolder);
            }

            return moduleFolder;
        }
        public static string GetAssemblySourceFile(Assembly assembly, string extension)
        {
            // The file name comes from the assembly's simple name, while the folder comes from the
            // file name of its location, so the two are derived separately. For Mod with extension
            // ".xml" this looks for Data\Mod\Mod.xml and returns an empty string rather than a
            // path when that file is absent.
            string fileName = assembly.GetName().Name + extension;

            string filePath = Path.Combine(GetAssemblySourceFolder(assembly), fileName);


            if (!File.Exists(filePath))
            {
                return string.Empty;
            }

            return filePath;
        }
        public static DataTable GetTableFromList(Array itemArray, Type type)
        {
            // There is one column per property of type, each declared as string. Rows follow the
            // array order, and a null property value is stored as DBNull.
            var props = TypeDescriptor.GetProperties(type);

            var table = new DataTable();
            foreach (PropertyDescriptor prop in props)
            {
                table.Columns.Add(prop.Name, typeof(string));
            }

            foreach (var item in itemArray)
            {
                DataRow row = table.NewRow();
                foreach (PropertyDescriptor prop in props)
                {
                    row[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }

            return table;
        }
    }
}
