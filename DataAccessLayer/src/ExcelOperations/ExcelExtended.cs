/*
 * Exports the contents of a WinForms DataGridView or a WPF DataGrid to a new Excel workbook and
 * then opens it. Both exporters build a flat list of text CellType entries, with headers in row 1,
 * data from row 2 and 1-based columns, and pass that list to Finalize. Finalize asks the user for
 * a target path and calls NetOfficeOperations in order: create, sheet creation, writing, column
 * sizing, save and exit. It returns false on cancel or on any reported error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using DataAccessLayer.ExcelOperations;
using DataAccessLayer.IO;
using System.Diagnostics;
using Utilities;

namespace DataAccessLayer.ExcelOperations
{
    public static class ExcelExtended
    {
        public static bool ExportDataGridView(System.Windows.Forms.DataGridView grid)
        {
            // Headers are taken from every grid column in collection order, so sheet column N
            // matches the Nth grid column.
            var cellTypes = GetColumnHeaders(grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().Select(item => item.HeaderText));

            int rowsIndex = 2;
            foreach (System.Windows.Forms.DataGridViewRow row in grid.Rows)
            {
                int columnIndex = 1;
                foreach (System.Windows.Forms.DataGridViewCell cell in row.Cells)
                {
                    // The raw cell value is stored, not its formatted text, so a null value stays
                    // null in _data.
                    cellTypes.Add(new CellType()
                    {
                        _rowIndex = rowsIndex,
                        _columnIndex = columnIndex,
                        _data = cell.Value,
                        _dataType = CellDataType.text
                    });
                    columnIndex++;
                }

                rowsIndex++;
            }

            return Finalize(cellTypes, grid.Columns.Count);
        }
        private static List<CellType> GetColumnHeaders(IEnumerable<string> headers)
        {
            var cellTypes = new List<CellType>();

            int rowsIndex = 1;
            int columnIndex = 1;
            foreach (var column in headers)
            {
                cellTypes.Add(new CellType()
                {
                    _rowIndex = rowsIndex,
                    _columnIndex = columnIndex,
                    _data = column,
                    _dataType = CellDataType.text
                });
                columnIndex++;
            }
            return cellTypes;
        }
        /// <summary>
        /// Only columns that GetProperties could map to a bound property are exported. Headers and
        /// row cells both iterate the same dictionary, so their column numbers line up.
        /// </summary>
        public static bool ExportDataGrid(DataGrid grid)
        {
            var properties = GetProperties(grid);

            var cellTypes = GetColumnHeaders(properties.Values);

            int rowsIndex = 2;
            foreach (var row in grid.ItemsSource)
            {
                int colIndex = 1;

                // Properties are read by reflection on each item's runtime type, so items of
                // different types in one ItemsSource are each resolved on their own.
                IList<PropertyInfo> listInfo = row.GetType().GetProperties().ToList();

                foreach (var column in properties)
                {
                    // Matching is by exact property name, so a nested binding path such as "A.B"
                    // finds no property and that cell is left out.
                    PropertyInfo propInfo = listInfo.Where(item => item.Name == column.Key).FirstOrDefault();

                    if (propInfo != null)
                    {
                        string value = propInfo.GetValue(row) != null ? propInfo.GetValue(row).ToString() : string.Empty;

                        cellTypes.Add(new CellType()
                        {
                            _rowIndex = rowsIndex,
                            _columnIndex = colIndex,
                            _data = value,
                            _dataType = CellDataType.text
                        });
                    }

                    // This is advanced even when no property matched, which keeps later values
                    // under their own header.
                    colIndex++;
                }

                rowsIndex++;
            }

            // grid.Columns.Count can be larger than the number of exported columns when columns
            // were skipped; those extra columns are only resized.
            return Finalize(cellTypes, grid.Columns.Count);
        }
        /// <summary>
        /// Maps each column's binding path to its header text. Text, check box and hyperlink
        /// columns use Binding, and combo box columns use TextBinding. A template column counts
        /// only when its cell template's root is a TextBlock with a bound Text. Columns without
        /// such a binding are skipped, and when two columns share a path the later header wins.
        /// </summary>
        private static Dictionary<string, string> GetProperties(DataGrid grid)
        {
            var properties = new Dictionary<string, string>();
            foreach (var column in grid.Columns)
            {
                System.Windows.Controls.DataGridTextColumn txtcol = column as System.Windows.Controls.DataGridTextColumn;
                if (txtcol != null)
                {
                    var bind = txtcol.Binding as System.Windows.Data.Binding;
                    if (bind != null)
                        properties[bind.Path.Path] = txtcol.Header.ToString();
                }

                System.Windows.Controls.DataGridComboBoxColumn comboCol = column as System.Windows.Controls.DataGridComboBoxColumn;
                if (comboCol != null)
                {
                    var bind = comboCol.TextBinding as System.Windows.Data.Binding;
                    if (bind != null)
                        properties[bind.Path.Path] = comboCol.Header.ToString();
                }

                System.Windows.Controls.DataGridCheckBoxColumn checkCol = column as System.Windows.Controls.DataGridCheckBoxColumn;
                if (checkCol != null)
                {
                    var bind = checkCol.Binding as System.Windows.Data.Binding;
                    if (bind != null)
                        properties[bind.Path.Path] = checkCol.Header.ToString();
                }

                System.Windows.Controls.DataGridHyperlinkColumn hyperCol = column as System.Windows.Controls.DataGridHyperlinkColumn;
                if (hyperCol != null)
                {
                    var bind = hyperCol.Binding as System.Windows.Data.Binding;
                    if (bind != null)
                        properties[bind.Path.Path] = hyperCol.Header.ToString();
                }

                System.Windows.Controls.DataGridTemplateColumn templateCol = column as System.Windows.Controls.DataGridTemplateColumn;
                if (templateCol != null)
                {
                    var template = templateCol.CellTemplate;
                    if (template != null && template.HasContent)
                    {

                        // LoadContent builds a new copy of the template's content only so its
                        // binding can be read; nothing is added to the grid.
                        TextBlock txtBlock = template.LoadContent() as TextBlock;
                        if (txtBlock != null)
                        {
                            System.Windows.Data.BindingExpression bind = txtBlock.GetBindingExpression(TextBlock.TextProperty);
                            if (bind != null)
                                properties[bind.ParentBinding.Path.Path] = templateCol.Header.ToString();
                        }

                    }
                }
            }

            return properties;
        }
        /// <summary>
        /// Returns false if the user cancels the save dialog or if creating or saving the workbook
        /// reports an error. An exception while opening the saved file is logged and also yields
        /// false.
        /// </summary>
        private static bool Finalize(List<CellType> cellTypes, int columnCount)
        {
            Logger.LogInfo("Veriler Excel dökümanına yazdırılıyor", true);
            string excelTargetPath = DataAccessLayer.IO.FileOps.GetFilePathByUser(new List<string>() { Extensions.XLS, Extensions.XLSX }); //USER INPUT

            if (excelTargetPath == string.Empty)
                return false;

            NetOfficeOperations oper = new NetOfficeOperations();
            if (oper.CreateNewInstance(excelTargetPath)._return == ReturnDataType.error)
            {
                Logger.LogWarning("Excel oluşturma hatası", true);
                return false;
            }
                

            string sheetName = "Sayfa1";
            // The sheet is created from an empty table, so it holds nothing before the cell list
            // is written.
            oper.CreateSheet(sheetName, new DataTable());

            oper.WriteSheetData(sheetName, cellTypes);

            // AutoResizeColumn is given 1-based column numbers to match the cell entries; for
            // three columns it sizes 1, 2 and 3.
            for (int i = 0; i < columnCount; i++)
            {
                oper.AutoResizeColumn(sheetName, i + 1);
            }

            // The non-short-circuit | makes Exit run even when SaveAs fails, so the instance is
            // closed in both cases; an error from either returns false.
            if (oper.SaveAs(excelTargetPath)._return == ReturnDataType.error | oper.Exit()._return == ReturnDataType.error)
            {
                Logger.LogWarning("Dosya kaydedilirken bir hata meydana geldi", true);
                return false;
            }
                

            try
            {
                // Opens the saved workbook with the program associated with its extension.
                System.Diagnostics.Process.Start(excelTargetPath);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError("Excel açılamadı:" + ex.Message, true);
                return false;
            }
        }
    }
}
