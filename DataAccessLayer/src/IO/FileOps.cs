/*
 * Asks the user for a file path through a save or open dialog whose filter
 * Extensions.GetExplanatory builds from the given extensions. Each call creates a new dialog, logs
 * the outcome, and returns the chosen path or an empty string on cancel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Utilities;

namespace DataAccessLayer.IO
{
    public static class FileOps
    {
        /// <summary>
        /// This only picks a path and creates or writes nothing. Callers such as the Excel export
        /// treat an empty result as cancellation.
        /// </summary>
        public static string GetFilePathByUser(List<string> extensions, string defaultName = "")
        {
            Logger.LogInfo("Kullanıcıya kayıt için dosya yeri soruluyor", true);
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = defaultName;

            // Extensions with no matching constant are dropped from the filter, and if none match
            // the filter is empty.
            sfd.Filter = DataAccessLayer.Extensions.GetExplanatory(extensions);

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                Logger.LogInfo("Kullanıcı dosya kayıt yerini başarılı bir şekilde seçti. Seçilen dosya yolu: "+ sfd.FileName, true);
                return sfd.FileName;
            }
            else
            {
                Logger.LogInfo("Kullanıcı dosya kayıt yeri işlemini iptal etti", true);
                return string.Empty;
            }

        }
        public static string GetFileByUser(List<string> extensions, string defaultName = "")
        {
            Logger.LogInfo("Kullanıcıya sisteme alınacak dosya yeri soruluyor", true);
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.FileName = defaultName;

            ofd.Filter = DataAccessLayer.Extensions.GetExplanatory(extensions);

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                Logger.LogInfo("Kullanıcı dosya yerini başarılı bir şekilde seçti. Seçilen dosya yolu: " + ofd.FileName, true);
                return ofd.FileName;
            }

            else
            {
                Logger.LogInfo("Kullanıcı dosya yeri seçimi işlemini iptal etti", true);
                return string.Empty;
            }

        }
    }
}
