/*
 * Reads a text file whole or line by line. Any read error is logged and an empty result is
 * returned instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DataAccessLayer.IO
{
    public static class TextFileOps
    {
        public static List<string> GetLinesFromFile(string filePath)
        {
            try
            {
                // Because a failure returns an empty list, a caller cannot tell an unreadable file
                // from an empty one.
                return new List<string>(File.ReadAllLines(filePath));
            }
            catch (Exception ex)
            {
                Utilities.Logger.LogError("Dosya okunamadı: " + filePath + " Hata Mesajı: " + ex.Message);
                return new List<string>();
            }
        }
        public static string ReadAllText(string filePath)
        {
            try
            {
                // A missing or unreadable file yields an empty string, the same result as an empty
                // file.
                return File.ReadAllText(filePath);
            }
            catch (Exception ex)
            {
                Utilities.Logger.LogError("Dosya okunamadı: " + filePath + " Hata Mesajı: " + ex.Message);
                return string.Empty;
            }
        }
    }
}
