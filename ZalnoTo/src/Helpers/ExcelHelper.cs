/*
 * Fills Excel reports from tabular data. CopyFile places the template that matches the target
 * extension at the target path. GetColumnMapping finds each DataTable column's "<Header>"
 * placeholder in the sheet, and GetDataCellTypes turns each mapped column into one multi-row text
 * block placed at the placeholder row. WriteCellTypeList then writes those blocks in order and
 * stops at the first failed write. Progress, warnings and errors all go to the shared logger.
 */
#region Using Directives
using DataAccessLayer;
using DataAccessLayer.ExcelOperations;
using ZalnoTo.Types;
using ZalnoTo.Variables;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
#endregion

namespace ZalnoTo.Helpers
{
    public static class ExcelHelper
    {
        /// <summary>
        /// The template is looked up in the assembly by the extension of selectedPath, for example
        /// ".xlsx", and an existing target file is overwritten. Returns true only when the copy
        /// happened. A missing template or any of the caught exceptions is logged and gives false,
        /// while other exception types propagate.
        /// </summary>
        public static bool CopyFile(string selectedPath, Assembly assembly)
        {
            Utilities.Logger.LogInfo("Şablon dosya kopyalanıyor");
            try
            {
                string selectedExtention = System.IO.Path.GetExtension(selectedPath);
                var templatePath = AssemblyOperations.GetAssemblySourceFile(assembly, selectedExtention);
                if (File.Exists(templatePath))
                {
                    File.Copy(templatePath, selectedPath, true);
                    Utilities.Logger.LogInfo("Şablon dosya başarılı bir şekilde kopyalandı");
                    return true;
                }
                else
                {
                    Utilities.Logger.LogWarning("Şablon dosya bulunamadı");
                    return false;
                }
            }
            catch (UnauthorizedAccessException)
            {
                Utilities.Logger.LogError("Şablon dosya kopyalanırken hata oluştu. Mevcut kullanıcının dosyaya erişim izni olmayabilir.");
                return false;
            }
            catch (ArgumentException)
            {
                Utilities.Logger.LogError("Şablon dosya kopyalanırken hata oluştu. Hedef veya şablon dosya yolu boş");
                return false;
            }
            catch (System.IO.PathTooLongException)
            {
                Utilities.Logger.LogError("Şablon dosya kopyalanırken hata. Hedef veya şablon dosya yolu çok uzun");
                return false;
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                Utilities.Logger.LogError("Şablon dosya kopyalanırken hata. Hedef veya şablon dosya yolu bulunamadı");
                return false;
            }
            catch (System.IO.FileNotFoundException)
            {
                Utilities.Logger.LogError("Şablon dosya kopyalanırken hata. Şablon dosya bulunamadı veya erişilemedi");
                return false;
            }
            catch (System.IO.IOException)
            {
                Utilities.Logger.LogError("Şablon dosya kopyalanırken hata. Hedef dosyaya erişilemedi");
                return false;
            }
            catch (NotSupportedException)
            {
                Utilities.Logger.LogError("Şablon dosya kopyalanırken hata. Şablon veya hedef dosya formatı desteklenmiyor.");
                return false;
            }
        }

        /// <summary>
        /// Writes the blocks in list order. On the first error it logs the cell's row, column and
        /// data, hides the status bar and returns false, and cells written before that point stay
        /// written.
        /// </summary>
        public static bool WriteCellTypeList(List<CellType> cellTypes, IExcel excelHandler, string sheetName)
        {
            Utilities.Logger.LogInfo("Excel dosyasına bilgiler yazdırılıyor.");
            Utilities.Logger.SetStatusVisibility(true);
            Utilities.Logger.UpdatePercentage(0);
            int currentIndex = 0;
            foreach (var cell in cellTypes)
            {
                var result = excelHandler.WriteCellData(sheetName, cell);
                if (result._return == ReturnDataType.error)
                {
                    string cellString = $"[{cell._rowIndex},{cell._columnIndex}]";
                    Utilities.Logger.LogError($"{cellString} hücresine '{cell._data}' verisi yazılamadı");
                    Utilities.Logger.SetStatusVisibility(false);
                    return false;
                }
                Utilities.Logger.UpdatePercentage(currentIndex * 100 / cellTypes.Count);
                currentIndex++;
            }
            Utilities.Logger.SetStatusVisibility(false);
            return true;
        }

        /// <summary>
        /// Maps each DataTable column index to the sheet column of its "&lt;ColumnName&gt;"
        /// placeholder. When returnOnNull is true, one missing placeholder makes the result null;
        /// otherwise that column is skipped. rowIndex ends as the row of the last placeholder found
        /// and is unchanged if none is found. For example, columns "No" and "Ad", with only
        /// &lt;Ad&gt; at row 5, column 3, give {1: 3} and rowIndex 5.
        /// </summary>
        public static Dictionary<int, int> GetColumnMapping(IExcel excelHandler, DataTable dtPartsData, string sheetName, bool returnOnNull, ref int rowIndex)
        {
            Dictionary<int, int> columnMapping = new Dictionary<int, int>();
            for (int i = 0; i < dtPartsData.Columns.Count; i++)
            {
                var columnHeader = dtPartsData.Columns[i].ColumnName;

                string searchKey = $"<{columnHeader}>";
                var target = excelHandler.FindInSheet(sheetName, searchKey);
                if (target == null)
                {
                    Utilities.Logger.LogWarning($"Excel dökümanında '{columnHeader}' için bir sütun bulunamadı");
                    if (returnOnNull)
                    {
                        return null;
                    }
                    else
                    {
                        continue;
                    }
                }

                columnMapping.Add(i, target._columnIndex);
                rowIndex = target._rowIndex;
            }

            return columnMapping;
        }

        /// <summary>
        /// Produces one block per mapped column, all starting at the single row reported by
        /// GetColumnMapping. A null mapping is passed on as null, and an empty mapping gives an
        /// empty list.
        /// </summary>
        public static List<CellType> GetDataCellTypes(NetOfficeOperations excelHandler, DataTable dtPartsData, string sheetName, bool returnOnNull)
        {
            int rowIndex = 0;
            var columnMapping = GetColumnMapping(excelHandler, dtPartsData, sheetName, returnOnNull, ref rowIndex);
            if (columnMapping == null)
            {
                return null;
            }

            List<CellType> cellTypes = new List<CellType>();
            foreach (var mapping in columnMapping)
            {
                CellType targetType = new CellType();
                targetType._columnIndex = mapping.Value;
                targetType._rowIndex = rowIndex;
                targetType._rowCount = dtPartsData.Rows.Count;

                targetType._dataType = CellDataType.multipleText;
                // Shaped as [rows, 1], one column wide and _rowCount tall. For example, 3 data
                // rows give a 3×1 array filled with that column's values in row order.
                targetType._dataArray = new object[dtPartsData.Rows.Count, 1];

                for (int j = 0; j < dtPartsData.Rows.Count; j++)
                {
                    targetType._dataArray[j, 0] = dtPartsData.Rows[j][mapping.Key];
                }

                cellTypes.Add(targetType);
            }

            return cellTypes;
        }
    }
}
