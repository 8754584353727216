/*
 * Wraps directory checks, recursive copying and a folder-picker dialog. The picker is one static
 * FolderBrowserDialog shared by all calls, so its last selected path carries over to the next
 * call. Its description is replaced on each call.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Utilities;

namespace DataAccessLayer.IO
{
    public static class DirectoryOps
    {

        static FolderBrowserDialog _fbd = new FolderBrowserDialog();

        /// <summary>
        /// True only when the folder has no files and no subfolders. If the folder is missing,
        /// Directory.GetFiles throws instead of this returning false.
        /// </summary>
        public static bool IsEmpty(string directory)
        {
            return (Directory.GetFiles(directory).Length == 0 && Directory.GetDirectories(directory).Length == 0);
        }
        /// <summary>
        /// Copies files first, then recurses into each subfolder, stopping at the first failure.
        /// File.Copy does not overwrite, so an existing target file throws. The level that catches
        /// the error logs it once and returns false, and whatever was already copied stays in
        /// place.
        /// </summary>
        public static bool CopyDirectory(string sourceDirectory, string destDirectory)
        {
            try
            {
                if (!Directory.Exists(destDirectory))
                {
                    Directory.CreateDirectory(destDirectory);
                }

                foreach (string file in Directory.GetFiles(sourceDirectory))
                {
                    string destFile = Path.Combine(destDirectory, Path.GetFileName(file));
                    File.Copy(file, destFile);
                }

                foreach (string folder in Directory.GetDirectories(sourceDirectory))
                {
                    string destFolder = Path.Combine(destDirectory, Path.GetFileName(folder));
                    if (!CopyDirectory(folder, destFolder))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError("Kopyalama yapılırken bir hata oluştu. İşlem iptal ediliyor. Hata Mesajı: " + ex.Message, true);
                return false;
            }
        }
        /// <summary>
        /// Returns an empty string when the dialog is cancelled, or when checkEmpty is set and the
        /// chosen folder contains anything.
        /// </summary>
        public static string GetFolderByUser(bool checkEmpty, string title = "")
        {
            _fbd.Description = title;
            if (_fbd.ShowDialog() != DialogResult.OK)
            {
                Logger.LogWarning("Klasör seçilmedi", true);
                return string.Empty;
            }
                
            else
            {
                if (checkEmpty)
                {
                    if (!DirectoryOps.IsEmpty(_fbd.SelectedPath))
                    {
                        Logger.LogWarning("Lütfen boş bir klasör seçin", true);
                        return string.Empty;
                    }
                        
                }
            }

            return _fbd.SelectedPath;
        }
    }
}
