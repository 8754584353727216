/*
 * Defines file-extension constants, each tagged with a description. It turns a list of extensions
 * into a file-dialog filter string by matching each one to the field of the same name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DataAccessLayer
{
    public static class Extensions
    {
        [Explanatory("Catia Parça Dosyası")]
        public const string CatPart = ".CatPart";
        [Explanatory("Catia Montaj Dosyası")]
        public const string CatProduct = ".CatProduct";
        [Explanatory("Catia Script Dosyası")]
        public const string CatScript = ".CatScript";
        [Explanatory("Catia MAcro Dosyası")]
        public const string Catvbs = ".Catvbs";
        [Explanatory("Catia Macro Dosyası")]
        public const string Catvba = ".Catvba";
        [Explanatory("Görüntü Dosyası")]
        public const string Jpg = ".Jpg";
        [Explanatory("Çalıştırılabilir Dosya")]
        public const string exe = ".exe";
        [Explanatory("PowerPoint Dosyası 1997-2003")]
        public const string PPT = ".PPT";
        [Explanatory("PowerPoint Dosyası 2007")]
        public const string PPTX = ".PPTX";
        [Explanatory("Excel Kitaplığı 1997-2003")]
        public const string XLS = ".XLS";
        [Explanatory("Excel Kitaplığı 2007")]
        public const string XLSX = ".XLSX";
        [Explanatory("Rar Dosyası")]
        public const string rar = ".rar";
        [Explanatory("Zip Dosyası")]
        public const string zip = ".zip";
        [Explanatory("Veritabanı Dosyası")]
        public const string db = ".db";

        /// <summary>
        /// Each extension is looked up, case-sensitively, as the field named by the extension with
        /// its dots removed. So ".XLS" finds XLS, while ".xls" finds nothing and is skipped. Each
        /// match becomes a description|*extension pair, and pairs are joined by |. For ".XLS" and
        /// ".XLSX" the result is the XLS description, "|*.XLS|", the XLSX description, then
        /// "|*.XLSX". An empty list, or one with no matches, gives an empty string.
        /// </summary>
        public static string GetExplanatory(List<string> extensions)
        {
            string target = string.Empty;
            foreach (string item in extensions)
            {
                var fieldInfo = typeof(Extensions).GetField(item.Replace(".", ""));
                if (fieldInfo != null)
                {
                    var attribute = fieldInfo.GetCustomAttribute(typeof(ExplanatoryAttribute)) as ExplanatoryAttribute;
                    if (attribute != null)
                    {
                        target += (target == "" ? "" : "|") + attribute.Explanatory + "|*" + item;
                    }
                }
            }

            return target;
        }

    }
}
