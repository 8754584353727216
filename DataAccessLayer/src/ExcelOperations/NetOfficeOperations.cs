/*
 * Wraps one Excel automation session through NetOffice so callers can open or create a workbook,
 * read sheets into DataTables or cell lists, write values and formatting, and then save and close.
 * A session begins with CreateInstance or CreateNewInstance. Each starts an Excel application with
 * alerts off and macros disabled, registers the object in the shared instance list, and fills
 * _application, _workBook and _filePath. The other members work on that state, and Exit saves,
 * unregisters and releases it. Most writes go through WriteCellData, which resolves a target range
 * with GetRange and applies one CellType according to its data type. Failures mostly come back as
 * an error ReturnType, or as a null, empty, zero or false result, with progress and warnings sent
 * to Logger.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Excel = NetOffice.ExcelApi;
using System.Linq;
using NetOffice;
using Utilities;

namespace DataAccessLayer.ExcelOperations
{
    /// <summary>
    /// Each instance holds one application and workbook pair; the shared Instances list is how
    /// other code reaches every registered instance.
    /// </summary>
    public class NetOfficeOperations : IExcel
    {
        /// <summary>
        /// Excel process driven by this instance; it is null before a Create call, after Exit, and
        /// after a failed CreateInstance.
        /// </summary>
        private Excel.Application _application { get; set; }
        /// <summary>
        /// The open workbook; DoCheck and the explicit null checks in several members treat null
        /// here as "no session".
        /// </summary>
        private Excel.Workbook _workBook { set; get; }
        /// <summary>
        /// Stored at creation and used only to decide where copied pictures go (see WriteCellData);
        /// Exit and SaveAs do not read it.
        /// </summary>
        private string _filePath { get; set; }
        /// <summary>
        /// Opens an existing workbook in a new hidden Excel application. With alerts off, Excel
        /// prompts do not wait for a user, and forced-disable automation security keeps macros in
        /// the file from running on open. The instance is registered before the open is attempted.
        /// On failure it is therefore unregistered again, the application is quit and disposed, and
        /// _application is set to null. The error message joins the exception text with a fixed
        /// sentence.
        /// </summary>
        public ReturnType CreateInstance(string filePath)
        {
            _application = new Excel.Application();

            // The shared list may not exist yet, so the first instance to start creates it.
            if (Instances._excelInstances == null)
            {
                Instances._excelInstances = new List<IExcel>();
            }

            Instances._excelInstances.Add(this);
            _application.DisplayAlerts = false;
            _application.Visible = false;
            _application.AutomationSecurity = NetOffice.OfficeApi.Enums.MsoAutomationSecurity.msoAutomationSecurityForceDisable;
            try
            {
                _workBook = _application.Workbooks.Open(filePath);
                _filePath = filePath;
                return new ReturnType() { _return = ReturnDataType.success };
            }
            catch (Exception e)
            {
                Instances._excelInstances.Remove(this);
                _application.Quit();
                _application.Dispose();
                _application = null;
                string message = "Exception: " + e.Message + Environment.NewLine + "Özel mesaj: Kitaplık açılamadı. Lütfen tekrar deneyiniz";
                return new ReturnType() { _message = message, _return = ReturnDataType.error };
            }
        }

        /// <summary>
        /// Starts an application the same way but adds a blank workbook instead of opening a file.
        /// filePath is only stored, so the new workbook has no file of its own until SaveAs is
        /// called. Unlike CreateInstance, Visible is left as Excel sets it.
        /// </summary>
        public ReturnType CreateNewInstance(string filePath)
        {
            _application = new Excel.Application();

            if (Instances._excelInstances == null)
            {
                Instances._excelInstances = new List<IExcel>();
            }

            Instances._excelInstances.Add(this);
            _application.DisplayAlerts = false;
            _application.AutomationSecurity = NetOffice.OfficeApi.Enums.MsoAutomationSecurity.msoAutomationSecurityForceDisable;
            try
            {
                _workBook = _application.Workbooks.Add();
                _filePath = filePath;
                return new ReturnType();
            }
            catch (Exception e)
            {
                string message = "Exception: " + e.Message + Environment.NewLine + "Özel mesaj: Kitaplık açılamadı. Lütfen tekrar deneyiniz";
                return new ReturnType() { _message = message, _return = ReturnDataType.error };
            }
        }

        /// <summary>
        /// Ends the session by saving the workbook in place. The finally block always drops the
        /// workbook reference, removes this instance from the shared list, and quits and disposes
        /// the application, whether or not the save worked. The null-conditional calls let Exit run
        /// after a failed open or a second time. A missing workbook makes Save throw, and that
        /// comes back as the save error.
        /// </summary>
        public ReturnType Exit()
        {
            try
            {
                _workBook.Save();
                return new ReturnType() { _return = ReturnDataType.success };
            }
            catch (Exception e)
            {
                string message = "Exception: " + e.Message + Environment.NewLine + "Özel mesaj: Çalışma kitaplığı kaydedilirken bir hata meydana geldi." + Environment.NewLine;
                return new ReturnType() { _return = ReturnDataType.error, _message = message };
            }
            finally
            {
                _workBook = null;
                Instances._excelInstances?.Remove(this);
                _application?.Quit();
                _application?.Dispose();
                _application = null;
            }
        }

        /// <summary>
        /// Resolves the first worksheet's name and hands it to ReadSheet. Returns null when no
        /// session is open, when the workbook has no worksheets (after a warning), or when
        /// ReadSheet rejects the header row.
        /// </summary>
        public DataTable ReadFirstSheet()
        {
            if (!DoCheck())
            {
                return null;
            }

            if (_workBook.Worksheets.Count > 0)
            {
                var sheetName = (_workBook.Worksheets.First() as Excel.Worksheet).Name;
                return ReadSheet(sheetName);
            }

            Logger.LogWarning("Çalışma kitaplığı içinde herhangi bir sayfa bulunamadı.",true);
            return null;
        }

        /// <summary>
        /// Turns a worksheet into a DataTable of strings. sheetIndex goes straight to Worksheets,
        /// so it may be a 1-based number or a name. Rows and columns are counted inside UsedRange,
        /// so its first row is the header even when the used area starts lower. With data in B3:D6,
        /// B3:D3 give the column names and rows 4 to 6 become three DataRows. There is no session
        /// check here.
        /// </summary>
        public DataTable ReadSheet(object sheetIndex)
        {
            Excel.Worksheet workSheet = _workBook.Worksheets[sheetIndex] as Excel.Worksheet;

            DataTable dt = new DataTable();

            // Every header cell must hold a value; a single blank header makes the whole sheet
            // come back as null. Repeated header text makes Columns.Add throw, and nothing catches
            // that here.
            for (int j = 1; j <= workSheet.UsedRange.Rows[1].Cells.Count; j++)
            {
                var cell = workSheet.UsedRange.Cells[1, j];
                if (cell != null && cell.Value2!=null)
                {
                    string columnName = (workSheet.UsedRange.Cells[1, j].Value2).ToString();
                    dt.Columns.Add(columnName);
                }
                else
                {
                    return null;
                }
            }

            for (int i = 2; i <= workSheet.UsedRange.Rows.Count; i++)
            {
                DataRow drNew = dt.NewRow();
                // Every row of a range has the same cell count as the header row, so j - 1 lines
                // up with the columns added above. Blank cells become empty strings.
                for (int j = 1; j <= workSheet.UsedRange.Rows[i].Cells.Count; j++)
                {
                    var cell = workSheet.UsedRange.Cells[i, j];
                    if (cell != null && cell.Value2!=null)
                    {
                        drNew[j - 1] = (cell.Value2).ToString();
                    }
                    else
                    {
                        drNew[j - 1] = string.Empty;
                    }
                }

                dt.Rows.Add(drNew);
            }

            return dt;
        }

        /// <summary>
        /// All or nothing: sheets are read in workbook order, and the first one ReadSheet turns
        /// down makes the method return an empty list, dropping the tables already read. A workbook
        /// with no worksheets also yields an empty list.
        /// </summary>
        public List<DataTable> ReadAllSheets()
        {
            List<DataTable> tables = new List<DataTable>();
            foreach (Excel.Worksheet workSheet in _workBook.Worksheets)
            {
                DataTable data = ReadSheet(workSheet.Name);
                if (data != null)
                {
                    tables.Add(data);
                }
                else
                {
                    return new List<DataTable>();
                }
            }

            return tables;
        }

        /// <summary>
        /// Reads sheets 1 through number under the same rules as ReadRangeOfSheets.
        /// </summary>
        public List<DataTable> ReadFirstNSheets(int number)
        {
            return ReadRangeOfSheets(1, number);
        }

        /// <summary>
        /// Reads worksheets by 1-based position with both ends included, stopping at the last
        /// sheet. With four sheets, (2, 10) reads sheets 2, 3 and 4. A start past the end or past
        /// the sheet count gives an empty list, and so does any sheet that ReadSheet rejects.
        /// </summary>
        public List<DataTable> ReadRangeOfSheets(int startingIndex,int lastIndex)
        {
            List<DataTable> tables = new List<DataTable>();
            for (int i = startingIndex; i <= lastIndex && i <= _workBook.Worksheets.Count; i++)
            {
                DataTable data = ReadSheet(i);
                if (data != null)
                {
                    tables.Add(data);
                }
                else
                {
                    return new List<DataTable>();
                }
            }

            return tables;
        }

        /// <summary>
        /// Collects one column's values as strings for rows firstRowIndex to lastRowIndex
        /// inclusive. Both indices are relative to the sheet's UsedRange, not absolute sheet
        /// positions. Blank cells become empty strings, so the list has one entry per row asked
        /// for. There is no session or sheet check.
        /// </summary>
        public List<string> ReadColumnRange(string sheetName, int columnIndex, int firstRowIndex,
            int lastRowIndex)
        {
            List<string> list = new List<string>();
            var sheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;
            for (int i = firstRowIndex; i <= lastRowIndex; i++)
            {
                var cell = sheet.UsedRange.Cells[i, columnIndex];
                if (cell != null && cell.Value2!=null)
                {
                    string columnName = (sheet.UsedRange.Cells[i, columnIndex].Value2).ToString();
                    list.Add(columnName);
                }
                else
                {
                    list.Add("");
                }
            }

            return list;
        }

        /// <summary>
        /// Returns every cell in one row of the UsedRange, with rowIndex counted from the top of
        /// the used area. The positions stored in each CellType come from the cell itself, so they
        /// are absolute sheet coordinates. The value is the raw Value2, not converted to a string.
        /// Only a blank cell is replaced by an empty string, even though every entry is marked
        /// text. A failed session or sheet check gives an empty list.
        /// </summary>
        public List<CellType> ReadRow(string sheetName, int rowIndex)
        {
            if (!DoCheck(sheetName))
            {
                return new List<CellType>();
            }

            Excel.Worksheet workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;

            List<CellType> cells = new List<CellType>();
            for (int j = 1; j <= workSheet.UsedRange.Rows[rowIndex].Cells.Count; j++)
            {
                var cell = workSheet.UsedRange.Cells[rowIndex, j];
                CellType ct = new CellType();
                ct._rowIndex = cell.Row;
                ct._columnIndex = cell.Column;
                ct._dataType = CellDataType.text;
                ct._data = cell.Value2 != null ? cell.Value2 : string.Empty;
                cells.Add(ct);
            }

            return cells;
        }

        /// <summary>
        /// Writes each sheet's cell list in dictionary order and stops at the first sheet that
        /// fails, returning its error. Sheets written before that stay written.
        /// </summary>
        public ReturnType WriteMultipleSheetsData(Dictionary<string,List<CellType>> data)
        {
            foreach (var sheet in data)
            {
                ReturnType rt =  WriteSheetData(sheet.Key, sheet.Value);
                if (rt._return == ReturnDataType.error)
                {
                    return rt;
                }
            }

            return new ReturnType() {_return = ReturnDataType.success};
        }

        /// <summary>
        /// Same sequencing for DataTables; each one is written by WriteSheetData with its header in
        /// row 1.
        /// </summary>
        public ReturnType WriteMultipleSheetsData(Dictionary<string, DataTable> data)
        {
            foreach (var sheet in data)
            {
                ReturnType rt = WriteSheetData(sheet.Key, sheet.Value);
                if (rt._return == ReturnDataType.error)
                {
                    return rt;
                }
            }

            return new ReturnType() { _return = ReturnDataType.success };
        }

        /// <summary>
        /// Reads one cell by absolute sheet row and column (workSheet.Cells, not UsedRange) and
        /// returns the raw Value2. A missing session or sheet and any exception all collapse into
        /// null, which looks the same as an empty cell.
        /// </summary>
        public object GetCellValue(string sheetName, int rowIndex, int columnIndex)
        {
            try
            {
                if (_application != null && _workBook != null)
                {
                    var workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;
                    if (workSheet != null) return workSheet.Cells[rowIndex, columnIndex].Value2;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Applies each CellType in list order through WriteCellData while driving the Logger
        /// status display. The percentage is computed before i is incremented, so four cells report
        /// 0, 25, 50 and 75. An empty list skips the loop and so never divides by zero. On the
        /// first failure, the warning names the cell as [column,row], the status is hidden and that
        /// error is returned, leaving earlier cells written.
        /// </summary>
        public ReturnType WriteSheetData(string sheetName, List<CellType> data)
        {
            Logger.LogInfo("Excel dökümanına veriler yazdırılıyor. Sayfa Adı: "+sheetName,true);
            Logger.SetStatusVisibility(true);
            Logger.UpdatePercentage(0);
            int i = 0;
            foreach (CellType cell in data)
            {
                ReturnType returnType = WriteCellData(sheetName, cell);
                if (returnType._return == ReturnDataType.error)
                {
                    Logger.LogWarning("Dökümana bilgi yazdırılırken bir hata meydana geldi. Sayfa Adı: "+sheetName+", Hücre ["+cell._columnIndex+","+cell._rowIndex+"]",true);
                    Logger.SetStatusVisibility(false);
                    return returnType;
                }
                Logger.UpdatePercentage((i*100)/data.Count);
                Logger.LogInfo("Excel dökümanına veriler yazdırılıyor. Sayfa Adı: "+sheetName+", Index: "+i+"/"+data.Count, true);
                i++;
            }
            Logger.LogInfo("Excel dökümanına veriler başarıyla yazdırıldı",true);
            Logger.SetStatusVisibility(false);
            return new ReturnType();
        }

        /// <summary>
        /// Writes the column names into sheet row 1 and the table's rows from row 2 down, starting
        /// at column A. Every value is turned into text with ToString, and DBNull gives an empty
        /// string. Positions are absolute, so a table with 3 columns and 2 rows fills A1:C3. Each
        /// cell is a separate WriteCellData call, and the first error is returned at once.
        /// </summary>
        public ReturnType WriteSheetData(string sheetName, DataTable data)
        {
            for(int column = 0; column < data.Columns.Count; column++)
            {
                DataColumn dc = data.Columns[column];
                ReturnType rt = WriteCellData(sheetName, new CellType() {
                    _columnIndex = column + 1,
                    _rowIndex = 1,
                    _data = dc.ColumnName,
                    _dataType = CellDataType.text
                });
                if (rt._return == ReturnDataType.error)
                {
                    return rt;
                }
            }

            for (int row = 0; row < data.Rows.Count; row++)
            {
                for (int column = 0; column < data.Columns.Count; column++)
                {
                    ReturnType rt = WriteCellData(sheetName, new CellType() {
                        _columnIndex = column + 1,
                        _rowIndex = row + 2,
                        _data = data.Rows[row][column].ToString(),
                        _dataType = CellDataType.text
                    });
                    if (rt._return == ReturnDataType.error)
                    {
                        return rt;
                    }
                }
            }

            return new ReturnType() { _return = ReturnDataType.success };
        }

        /// <summary>
        /// The single place cell changes happen. It checks the session and sheet, and rejects a
        /// zero row or column because Excel cells are 1-based. It then resolves the target with
        /// GetRange and applies the action chosen by _dataType. Any exception in the switch, such
        /// as a failed cast of _data, becomes an error that names the sheet and [row,column]. A
        /// _dataType with no case changes nothing and still reports success.
        /// </summary>
        public ReturnType WriteCellData(string sheetName, CellType data)
        {
            if (!DoCheck(sheetName))
            {
                return new ReturnType() {_return = ReturnDataType.error, _message = string.Empty};
            }

            if (data._rowIndex == 0 || data._columnIndex == 0)
            {
                string message = "Mesaj: Kolon veya satır index değeri sıfır olamaz" + Environment.NewLine + "Excel Konum: "+sheetName+", [" + data._rowIndex + "," + data._columnIndex + "]" + Environment.NewLine + "Hücre Verisi: " + data._data.ToString();
                return new ReturnType() { _return = ReturnDataType.error, _message = message };
            }

            // CommonUtils is used only to turn System.Drawing.Color into the numeric colour Excel
            // expects for Interior.Color and Font.Color.
            NetOffice.ExcelApi.Tools.CommonUtils commonUtils = new NetOffice.ExcelApi.Tools.CommonUtils(_application);

            try
            {
                var workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;
                var cell = GetRange(workSheet, data);
                switch (data._dataType)
                {
                    case CellDataType.text:
                        cell.Value2 = data._data;
                        break;
                    // Assigns _dataArray to the whole resolved range in one call, which is how
                    // several cells receive values at once.
                    case CellDataType.multipleText:
                        cell.Value2 = data._dataArray;
                        break;

                    // The merged area is whatever GetRange resolved, so _cell1/_cell2 or
                    // _rowCount/_columnCount decide its extent.
                    case CellDataType.mergeCells:
                        cell.Merge(null);
                        break;

                    // fontSize, fontWeight, rowHeight and columnWidth pass _data straight to the
                    // property, so it must hold a value Excel accepts there: a number, or a bool
                    // for Bold.
                    case CellDataType.fontSize:
                        cell.Font.Size = data._data;
                        break;

                    case CellDataType.fontWeight:
                        cell.Font.Bold = data._data;
                        break;

                    case CellDataType.backgroundColor:
                        cell.Interior.Color = commonUtils.Color.ToDouble(
                            (System.Drawing.Color) data._data);
                        break;

                    case CellDataType.foreColor:
                        cell.Font.Color =
                            commonUtils.Color.ToDouble((System.Drawing.Color) data._data);
                        break;

                    // RowHeight is in points; SetRowHeight divides its input by 20 before the
                    // value reaches this point.
                    case CellDataType.rowHeight:
                        cell.RowHeight = data._data;
                        break;

                    case CellDataType.columnWidth:
                        cell.ColumnWidth = data._data;
                        break;

                    case CellDataType.list:
                        AddCombobox(workSheet, cell,data._data as string[]);
                        break;

                    // When the image lies outside the workbook's folder, it is copied into a
                    // folder beside the workbook named after the workbook plus _pics, and that
                    // copy is used. For book.xlsx and photo.png stored elsewhere, the picture
                    // comes from book_pics\photo.png next to book.xlsx. An existing file of that
                    // name is reused without copying, and if copying fails the original path is
                    // kept.
                    case CellDataType.picture:
                        string path = data._data.ToString();
                        if (Path.GetDirectoryName(_filePath) != Path.GetDirectoryName(data._data.ToString()))
                        {
                            string folderName = Path.GetFileNameWithoutExtension(_filePath) + "_pics";
                            string folderPath = Path.Combine(Path.GetDirectoryName(_filePath), folderName);
                            if (!Directory.Exists(folderPath))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            string filePath = Path.Combine(folderPath, Path.GetFileName(data._data.ToString()));
                            try
                            {
                                if (!File.Exists(filePath))
                                {
                                    File.Copy(data._data.ToString(), filePath);
                                }
                                
                                path = filePath;
                            }
                            catch
                            {
                                
                            }
                        }

                        // The picture covers the resolved range: its first cell and its row and
                        // column counts go to AddImage, which insets the picture inside them. When
                        // _isFileLinked is set, the shape gets a hyperlink to the same path the
                        // picture came from.
                        var shape = AddImage(sheetName, path, cell.Row, cell.Column, cell.Rows.Count, cell.Columns.Count) as NetOffice.ExcelApi.Shape;
                        shape.LockAspectRatio = data._isRatioKept ? NetOffice.OfficeApi.Enums.MsoTriState.msoTrue : NetOffice.OfficeApi.Enums.MsoTriState.msoFalse;
                        if (data._isFileLinked)
                        {
                            cell.Hyperlinks.Add(shape, path);
                        }
                        break;
                }

                return new ReturnType() { _return = ReturnDataType.success };
            }
            catch (Exception e)
            {
                string message = "Exception: "+e.Message + Environment.NewLine + "Özel mesaj: Hücre verisi yazılamadı."+Environment.NewLine+"Sayfa:"+sheetName+" Hücre: ["+data._rowIndex+","+data._columnIndex+"]";
                return new ReturnType() { _message = message, _return = ReturnDataType.error };
            }
        }

        /// <summary>
        /// Replaces any validation on the range with an in-cell list whose choices are the array
        /// joined by commas, so a choice that itself contains a comma becomes two entries. With the
        /// information alert style, typing another value only shows a notice. The first choice
        /// becomes the cell's value. An empty array makes First throw, and WriteCellData reports
        /// that as an error.
        /// </summary>
        private void AddCombobox(Excel.Worksheet workSheet, Excel.Range range, string[] data)
        {
            range.Validation.Delete();
            range.Validation.Add(Excel.Enums.XlDVType.xlValidateList, Excel.Enums.XlDVAlertStyle.xlValidAlertInformation,
                Excel.Enums.XlFormatConditionOperator.xlBetween, string.Join(",", data));
            range.Value2 = data.First();
        }

        /// <summary>
        /// Chooses the target in priority order. First come A1-style addresses in _cell1, with
        /// _cell2 as the far corner when it is given. Next comes a block of _rowCount by
        /// _columnCount starting at the row and column index. Otherwise the single cell at that
        /// index is used. For example, row 3, column 2, 2 rows and 4 columns give B3:E4.
        /// </summary>
        private Excel.Range GetRange(Excel.Worksheet workSheet, CellType data)
        {
            Excel.Range cell = workSheet.Cells[data._rowIndex, data._columnIndex];
            if (data._cell1 != string.Empty)
            {
                if (data._cell2 != string.Empty)
                {
                    cell = workSheet.Range(data._cell1, data._cell2);
                }
                else
                {
                    cell = workSheet.Range(data._cell1);
                }
            }
            else if (data._columnCount != 1 || data._rowCount != 1)
            {
                Excel.Range cell1 = workSheet.Cells[data._rowIndex, data._columnIndex];
                Excel.Range cell2 = workSheet.Cells[data._rowIndex + data._rowCount - 1,
                    data._columnIndex + data._columnCount - 1];
                cell = workSheet.Range(cell1, cell2);
            }

            return cell;
        }

        /// <summary>
        /// Builds the rectangle between two corners, both inclusive, in absolute 1-based
        /// coordinates: (2, 4, 1, 3) gives A2:C4.
        /// </summary>
        private Excel.Range GetRange(Excel.Worksheet workSheet, int firstRow, int lastRow, int firstColumn, int lastColumn)
        {
            Excel.Range cell1 = workSheet.Cells[firstRow, firstColumn];
            Excel.Range cell2 = workSheet.Cells[lastRow, lastColumn];
            return workSheet.Range(cell1, cell2);
        }

        /// <summary>
        /// Adds a worksheet named sheetName and fills it from the DataTable through WriteSheetData,
        /// with the header in row 1. Names are compared only against worksheets, and the check runs
        /// before Add, so a name already taken is refused without changing the workbook.
        /// </summary>
        public ReturnType CreateSheet(string sheetName, DataTable data)
        {
            if (_application != null && _workBook != null)
            {
                foreach (object sheet in _workBook.Sheets)
                {
                    if (sheet is Excel.Worksheet currentWs && currentWs.Name == sheetName)
                    {
                        return new ReturnType()
                        {
                            _message = "İşlem başarısız. Çalışma kitaplığında aynı isimde bir sayfa zaten var.",
                            _return = ReturnDataType.error
                        };
                    }
                }

                try
                {
                    Excel.Worksheet newSheet = _workBook.Sheets.Add() as Excel.Worksheet;
                    newSheet.Name = sheetName;
                    return WriteSheetData(sheetName, data);
                }
                catch (Exception e)
                {
                    return new ReturnType()
                    {
                        _message = "İşlem başarısız. Sayfa eklenirken bir hata meydana geldi.",
                        _return = ReturnDataType.error
                    };
                }
            }
            else
            {
                return new ReturnType()
                {
                    _message = "İşlem başarısız. Application ve Workbook nesnelerine bir değer atanmamış.",
                    _return = ReturnDataType.error
                };
            }
        }

        /// <summary>
        /// Shows or hides the Excel window, but only while a session exists; on failure just the
        /// exception message is returned.
        /// </summary>
        public ReturnType ChangeVisibility(bool isVisible)
        {
            if (_application != null && _workBook != null)
            {
                try
                {
                    _application.Visible = isVisible;
                    return new ReturnType();
                }
                catch (Exception e)
                {
                    return new ReturnType() { _return = ReturnDataType.error, _message = e.Message };
                }
            }

            return new ReturnType() { _return = ReturnDataType.error, _message = "Application or Workbook is null" };
        }

        /// <summary>
        /// Saves the workbook to a new path through Excel. On failure the exception message is both
        /// logged and returned.
        /// </summary>
        public ReturnType SaveAs(string filePath)
        {
            if (!DoCheck())
            {
                return new ReturnType() { _return = ReturnDataType.error, _message = "Application/Workbook is null" };
            }
            try
            {
                _workBook.SaveAs(filePath);
                return new ReturnType();
            }
            catch (Exception e)
            {
                string message ="Dosya kaydedilirken bir hata oluştu. Message:" + e.Message ;
                Logger.LogError(e.Message,true);
                return new ReturnType() { _return = ReturnDataType.error, _message = message };
            }
        }

        /// <summary>
        /// Returns a row's height in twentieths of a point, reading RowHeight in points from column
        /// 1 of that absolute row, so 15 points gives 300. Convert.ToInt32 rounds to the nearest
        /// integer, with halves going to the even number. A failed session or sheet check gives 0.
        /// </summary>
        public int GetRowHeight(string sheetName, int rowIndex)
        {
            if (!DoCheck(sheetName))
            {
                return 0;
            }

            var workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;
            return Convert.ToInt32(Convert.ToDouble(workSheet.Cells[rowIndex, 1].RowHeight) * 20);
        }

        /// <summary>
        /// Inverse of GetRowHeight: height is in twentieths of a point, so 300 sets 15 points. The
        /// change goes through WriteCellData's rowHeight case on column 1, and its ReturnType is
        /// not passed back to the caller.
        /// </summary>
        public void SetRowHeight(string sheetName, int row, int height)
        {
            CellType cell = new CellType()
            {
                _dataType = CellDataType.rowHeight,
                _data = height / 20.0,
                _columnIndex = 1,
                _rowIndex = row
            };

            WriteCellData(sheetName, cell);
        }

        /// <summary>
        /// Fills one cell's background through WriteCellData's backgroundColor case; as with
        /// SetRowHeight, the outcome is not passed back.
        /// </summary>
        public void SetCellColor(string sheetName, int row, int column, System.Drawing.Color color)
        {
            CellType cell = new CellType()
            {
                _dataType = CellDataType.backgroundColor,
                _data = color,
                _columnIndex = column,
                _rowIndex = row
            };

            WriteCellData(sheetName, cell);
        }

        // NPOI'nin HorizontalAlignment / VerticalAlignment değerlerinin Excel karşılıkları, değer sırasıyla
        private static readonly Excel.Enums.XlHAlign[] _hAligns =
        {
            Excel.Enums.XlHAlign.xlHAlignGeneral, Excel.Enums.XlHAlign.xlHAlignLeft, Excel.Enums.XlHAlign.xlHAlignCenter,
            Excel.Enums.XlHAlign.xlHAlignRight, Excel.Enums.XlHAlign.xlHAlignFill, Excel.Enums.XlHAlign.xlHAlignJustify,
            Excel.Enums.XlHAlign.xlHAlignCenterAcrossSelection, Excel.Enums.XlHAlign.xlHAlignDistributed
        };

        /// <summary>
        /// Indexed by SetCellAlignment's vAlign argument, valid from 0 to 4; _hAligns accepts 0 to
        /// 7.
        /// </summary>
        private static readonly Excel.Enums.XlVAlign[] _vAligns =
        {
            Excel.Enums.XlVAlign.xlVAlignTop, Excel.Enums.XlVAlign.xlVAlignCenter, Excel.Enums.XlVAlign.xlVAlignBottom,
            Excel.Enums.XlVAlign.xlVAlignJustify, Excel.Enums.XlVAlign.xlVAlignDistributed
        };

        /// <summary>
        /// Maps the integer codes to Excel constants by array position, so hAlign 2 and vAlign 0
        /// give centred and top. An index outside either array throws inside the try and is only
        /// logged, as are COM errors. Row and column are absolute.
        /// </summary>
        public void SetCellAlignment(string sheetName, int row, int column, int hAlign, int vAlign)
        {
            if (!DoCheck(sheetName))
            {
                return;
            }

            try
            {
                var workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;
                Excel.Range cell = workSheet.Cells[row, column];
                cell.HorizontalAlignment = _hAligns[hAlign];
                cell.VerticalAlignment = _vAligns[vAlign];
            }
            catch (Exception e)
            {
                Logger.LogError("Hücre hizalaması yapılırken bir hata oluştu",true);
            }
        }

        /// <summary>
        /// Merges the inclusive rectangle built by GetRange; errors are logged, not returned. Excel
        /// keeps only the top-left value of a merged area, so data in its other cells is lost.
        /// </summary>
        public void AddMergedRegion(string sheetName, int firstRow, int lastRow, int firstColumn, int lastColumn)
        {
            if (!DoCheck(sheetName))
            {
                return;
            }

            try
            {
                var workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;
                Excel.Range cell = GetRange(workSheet, firstRow, lastRow, firstColumn, lastColumn);
                cell.Merge(null);
            }
            catch (Exception e)
            {
                Logger.LogError("Hücreleri birleştirme işlemi yaparken bir hata oluştu",true);
            }
        }

        /// <summary>
        /// Copies only formatting from fromRow to toRow, from column A to the last used column.
        /// That column is the UsedRange start plus its width minus one: a used area of C1:F9 gives
        /// 3 + 4 - 1 = 6, so columns A to F are copied. Copy and PasteSpecial go through the
        /// clipboard. Errors are only logged.
        /// </summary>
        public void CloneRowStyleFrom(string sheetName, int fromRow, int toRow)
        {
            if (!DoCheck(sheetName))
            {
                return;
            }

            try
            {
                var workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;
                Excel.Range used = workSheet.UsedRange;
                int lastColumn = used.Column + used.Columns.Count - 1;
                GetRange(workSheet, fromRow, fromRow, 1, lastColumn).Copy();
                GetRange(workSheet, toRow, toRow, 1, lastColumn).PasteSpecial(Excel.Enums.XlPasteType.xlPasteFormats);
            }
            catch (Exception e)
            {
                Logger.LogError("Satır biçimi kopyalanırken bir hata oluştu",true);
            }
        }

        /// <summary>
        /// Places a picture inside a block of rowSize by columnSize cells starting at rowIndex and
        /// columnIndex, inset by 3 points on every side. A block 100 points wide and 40 high gives
        /// a 94 by 34 picture placed 3 points in from its left and top. The two msoTrue flags are
        /// AddPicture's link-to-file and save-with-document options. Returns the new Shape as
        /// object, or null when the session or sheet check fails.
        /// </summary>
        public object AddImage(string sheetName, string imagePath, int rowIndex, int columnIndex, int rowSize,int columnSize)
        {
            if (!DoCheck(sheetName))
            {
                return null;
            }
            Excel.Worksheet workSheet = (_workBook.Worksheets[sheetName] as Excel.Worksheet);
            Excel.Range cell = GetRange(workSheet, rowIndex, rowIndex + rowSize - 1, columnIndex, columnIndex + columnSize - 1);

            float x1 = (float)(Convert.ToDouble(cell.Left) + 3);
            float y1 = (float)(Convert.ToDouble(cell.Top) + 3);
            float width = (float)(Convert.ToDouble(cell.Width) - 6);
            float height = (float)(Convert.ToDouble(cell.Height) - 6);

            return workSheet.Shapes.AddPicture(imagePath, NetOffice.OfficeApi.Enums.MsoTriState.msoTrue, NetOffice.OfficeApi.Enums.MsoTriState.msoTrue, x1,
                y1, width, height);
        }

        /// <summary>
        /// Links one absolute cell to url and blanks the link's display text. An empty url, a
        /// failed session or sheet check, or a COM error each give null, with a log entry.
        /// </summary>
        public object AddHyperlink(string sheetName, string url, int row, int column)
        {
            if (!DoCheck(sheetName))
            {
                return null;
            }

            if (string.IsNullOrEmpty(url))
            {
                Logger.LogWarning("AddHyperlink: Gönderilen dosya yoluna bir değer atanmamış. İşlem iptal ediliyor",true);
                return null;
            }

            try
            {
                Excel.Worksheet workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;
                Excel.Range cell = GetRange(workSheet, row, row, column, column);

                Excel.Hyperlink hyperlink = workSheet.Hyperlinks.Add(cell, url) as Excel.Hyperlink;
                hyperlink.TextToDisplay = string.Empty;
                return hyperlink;
            }
            catch (Exception e)
            {
                Logger.LogError("AddHyperlink: Resme link eklenirken bir hata meydana geldi. İşlem iptal ediliyor",true);
                return null;
            }
        }

        /// <summary>
        /// Attaches url to a shape, such as the one AddImage returns. The type test requires the
        /// object's exact runtime type to be Excel.Shape, so any other type is refused with a
        /// warning.
        /// </summary>
        public object AddHyperlink(string sheetName, string url, object shapeObj)
        {
            if (!DoCheck(sheetName))
            {
                return null;
            }

            if (shapeObj == null || shapeObj.GetType()!=typeof(Excel.Shape))
            {
                Logger.LogWarning("AddHyperlink: Gönderilen Shape nesnesine bir değer atanmamış. İşlem iptal ediliyor",true);
                return null;
            }

            if (string.IsNullOrEmpty(url))
            {
                Logger.LogWarning("AddHyperlink: Gönderilen dosya yoluna bir değer atanmamış. İşlem iptal ediliyor",true);
                return null;
            }

            try
            {
                Excel.Shape shape = shapeObj as Excel.Shape;
                Excel.Worksheet workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;
                return workSheet.Hyperlinks.Add(shape, url);
                
            }
            catch (Exception e)
            {
                Logger.LogError("AddHyperlink: Resme link eklenirken bir hata meydana geldi. Hata Mesajı: "+e.Message,true);
                return null;
            }
        }

        /// <summary>
        /// Fits the width of an absolute column number to its contents; any exception is swallowed
        /// without a log entry.
        /// </summary>
        public void AutoResizeColumn(string sheetName,int column)
        {
            if (!DoCheck(sheetName))
            {
                return;
            }

            try
            {
                Excel.Worksheet workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;
                workSheet.Columns[column].AutoFit();
            }
            catch (Exception e)
            {
               
            }
        }

        /// <summary>
        /// Searches the UsedRange for value with Excel's Find, whose options that are not passed
        /// follow the last search made in that application. Only the first hit is used; its
        /// absolute row and column come back in a CellType with empty _data. No match, no session,
        /// and any exception all give null.
        /// </summary>
        public CellType FindInSheet(string sheetName, string value)
        {
            try
            {
                if (_application != null && _workBook != null)
                {
                    var workSheet = (_workBook.Worksheets[sheetName] as Excel.Worksheet);
                    var cell = workSheet.UsedRange.Find(value);
                    if (cell != null)
                    {
                        return new CellType()
                        {
                            _columnIndex = cell.Column,
                            _rowIndex = cell.Row,
                            _dataType = CellDataType.text,
                            _data = string.Empty
                        };
                    }
                    return null;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Takes a 1-based worksheet position; an empty string means no session, no worksheet at
        /// that position, or an error.
        /// </summary>
        public string GetSheetName(int index)
        {
            try
            {
                if (_application != null && _workBook != null)
                {
                    var workSheet = _workBook.Worksheets[index] as Excel.Worksheet;
                    if (workSheet != null)
                    {
                        return workSheet.Name;
                    }
                    return string.Empty;
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns worksheet names in workbook order. Any failure, including one partway through,
        /// gives an empty array rather than a partial list.
        /// </summary>
        public string[] GetSheetNames()
        {
            if (_application != null && _workBook != null)
            {
                List<string> names = new List<string>();
                try
                {
                    foreach (Excel.Worksheet sheet in _workBook.Worksheets)
                    {
                        names.Add(sheet.Name);
                    }
                }
                catch
                {
                    return new List<string>().ToArray();
                }
                return names.ToArray();
            }

            return new List<string>().ToArray();
        }

        /// <summary>
        /// Duplicates the worksheet at 1-based fromIndex after the current last worksheet, then
        /// renames whatever is now last, which is the copy. With three sheets, copying sheet 1
        /// produces a fourth sheet called newName. If the rename throws, the generic error is
        /// returned and the copy stays in the workbook.
        /// </summary>
        public ReturnType CopySheetFrom(int fromIndex, string newName)
        {
            if (_application != null && _workBook != null)
            {
                try
                {
                    Excel.Worksheet lastWs = (_workBook.Worksheets.Last()) as Excel.Worksheet;
                    (_workBook.Worksheets[fromIndex] as Excel.Worksheet).Copy(Type.Missing, lastWs);

                    // Looked up again because lastWs still refers to the sheet that was last
                    // before the copy.
                    lastWs = (_workBook.Worksheets.Last()) as Excel.Worksheet;
                    lastWs.Name = newName;

                    return new ReturnType();
                }
                catch (Exception e)
                {
                    return new ReturnType()
                    {
                        _message = "İşlem başarısız. Sayfa eklenirken bir hata meydana geldi.",
                        _return = ReturnDataType.error
                    };
                }
            }
            else
            {
                return new ReturnType()
                {
                    _message = "İşlem başarısız. Application ve Workbook nesnelerine bir değer atanmamış.",
                    _return = ReturnDataType.error
                };
            }
        }

        /// <summary>
        /// Fills a caller-built DataTable with one column per entry in columnMappings, where key i
        /// is the table column and the value is the absolute sheet column. dtData must already have
        /// its columns, and filling starts at row index 0, so the table is expected to start empty.
        /// Reading covers firstRowIndex down to the last used row, then trailing rows whose values
        /// are all blank are removed. Returns false after a warning when no session exists or
        /// anything throws; rows already added stay in dtData.
        /// </summary>
        public bool GetRangeAsTable(string sheetName, int firstRowIndex, Dictionary<int,int> columnMappings, ref DataTable dtData)
        {
            Logger.LogInfo("Excel dökümanından bilgiler alınıyor",true);
            Logger.SetStatusVisibility(true);
            if (_application != null && _workBook != null)
            {
                try
                {
                    Logger.UpdatePercentage(0);
                    Excel.Worksheet workSheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;

                    // UsedRange.Row + Rows.Count is one past the last used row. A used area
                    // starting at row 2 with 10 rows ends at row 11, so firstRowIndex 4 adds 8
                    // rows.
                    for (int i = firstRowIndex; i < workSheet.UsedRange.Row + workSheet.UsedRange.Rows.Count; i++)
                    {
                        DataRow dr = dtData.NewRow();
                        dtData.Rows.Add(dr);
                    }

                    int indexForLoadingBar = 0;
                    for (int i = 0; i < dtData.Columns.Count; i++)
                    {
                        CellType ct = new CellType();
                        // A missing key for column i throws KeyNotFoundException, which ends in
                        // the catch and a false result.
                        ct._columnIndex = columnMappings[i];
                        ct._rowIndex = firstRowIndex;
                        ct._columnCount = 1;
                        ct._rowCount = workSheet.UsedRange.Row + workSheet.UsedRange.Rows.Count - firstRowIndex;
                        // One Value2 call reads the whole column slice at once. A multi-cell range
                        // returns a 2-D array, while a single cell returns a bare value, which is
                        // wrapped into a 1 by 1 array so the loop handles both. With a single
                        // column, foreach walks the array in row order.
                        object value = GetRange(workSheet,ct).Value2;
                        object[,] objects = value as object[,] ?? new object[,] { { value } };
                        int rowIndex = 0;
                        foreach (object obj in objects)
                        {
                            dtData.Rows[rowIndex][i] = obj;
                            rowIndex++;
                        }

                        Logger.UpdatePercentage((indexForLoadingBar++*100)/dtData.Columns.Count);
                    }

                    // Walks up from the bottom and stops at the first row holding any non-empty
                    // value, so blank rows between data rows are kept.
                    for (int i = dtData.Rows.Count-1; i >= 0; i--)
                    {
                        if (dtData.Rows[i].ItemArray.ToList().Any(item => !string.IsNullOrEmpty(item.ToString())))
                        {
                            break;
                        }

                        dtData.Rows.RemoveAt(i);
                    }

                    Logger.SetStatusVisibility(false);
                    Logger.LogInfo("Excel dökümanındaki bilgiler başarıyla okundu",true);
                    return true;
                }
                catch
                {
                    Logger.LogWarning("Excel dökümanındaki bilgiler okunurken bir hata oluştu", true);
                    Logger.SetStatusVisibility(false);
                    return false;
                }
            }
            else
            {
                Logger.LogWarning("Mevcut bir Excel işlemi açık olmadan, Excel dökümanı okunmaya çalışıldı", true);
                Logger.SetStatusVisibility(false);
                return false;
            }
        }

        /// <summary>
        /// Renames the worksheet at 1-based index; a name Excel refuses makes it throw, and the
        /// error is returned with the exception text.
        /// </summary>
        public ReturnType RenameSheet(int index,string newName)
        {
            if (_application != null && _workBook != null)
            {
                try
                {
                    Excel.Worksheet sheet = (_workBook.Worksheets[index] as Excel.Worksheet);
                    sheet.Name = newName;
                    return new ReturnType();
                }
                catch (Exception e)
                {
                    return new ReturnType()
                    {
                        _message = "İşlem başarısız. Sayfa ismi değiştirilirken bir hata oluştu. Hata Mesajı: "+e.Message,
                        _return = ReturnDataType.error
                    };
                }
            }
            else
            {
                return new ReturnType()
                {
                    _message = "İşlem başarısız. Application ve Workbook nesnelerine bir değer atanmamış.",
                    _return = ReturnDataType.error
                };
            }
        }

        /// <summary>
        /// Finds the topmost row holding any of the filter strings: if they are found at rows 5, 3
        /// and 7, the result is 3. Filters that are not found are skipped, and each filter is a
        /// separate FindInSheet call, so matching follows its rules. Returns 0 when nothing matches
        /// or an exception occurs, and -1 when the session or sheet check fails.
        /// </summary>
        public int GetBaseMappingRow(string sheetName, string[] filters)
        {
            if (!DoCheck(sheetName))
            {
                return -1;
            }

            int mappingRow;
            try
            {
                mappingRow = 0;
                foreach (string filter in filters)
                {
                    CellType cell = FindInSheet(sheetName, filter);
                    if (cell != null)
                    {
                        if (mappingRow == 0)
                        {
                            mappingRow = cell._rowIndex;
                        }
                        else if(mappingRow>0)
                        {
                            mappingRow = cell._rowIndex < mappingRow ? cell._rowIndex : mappingRow;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                mappingRow = 0;
            }
            return mappingRow;
        }

        /// <summary>
        /// Packs the UsedRange origin and size into a CellType: a used area of B3:E10 gives column
        /// 2, row 3, 4 columns and 8 rows. Other fields keep CellType's defaults, and a failed
        /// check gives null.
        /// </summary>
        public CellType GetUsedRangeInfo(string sheetName)
        {
            if (!DoCheck(sheetName))
            {
                return null;
            }

            Excel.Worksheet worksheet = _workBook.Worksheets[sheetName] as Excel.Worksheet;

            return new CellType()
            {
                _columnIndex = worksheet.UsedRange.Column,
                _columnCount = worksheet.UsedRange.Columns.Count,
                _rowIndex = worksheet.UsedRange.Row,
                _rowCount = worksheet.UsedRange.Rows.Count
            };
        }

        /// <summary>
        /// Guard shared by most members. It returns false with a logged warning when no workbook or
        /// application is held, or when a non-empty sheetName does not resolve to a worksheet. The
        /// default empty name checks only the session.
        /// </summary>
        private bool DoCheck(string sheetName="")
        {
            if (_workBook == null || _application == null)
            {
                Logger.LogWarning("Açık kitaplık bulunamadı. İşlem iptal ediliyor",true);
                return false;
            }

            if (!string.IsNullOrEmpty(sheetName) && ((_workBook.Worksheets[sheetName] as Excel.Worksheet) == null))
            {
                Logger.LogWarning("İstenen Excel sayfası bulunamadı",true);
                return false;
            }

            return true;
        }
    }
}
